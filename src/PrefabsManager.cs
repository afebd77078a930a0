using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level editor's selection of placed prefabs.
/// </summary>
public class PrefabsManager : MonoBehaviour
{
	private List<GameObject> selectedObjects = new List<GameObject>();

	public List<GameObject> GetSelectedObjects()
	{
		return selectedObjects;
	}

	public void DeselectAll()
	{
		selectedObjects.Clear();
	}
}
