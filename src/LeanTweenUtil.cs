/*
 * Each tween finds the object's TextMesh once and has LeanTween run a value on that object,
 * writing every step into the mesh; the LTDescr is returned so callers can chain or cancel it.
 */
using UnityEngine;

/// <summary>
/// Tweens of a text's size, colour and alpha, and of an object's position.
/// </summary>
public static class LeanTweenUtil
{
	public static LTDescr animateTextMeshSize(GameObject textObject, float from, float to, float time)
	{
		TextMesh textMesh = textObject.GetComponent<TextMesh>();
		return LeanTween.value(textObject, delegate(float size) { textMesh.characterSize = size; }, from, to, time);
	}

	public static LTDescr animateTextMeshColor(GameObject textObject, Vector3 from, Vector3 to, float time)
	{
		TextMesh textMesh = textObject.GetComponent<TextMesh>();
		return LeanTween.value(textObject, delegate(Vector3 rgb) {
			// Only red, green and blue are tweened; alpha is read anew each step, so an alpha
			// tween can run on the same text at the same time.
			textMesh.color = new Color(rgb.x, rgb.y, rgb.z, textMesh.color.a);
		}, from, to, time);
	}

	public static LTDescr animateTextMeshAlpha(GameObject textObject, float to, float time)
	{
		TextMesh textMesh = textObject.GetComponent<TextMesh>();
		// It starts from the alpha the text has when called, not from a given value.
		return LeanTween.value(textObject, delegate(float alpha) {
			Color c = textMesh.color;
			c.a = alpha;
			textMesh.color = c;
		}, textMesh.color.a, to, time);
	}

	public static LTDescr animateTo(GameObject go, Vector3 position, float time)
	{
		return LeanTween.move(go, position, time);
	}
}
