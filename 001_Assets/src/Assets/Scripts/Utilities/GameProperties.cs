/*
 * Persists user settings in PlayerPrefs under fixed keys, and each property reads a default when
 * its key is unset. Setters write straight through, and no PlayerPrefs.Save call is made here.
 */
using UnityEngine;

public static class GameProperties
{
    public static float EngineSound
    {
        get { return PlayerPrefs.GetFloat("EngineSound", 1.0f); }
        // Volumes and sensitivity are clamped to 0–1 when written and read as 1.0 when unset.
        set { PlayerPrefs.SetFloat("EngineSound", Mathf.Clamp01(value)); }
    }

    public static float MusicSound
    {
        get { return PlayerPrefs.GetFloat("MusicSound", 1.0f); }
        set { PlayerPrefs.SetFloat("MusicSound", Mathf.Clamp01(value)); }
    }

    public static float Sensitivity
    {
        get { return PlayerPrefs.GetFloat("Sensitivity", 1.0f); }
        set { PlayerPrefs.SetFloat("Sensitivity", Mathf.Clamp01(value)); }
    }

    public static bool SoundsEnabled
    {
        get { return PlayerPrefs.GetInt("GPSoundsEnabled", 1) == 1; }
        // Booleans are stored as 1 or 0 and default to 1, meaning enabled.
        set { if (!value) PlayerPrefs.SetInt("GPSoundsEnabled", 0); else PlayerPrefs.SetInt("GPSoundsEnabled", 1); }
    }

    public static VehicleCamera CameraPosition
    {
        // The camera enum is stored as its int value, and 0 is returned when nothing was saved.
        get { return (VehicleCamera)PlayerPrefs.GetInt("GPFirstPersonCamera", 0); }
        set { PlayerPrefs.SetInt("GPFirstPersonCamera", (int)value); }
    }

    public static bool GUIControls
    {
        get { return PlayerPrefs.GetInt("GUIControls", 1) == 1; }
        set { PlayerPrefs.SetInt("GUIControls", value ? 1 : 0); }
    }
}
