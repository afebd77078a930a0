/*
 * Passes mouse button queries straight through to Unity's Input class, adding no state or logic of
 * its own.
 */
using UnityEngine;

public class GameInput : MonoBehaviour {

	public GameInput()
	{
	}
	
	/// <summary>
	/// mouseKey follows Unity's numbering: 0 is the left button, 1 the right, 2 the middle.
	/// </summary>
	public static bool GetMouseButtonDown(int mouseKey)
	{
		return Input.GetMouseButtonDown(mouseKey);
	}

	public static bool GetMouseButtonUp(int mouseKey)
	{
		return Input.GetMouseButtonUp(mouseKey);
	}

	public static bool GetMouseButton(int mouseKey)
	{
		return Input.GetMouseButton(mouseKey);
	}
}
