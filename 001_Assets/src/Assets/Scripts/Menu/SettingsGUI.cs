/*
 * Binds three sliders to the engine sound, music and sensitivity values in GameProperties, and
 * starts the benchmark scene. OnEnable copies the stored values into the sliders, and each
 * value-changed handler writes back. The music handler also sets MenuMusic's volume immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsGUI : MonoBehaviour {

    public Slider Engine;
    public Slider Music;
    public Slider Sensitivity;
    public GameObject LoadingMask;
    
    private void OnEnable()
    {
        Engine.value = GameProperties.EngineSound;
        Music.value = GameProperties.MusicSound;
        Sensitivity.value = GameProperties.Sensitivity;

        LinkGameObjects();
    }

    public void LinkGameObjects()
    {
        // Only in scenes whose name contains "Menu" is the Loading mask looked up under
        // Game/Canvas, and only when none was assigned.
        if (Application.loadedLevelName.Contains("Menu"))
        {
            GameObject topbar = GameObject.Find("Game").transform.FindChild("Canvas").transform.FindChild("TopBar").gameObject;

            if (LoadingMask == null)
            {
                LoadingMask = GameObject.Find("Game").transform.FindChild("Canvas").transform.FindChild("Loading").gameObject;
            }                      
        }
    }

    public void OnEngineValueChanged(float value)
    {
        GameProperties.EngineSound = value;
    }

    public void OnMusicValueChanged(float value)
    {
        GameProperties.MusicSound = value;
        Singleton<MenuMusic>.Instance.SetVolume(value);
    }

    public void OnSensitivityValueChanged(float value)
    {
        GameProperties.Sensitivity = value;
    }

    public void StartBenchmarkTest()
    {
        // The mask is shown only when one was assigned or found.
        if (LoadingMask != null)
        {
            LoadingMask.SetActive(true);
        }

        Application.LoadLevel("Benchmark");
    }

}
