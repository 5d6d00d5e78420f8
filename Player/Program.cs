// The start: does Unity's part for the game's scripts. It puts the first scene's objects in
// place (the SBInit object) and runs the frame loop until Application.Quit or Ctrl+C.
using System;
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
