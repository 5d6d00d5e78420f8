/*
 * Shows release notes fetched through ReleaseNotesManager, with the selected note's body in a
 * details panel, and lets admin players write a new note. OnEnable clears the list and calls
 * ShowMainPanel, which fetches all notes asynchronously behind a "Please wait..." dialog. It
 * builds one VersionsItem per note and keeps each body in the item's Details text, so
 * ReleaseNote_Click can copy it into the details panel. CreateReleaseNote_Click checks the form,
 * sends a note with a new GUID, and then returns to ShowMainPanel, which reloads the list.
 */
using UnityEngine;

using System.Collections.Generic;
using Networking;
using UnityEngine.UI;
using System;

public class ReleaseNotesGUI : MonoBehaviour {

    public GameObject VersionsPanel;
    public GameObject DetailsPanel;
    public GameObject VersionsList;
    public GameObject VersionsItem;

    public GameObject ReleaseNoteTittle;
    public GameObject RelaeseNoteDetails;

    public GameObject NewReleaseNotePanel;
    public GameObject ButtonNewReleaseNote;

	void Start () {
        ClearList(VersionsList); 
        // OnEnable runs before Start on first activation, so this repeats the clearing that
        // OnEnable already did.
        RelaeseNoteDetails.transform.FindChild("Text").GetComponent<Text>().text = string.Empty;
	}
	
    void OnEnable()
    {
        ClearList(VersionsList);
        RelaeseNoteDetails.transform.FindChild("Text").GetComponent<Text>().text = string.Empty;
        ShowMainPanel();
    }
	// Update is called once per frame
	void Update () {
	
	}

    public void ShowMainPanel()
    {
        // The create button is visible only when PlayerData.IsAdmin is true.
        ButtonNewReleaseNote.SetActive(PlayerData.IsAdmin);
        VersionsPanel.SetActive(true);
        DetailsPanel.SetActive(true);
        NewReleaseNotePanel.SetActive(false);
        ShowAllReleaseNotes();
    }

    public void ShowAllReleaseNotes()
    {
        // The dialog is closed in the fetch callback once the notes arrive.
        DialogBox.ShowOneButtonDialog("Notification", "Please wait...", null, "Cancel");

        ClearList(VersionsList); 
        ReleaseNotesManager.GetAllReleaseNotes((List<ReleaseNote> releaseNotes) => {

            DialogBox.CloseCurrentDialog();
            // With no notes, nothing is selected and the details text keeps whatever it held.
            if (releaseNotes.Count > 0)
            {
                // Reverses the returned list in place, so notes received as A, B, C are listed as
                // C, B, A.
                releaseNotes.Reverse();
                foreach (ReleaseNote item in releaseNotes)
                {
                    GameObject gameObject = (GameObject)GameObject.Instantiate(VersionsItem);
                    gameObject.transform.parent = VersionsList.transform;
                    gameObject.transform.localScale = Vector3.one;
                    // The object name carries the note ID, for example "Update:" followed by the
                    // GUID.
                    gameObject.name = "Update:" + item.ID;

                    gameObject.transform.FindChild("Text").GetComponent<Text>().text = "Update: " + item.Title;
                    gameObject.transform.FindChild("Details").GetComponent<Text>().text = item.Body;
                    gameObject.SetActive(true);
                }

                // Selects the first list item, which after Reverse is the last note received. This
                // works because ClearList has already removed the old children.
                ReleaseNote_Click(VersionsList.transform.GetChild(0).gameObject);
            }

        });
    }

    public void ReleaseNote_Click(GameObject sender)
    {
        string details = sender.transform.FindChild("Details").GetComponent<Text>().text;
        DetailsPanel.transform.FindChild("Text").GetComponent<Text>().text = details;
    }

    public void NewReleaseNote_Click()
    {
        VersionsPanel.SetActive(false);
        DetailsPanel.SetActive(false);

        NewReleaseNotePanel.SetActive(true);
        // The title field is prefilled with Application.version and can be edited.
        ReleaseNoteTittle.GetComponent<InputField>().text = Application.version;
        ButtonNewReleaseNote.SetActive(false);
    }

    public void CreateReleaseNote_Click()
    {
        string tittle = ReleaseNoteTittle.GetComponent<InputField>().text;
        string details = RelaeseNoteDetails.GetComponent<InputField>().text;

        // Both title and body are required; if either is empty, nothing is sent.
        if(string.IsNullOrEmpty(tittle) || string.IsNullOrEmpty(details))
        {
            DialogBox.ShowOneButtonDialog("Warning", "Please insert all required  fields.", null, "OK");
            return;
        }

        ReleaseNote newReleaseNote = new ReleaseNote();
        newReleaseNote.ID = Guid.NewGuid().ToString();
        newReleaseNote.Title = tittle;
        newReleaseNote.Body = details;

        // Whatever the outcome, the result dialog is shown and the main panel reloads, which
        // fetches the list again.
        ReleaseNotesManager.CreateNew(newReleaseNote, (bool status) => {

            DialogBox.CloseCurrentDialog();
            if (status)
            {
                DialogBox.ShowOneButtonDialog("Notification", "Release note successfully created.", null, "OK");
            }
            else
            {
                DialogBox.ShowOneButtonDialog("Warning", "Something went wrong. Please check your Internet connection and try again.", null, "OK");
            }
            ShowMainPanel();
        });
    }

    public void ClearList(GameObject list)
    {
        while (list.transform.childCount > 0)
        {
            // DestroyImmediate lowers childCount right away. Destroy would only act at the end of
            // the frame, so this while loop would never end.
            GameObject.DestroyImmediate(list.transform.GetChild(0).gameObject);
        }
    }


    /// <summary>
    /// Keeps the AudioSource in step with GameProperties.SoundsEnabled: it starts only when not
    /// already playing and stops only when playing.
    /// </summary>
    public void PlayMenuSound()
    {
        AudioSource audio = this.gameObject.GetComponent<AudioSource>();

        if (GameProperties.SoundsEnabled)
        {
            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }
        else
        {
            if (audio.isPlaying)
            {
                audio.Stop();
            }
        }
    }

}
