// Stand-in for the audio toolkit's AudioController, a sound device that is not here: it plays
// nothing and prints what would start or stop.
using System;

public static class AudioController {
	public static void Play(string audioID) { Console.WriteLine("  sound: " + audioID); }

	public static void PlayMusic(string audioID) { Console.WriteLine("  music: " + audioID); }

	public static void StopMusic(float fadeOut) { Console.WriteLine("  music stops (fade " + fadeOut + " s)"); }

	public static void Stop(string audioID, float fadeOut) { Console.WriteLine("  sound stops: " + audioID); }
}
