using System;
using UnityEngine;

// SKELETON: members as called; the store developer replaces this file.
public class GameStoreScreen : MonoBehaviour
{
	public bool CoinsPacksScreenEnabled { get; set; }
	public void RegisterCloseCallback(Action<GameObject> callback) { }
}
