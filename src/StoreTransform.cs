using UnityEngine;

/// <summary>
/// A transform's local position, rotation and scale, saved to be put back later.
/// </summary>
public class StoreTransform
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 localScale;
}

public static class StoreTransformExtensions
{
	public static StoreTransform SaveLocal(this Transform transform)
	{
		return new StoreTransform {
			position = transform.localPosition,
			rotation = transform.localRotation,
			localScale = transform.localScale
		};
	}

	public static void LoadLocal(this Transform transform, StoreTransform stored)
	{
		transform.localPosition = stored.position;
		transform.localRotation = stored.rotation;
		transform.localScale = stored.localScale;
	}
}
