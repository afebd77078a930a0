using UnityEngine;

/// <summary>
/// Base for behaviours that keep updating while the game is paused with time scale zero.
/// </summary>
public class TimeScaleIndependentUpdate : MonoBehaviour
{
	protected virtual void Awake()
	{
	}

	protected virtual void Update()
	{
	}
}
