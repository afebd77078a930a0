using UnityEngine;
using System.Collections;

/// <summary>
/// The pooled copies of one prefab, kept by GameElementsPoolManager.
/// </summary>
public class GameElementPool
{
	public GameObject prefab;
	public int poolSizeMin;
	public ArrayList objectArray;
}
