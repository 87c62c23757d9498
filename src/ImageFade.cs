using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the Image on its object in (FadeStart) or out (FadeReverse) over the given seconds.
/// </summary>
public class ImageFade : MonoBehaviour {
	public IEnumerator FadeStart (float time) {
		return Fade(0f, 1f, time);
	}

	public IEnumerator FadeReverse (float time) {
		return Fade(1f, 0f, time);
	}

	IEnumerator Fade (float from, float to, float time) {
		Image image = GetComponent<Image>();
		for(float t = 0f; t < time; t += Time.deltaTime){
			SetAlpha(image, from + (to - from) * t / time);
			yield return null;
		}
		SetAlpha(image, to);
	}

	void SetAlpha (Image image, float alpha) {
		Color color = image.color;
		color.a = alpha;
		image.color = color;
	}
}
