using UnityEngine;

/// <summary>
/// Small helpers the game's scripts share: new and instantiated objects, layer masks, rays.
/// </summary>
public static class SelveFenUtils
{
	// The editor's hierarchy icons; they have no effect outside the editor.
	public enum IconType { Tab }
	public enum IconColor { Gray, Blue, Red, Cyan }

	public static GameObject NewGameObject(string name, string tag, IconType iconType, IconColor iconColor)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		return go;
	}

	/// <summary>
	/// Instantiates the prefab at a world position, under the parent when one is given, keeping the
	/// prefab's name.
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject prefab, Vector3 position, Transform parent = null)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab, position, prefab.transform.localRotation);
		go.name = prefab.name;
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	public static int LayerMaskFromLayerName(string layerName)
	{
		return 1 << LayerMask.NameToLayer(layerName);
	}

	/// <summary>
	/// Casts a ray from one point to another against the layers of the mask.
	/// </summary>
	public static RaycastHit2D CastRayAgainstLayer(int layerMask, bool drawRay, Vector3 from, Vector3 to)
	{
		Vector3 direction = to - from;
		if (drawRay)
		{
			Debug.DrawLine(from, to, Color.red);
		}
		return Physics2D.Raycast(from, direction.normalized, direction.magnitude, layerMask);
	}

	public static bool CompareVector3(Vector3 a, Vector3 b, float tolerance)
	{
		return Vector3.Distance(a, b) <= tolerance;
	}

	/// <summary>
	/// Cuts the text to its maximum length.
	/// </summary>
	public static string TrimString(string text, int maxLength)
	{
		if (text == null || text.Length <= maxLength)
		{
			return text;
		}
		return text.Substring(0, maxLength);
	}
}
