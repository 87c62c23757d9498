using UnityEngine;

/// <summary>
/// The screen's cover. While blocker is active no touch reaches the stage; its image also fades
/// the whole screen in and out.
/// </summary>
public class ScreenBlocker : MonoBehaviour {
	public GameObject blocker;
}
