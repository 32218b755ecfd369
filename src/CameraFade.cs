using UnityEngine;

/// <summary>
/// Screen fade from black to clear. Only the fade state is kept: FadeIn covers the screen fully
/// and Update uncovers it over FADE_SECONDS.
/// </summary>
public class CameraFade : MonoBehaviour {
	private const float FADE_SECONDS = 1.0f;
	// 1 is black, 0 is clear
	private float alpha = 0f;

	public void FadeIn() {
		alpha = 1f;
	}

	void Update() {
		if (alpha > 0f) {
			alpha = Mathf.Max(0f, alpha - Time.deltaTime / FADE_SECONDS);
		}
	}
}
