using UnityEngine;

/// <summary>
/// A screen-wide sprite that fades in to darken what is behind a screen, and out again. It runs on
/// unscaled time, so it fades while the game is paused.
/// </summary>
public class FadeSprite : MonoBehaviour
{
	public float fadedAlpha = 0.6f;
	public float duration = 0.3f;

	public void FadeIn()
	{
		FadeTo(fadedAlpha);
	}

	public void FadeOut()
	{
		FadeTo(0f);
	}

	private void FadeTo(float alpha)
	{
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		LeanTween.value(gameObject, delegate(float a) {
			Color c = sprite.color;
			c.a = a;
			sprite.color = c;
		}, sprite.color.a, alpha, duration).setUseEstimatedTime(true);
	}
}
