// The start: builds the scene, reads one command a line, prints the screen after each, and keeps
// the prefs in the file named by the first argument.
using System;
using UnityEngine;

public static class Program
{
	public static void Main (string[] args)
	{
		if (args.Length > 0)
			Player.LoadPrefs (args [0]);
		Scene scene = Scene.Build ();
		Console.Write (scene.Screen ());
		string line;
		while (!Player.quit && (line = Console.ReadLine ()) != null) {
			if (scene.Do (line))
				Console.Write (scene.Screen ());
			else
				Console.WriteLine ("commands: press HANDLER, tap X Y, swipe X Y DX DY, wait SECONDS, background, foreground, escape");
		}
		if (args.Length > 0)
			Player.SavePrefs (args [0]);
	}
}
