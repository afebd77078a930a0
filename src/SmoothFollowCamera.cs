using UnityEngine;

/// <summary>
/// Moves the camera after its target, keeping the camera's own depth.
/// </summary>
public class SmoothFollowCamera : MonoBehaviour
{
	public GameObject followTarget;
	public float smoothing = 5f;

	void LateUpdate()
	{
		if(followTarget == null)
		{
			return;
		}
		Vector3 target = followTarget.transform.position;
		target.z = transform.position.z;
		transform.position = Vector3.Lerp(transform.position, target, smoothing * Time.deltaTime);
	}
}
