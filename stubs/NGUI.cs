// Stand-in for NGUI, an Asset Store package that no registry serves: only the tweens, the label
// and the 2D sprite that src/ uses, written from those callers.
using UnityEngine;

/// <summary>
/// Moves its value from `from` to `to` over `duration` seconds of game time, frame by frame.
/// </summary>
public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	float factor;
	int direction;

	public void PlayForward() { direction = 1; }

	public void PlayReverse() { direction = -1; }

	public void ResetToBeginning() {
		factor = 0f;
		Apply(factor);
	}

	protected void Update() {
		if (direction == 0) return;
		factor = System.Math.Clamp(factor + direction * Time.deltaTime / duration, 0f, 1f);
		Apply(factor);
		if (factor == 0f || factor == 1f) direction = 0;
	}

	protected abstract void Apply(float factor);
}

public class TweenAlpha : UITweener {
	public float from = 0f;
	public float to = 1f;
	public float value;

	protected override void Apply(float factor) { value = from + (to - from) * factor; }
}

public class TweenRotation : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float factor) { transform.localEulerAngles = Vector3.Lerp(from, to, factor); }
}

public class UILabel : MonoBehaviour {
	public string text;
}

public class UI2DSprite : MonoBehaviour {
	public Sprite sprite2D;
}
