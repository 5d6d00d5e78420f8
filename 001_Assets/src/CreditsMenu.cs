using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Switches the shared music player off while the credits are open.
/// </summary>
public class CreditsMenu : Menu
{
    private void Start()
    {
        // Link our global variables to our Unity objects
        LinkGameObjects();
        MusicPlayer.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public override void BackClicked()
    {
        base.BackClicked();
        // Turns the music back on before returning to the previous level.
        MusicPlayer.SetActive(true);
        LoadPreviousLevel();
    }
}
