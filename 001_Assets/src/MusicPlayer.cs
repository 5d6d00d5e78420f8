using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public float MinHeight;
    public float MaxHeight;

    #region Unity methods
    void Start()
    {
        // Start toggles once: a panel that starts at MinHeight opens, and any other height
        // collapses.
        ShowHide();
    }

    void Update()
    {

    }
    #endregion

    private void ShowHide()
    {
        var height = gameObject.GetComponent<RectTransform>().rect.height;
        var width = gameObject.GetComponent<RectTransform>().rect.width;

        // Only an exact match with MinHeight counts as collapsed; any other height is treated as
        // expanded.
        if (height == MinHeight)
        {
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, MaxHeight);
            gameObject.transform.FindChild("CopyrightText").gameObject.SetActive(true);
        }
        else
        {
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, MinHeight);
            gameObject.transform.FindChild("CopyrightText").gameObject.SetActive(false);
        }
    }

    public void MusicPlayer_Click()
    {
        // The audio is synced with the setting before the panel toggles, so a click while sound is
        // disabled stops playback.
        PlaySound();
        ShowHide();
    }

    public void PlaySound()
    {
        AudioSource MenuMusic = gameObject.GetComponent<AudioSource>();

        if (GameProperties.SoundsEnabled)
        {
            if (!MenuMusic.isPlaying)
                MenuMusic.Play();
        }
        else
        {
            if (MenuMusic.isPlaying)
                MenuMusic.Stop();
        }
    }
}
