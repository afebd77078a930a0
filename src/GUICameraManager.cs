/*
 * Finds the object tagged as the GUI camera and caches it. Fade requests are forwarded to the
 * FadeSprite found under that object.
 */
using UnityEngine;

public class GUICameraManager : MonoBehaviour
{
	#region Constructors and Finalizers

	public GUICameraManager()
	{
	}

	#endregion Constructors and Finalizers

	#region Static Fields and Constants

	private static GameObject _guiCamera = null;

	#endregion Static Fields and Constants

	#region Public Properties

	public static GameObject GUICamera
	{
		get
		{
			// The search repeats while the cache is null, so a destroyed camera is looked up
			// again.
			if (_guiCamera == null)
			{
				_guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
			}

			return _guiCamera;
		}
	}

	#endregion Public Properties

	#region Static Methods

	public static void FadeIn()
	{
		// If no FadeSprite exists under the camera, this call throws.
		GUICamera.GetComponentInChildren<FadeSprite>().FadeIn();
	}

	public static void FadeOut()
	{
		GUICamera.GetComponentInChildren<FadeSprite>().FadeOut();
	}

	#endregion Static Methods
}
