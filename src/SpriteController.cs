using UnityEngine;

/// <summary>
/// Shows one sprite of its list, such as the digit of an input.
/// </summary>
public class SpriteController : MonoBehaviour {
	public Sprite [] sprites;

	public void ChangeNum (int num) {
		GetComponent<SpriteRenderer>().sprite = sprites[num];
	}
}
