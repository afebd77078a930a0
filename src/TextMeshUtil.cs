/*
 * Creates maneuver texts as new objects on the GUI layer, each with a centred TextMesh of the
 * given size; the static helpers change or destroy such an object through its TextMesh.
 */
using UnityEngine;

/// <summary>
/// Makes, changes and removes the floating texts of maneuvers, on the GUI layer.
/// </summary>
public class TextMeshUtil
{
	private static TextMeshUtil _instance = null;
	public static TextMeshUtil Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new TextMeshUtil();
			}
			return _instance;
		}
	}

	public GameObject CreateText(string text, float size)
	{
		GameObject go = new GameObject("ManeuverText");
		go.layer = LayerMask.NameToLayer(Layers.GUI);
		go.AddComponent<MeshRenderer>();
		TextMesh textMesh = go.AddComponent<TextMesh>();
		// Centred, so the object's position is the middle of its text.
		textMesh.anchor = TextAnchor.MiddleCenter;
		textMesh.characterSize = size;
		textMesh.text = text;
		return go;
	}

	public static void SetText(GameObject textObject, string text)
	{
		textObject.GetComponent<TextMesh>().text = text;
	}

	public static void DestroyText(GameObject textObject)
	{
		Object.Destroy(textObject);
	}
}
