// Stand-in for the movie player's MediaPlayerCtrl, which is not here: no movie is shown, Play
// prints that it plays.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
	public void Play() { Console.WriteLine("  movie plays: " + name); }
}
