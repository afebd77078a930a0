using UnityEngine;

/// <summary>
/// One game element of a level chunk as its XML holds it: the prefab it is made from, its layer and
/// its transform.
/// </summary>
public class GameElementData
{
	public string prefabPath;
	public int layer;
	public Vector3 position;
	public Vector3 eulerAngles;
	public Vector3 scale;
}
