// The start: does Unity's part for the game's scripts. It sets the persistent data folder,
// puts the first scene's objects in place (the SBInit object) and runs the frame loop until
// Application.Quit or Ctrl+C.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		/// <summary>Puts the objects of the game's first scene in place.</summary>
		public static GameObject LoadFirstScene()
		{
			var init = new GameObject("SBInit");
			init.AddComponent<Networking.SBInit>();
			return init;
		}

		public static int Main(string[] args)
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
			{
				Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH",
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".formula-career"));
			}
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };

			LoadFirstScene();
			while (!Engine.QuitRequested)
			{
				Engine.Frame();
				System.Threading.Thread.Sleep(16);
			}
			Engine.Reset();
			return 0;
		}
	}
}
