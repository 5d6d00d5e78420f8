/*
 * Plays a camera animation for a race intro or finish and then hands the view back. Awake hides
 * the camera and the fade panel under the race canvas and records the starting pose.
 * PlayAnimations shows the object and starts the animation, with a coroutine that waits for it to
 * end. For intro races the coroutine then fades the panel in and out. Finally it notifies the race
 * HUD and restores the pose.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FinishCamera : MonoBehaviour {
	Animation animation;
	Vector3 position;
	Quaternion rotation;
    public GameObject FadePanel;
    private const string FADE_PANEL_NAME = "FadePanel";
    private const string RACE_CANVAS_NAME = "RaceCanvas";
    float FadeSpeed;
	void Awake () {
		gameObject.SetActive (false);
		this.FadeSpeed = 0.3f;
	    // Needs an active object named by RACE_CANVAS_NAME that has a child named by
	    // FADE_PANEL_NAME.
	    this.FadePanel = GameObject.Find(RACE_CANVAS_NAME).transform.FindChild(FADE_PANEL_NAME).gameObject;
        this.FadePanel.SetActive(false);
		//store initial camera position and rotation
		animation = GetComponent<Animation> ();
		position = transform.position;
		rotation = transform.rotation;
	}

	public bool IsPlaying{ 
		get{ return animation != null && animation.isPlaying;} }

	public void PlayAnimations()
    {
        gameObject.SetActive (true);
		if (animation != null) {
			animation.Play ();
			StartCoroutine(CheckWhenFinished ());
            
		}
	}


	private IEnumerator CheckWhenFinished(){
		// Wait until animation will finish
		while (animation.isPlaying) {
			yield return null;
		}

        // If is intro, fade the panel in and then out again
        if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.INTRO)
        {
            this.FadePanel.SetActive(true);
            while (FadePanel.GetComponent<Image>().color.a < 1)
            {

                FadePanel.GetComponent<Image>().color = new Color(FadePanel.GetComponent<Image>().color.r, FadePanel.GetComponent<Image>().color.g, FadePanel.GetComponent<Image>().color.b, FadePanel.GetComponent<Image>().color.a + Time.deltaTime * FadeSpeed);
                yield return null;
            }
            // Fade-in at 0.3 alpha per second takes about 3.3 seconds; snapping to opaque white
            // removes any overshoot past 1 before the fade-out.
            FadePanel.GetComponent<Image>().color = Color.white;

            // At 0.48 per second the fade-out takes about 2.1 seconds.
            FadeSpeed = 0.48f;
            while (FadePanel.GetComponent<Image>().color.a > 0)
            {
                FadePanel.GetComponent<Image>().color = new Color(FadePanel.GetComponent<Image>().color.r, FadePanel.GetComponent<Image>().color.g, FadePanel.GetComponent<Image>().color.b, FadePanel.GetComponent<Image>().color.a - Time.deltaTime * FadeSpeed);
                yield return null;
            }

        }

        RaceHUD.Script.IntroAnimationsFinished();

		// Return race hud to player and set camera back to position
        this.FadePanel.SetActive(false);
		// No yield follows, so the pose is still restored after deactivation.
		gameObject.SetActive (false);
		transform.position = position;
		transform.rotation = rotation;
	}

	/// <summary>
	/// Ends the wait loop in CheckWhenFinished, so the fade and HUD hand-back still follow.
	/// </summary>
	internal void StopPlaying ()
	{
		this.animation.Stop();
	}
}
