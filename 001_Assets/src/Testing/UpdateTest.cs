/*
 * Saves a sample release note at start; once the save callback fires, it fetches every note and
 * logs its title, body and id.
 */
using System.Collections.Generic;
using Networking;
using UnityEngine;

namespace Testing
{
	public class UpdateTest : MonoBehaviour
	{
		void Start()
		{
			ReleaseNote note = new ReleaseNote
			{
				Title = "Title2",
				Body = "Body2",
			};


			ReleaseNotesManager.CreateNew(note, delegate (bool success)
			{
				Debug.Log("Saving note: " + success);

				// Runs whether or not the save succeeded.
				ReleaseNotesManager.GetAllReleaseNotes(delegate (List<ReleaseNote> notes)
				{
					foreach (ReleaseNote releaseNote in notes)
					{
						Debug.Log(releaseNote.Title);
						Debug.Log(releaseNote.Body);
						Debug.Log(releaseNote._id);
					}
				});
			});

		}
	}
}
