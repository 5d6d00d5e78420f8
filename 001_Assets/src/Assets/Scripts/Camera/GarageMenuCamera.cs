/*
 * Drives the garage camera between named animation clips by sampling them by hand, one fixed step
 * at a time. Each Show method for a part plays its clip forward from time 0 and remembers the clip
 * in `shown`. ShowBody then plays that same clip backward from wherever `time` stopped, down to 0,
 * restarts the idle clip and clears `shown`. Every playback runs as a coroutine on a freshly
 * created "Animator" object. Destroying the previous object stops any playback still in progress,
 * so only one clip drives the camera at a time.
 */
using System.Collections;
using UnityEngine;

public class GarageMenuCamera : MonoBehaviour
{
    private const string IDLE = "GarageIddleCamera";
    private const string FRONT_WINGS = "GarageFrontWingsCamera";
    private const string BACK_WINGS = "GarageRearWingsCamera";
    private const string RIMS = "GarageRimsCamera";

    private float time;
    /// <summary>
    /// Empty means the camera is at its idle view, and ShowBody does nothing then.
    /// </summary>
    private string shown = string.Empty;
    private GameObject animator;

    private Animation Animation
    {
        get { return GetComponent<Animation>(); }
    }

    public void ShowBody()
    {
        if (string.IsNullOrEmpty(shown)) { return; }

        GetNewAnimator();
        animator.GetComponent<MonoBehaviour>().StartCoroutine(PlayAnimation(shown, false));
    }

    public void ShowFrontWings()
    {
        GetNewAnimator();

        shown = FRONT_WINGS;

        // Resetting time makes the forward clip start from its first frame. ShowBody does not
        // reset it, so reversing starts from the point where the forward run ended.
        time = 0;
        animator.GetComponent<MonoBehaviour>().StartCoroutine(PlayAnimation(FRONT_WINGS, true));
    }

    public void ShowBackWings()
    {
        GetNewAnimator();

        shown = BACK_WINGS;

        time = 0;
        animator.GetComponent<MonoBehaviour>().StartCoroutine(PlayAnimation(BACK_WINGS, true));
    }

    public void ShowRims()
    {
        GetNewAnimator();

        shown = RIMS;

        time = 0;
        animator.GetComponent<MonoBehaviour>().StartCoroutine(PlayAnimation(RIMS, true));
    }

    private void GetNewAnimator()
    {
        if(animator != null)
        {
            Destroy(animator);
        }

        animator = new GameObject("Animator", typeof(ServerlessBackend.Coroutiner));
    }

    private IEnumerator PlayAnimation(string clip, bool forward)
    {
        // The target is the clip end when playing forward and 0 when reversing. For a 1.0 s clip
        // at a step of 0.02, forward stops once time exceeds 1.0, and reverse then steps back
        // until time drops below 0.
        float clipLength;
        if (forward)
        {
            clipLength = Animation.GetClip(clip).length;
        }
        else
        {
            clipLength = 0;
        }

        // Idle playback has to stop first, or it would keep moving the camera while the clip is
        // sampled.
        Animation.Stop(IDLE);

        while (!IsComplete(clipLength, forward))
        {
            Animation.GetClip(clip).SampleAnimation(gameObject, time);
            time += forward ? Time.fixedDeltaTime : -Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        if (!forward)
        {
            Animation.Play(IDLE);
            shown = string.Empty;
        }
    }

    private bool IsComplete(float length, bool forward)
    {
        return forward ? (time > length) : (time < length);
    }
}
