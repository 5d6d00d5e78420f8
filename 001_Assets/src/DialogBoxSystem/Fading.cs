/*
 * Pulses the alpha of an Image and/or a Text on the same object while it is enabled. With
 * Autostart set, OnEnable starts one coroutine for each of these components found. Each coroutine
 * waits Wait seconds, fades alpha down to 0.25 and back up to 1 at Speed per second, and repeats,
 * and OnDisable stops them all.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
    public class Fading : MonoBehaviour {

        public bool Autostart;
        public float Speed;
        public float Wait;

    private void Start()
    {

        
    }

    private void OnEnable()
    {
        if(Autostart)
        {
            Image animateImage = gameObject.GetComponent<Image>();
            Text animateText = gameObject.GetComponent<Text>();
            if (animateImage != null)
            {
                StartCoroutine(FadingEffect(animateImage));
            }
            if (animateText != null)
            {
                StartCoroutine(FadingEffect(animateText));
            }
           
        }
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    public IEnumerator FadingEffect(Image image) {
        while (gameObject.activeInHierarchy)
        {
            Color update = image.color;
            // This loop never exits, so the outer activeInHierarchy check runs once and the
            // coroutine ends when OnDisable stops it. With Speed 1 at 60 fps, alpha drops by about
            // 0.017 a frame, so going from 1 to 0.25 takes about 45 frames, or 0.75 s.
            while (true)
            {

                yield return new WaitForSeconds(Wait);

                while (update.a > 0.25f)
                {
                    update.a -= Time.deltaTime * Speed;
                    image.color = update;
                    yield return 0;
                }

                while (update.a < 1)
                {
                    update.a += Time.deltaTime * Speed;
                    image.color = update;
                    yield return 0;
                }
            }
        }
	
	}
    public IEnumerator FadingEffect(Text text)
    {
        while (gameObject.activeInHierarchy)
        {
            Color update = text.color;
            while (true)
            {

                yield return new WaitForSeconds(Wait);

                while (update.a > 0.25f)
                {
                    update.a -= Time.deltaTime * Speed;
                    text.color = update;
                    yield return 0;
                }

                while (update.a < 1)
                {
                    update.a += Time.deltaTime * Speed;
                    text.color = update;
                    yield return 0;
                }
            }
        }

    }
}
