using System;
using UnityEngine;

// SKELETON: members as called; the HUD developer replaces this file.
public class HUDManager : MonoBehaviour
{
	public static HUDManager Instance { get { return null; } }
	public void StartHUD() { }
	public void ShowHud() { }
	public void HideHUD() { }
	public void ShowClockForTutorial() { }
	public void ShowWaitText(Action callback) { }
	public void ShowGameOverText(Action callback) { }
	public void DeleteContinueIfNeeded() { }
	public void RemoveLife() { }
	public void RemoveFrozen() { }
	public void RemovePowerUpHud() { }
}
