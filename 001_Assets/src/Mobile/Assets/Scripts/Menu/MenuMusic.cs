/*
 * Applies the saved music volume, clamped to 0–1, to this object's AudioSource.
 */
using UnityEngine;

public class MenuMusic : Singleton<MenuMusic>
{
	public void Start ()
	{
		this.SetVolume(GameProperties.MusicSound);
	}

	public void SetVolume(float volume)
	{
		GetComponent<AudioSource>().volume = Mathf.Clamp(volume, 0f, 1f);
	}
}
