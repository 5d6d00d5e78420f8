/*
 * Plays a bundled full-screen video, waits one frame, then stops this object's audio and loads the
 * home menu scene.
 */
using System.Collections;
using UnityEngine;

public class MoviePlayer : MonoBehaviour
{

    void Start()
    {
        StartCoroutine(PlayMovie());
    }

    IEnumerator PlayMovie()
    {
        Handheld.PlayFullScreenMovie("video.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
        yield return null;
        GetComponent<AudioSource>().Stop();
        Application.LoadLevel("HomeMenu");
    }
}
