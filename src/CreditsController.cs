/*
 * Scrolls this object upward every frame, faster while the left mouse button is held away from a
 * sprite button. Once lastTransform rises above the GUI camera's top edge, the object snaps back
 * near the bottom.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour {
	private Vector3 from;
	private Vector3 to;
	public Transform lastTransform;
	private float speed = 0.5f;
	private GameObject guiCamera;
	
	#region events
	private void Awake () {
		guiCamera = GameObject.FindGameObjectWithTag (Tags.GUICamera);
	}
	
	private void Start () {
		resetPosition ();
	}
	
	private void Update () {
		transform.Translate (Vector2.up * speed * Time.deltaTime);
		if (Input.GetMouseButton (0) && !GUILayerManager.IsSpriteButtonPressed) {
			speed = 2.5f;
		} else {
			speed = 0.5f;
		}
		// Viewport y of 1 is the top edge of the view.
		if (lastTransform.position.y > guiCamera.camera.ViewportToWorldPoint (new Vector3 (0, 1)).y) {
			resetPosition ();
		}
	}
	
	#endregion
	
	#region private methods
	private void resetPosition () {
		transform.position = GameObject.FindGameObjectWithTag (Tags.GUICamera).camera.ViewportToWorldPoint (new Vector3 (0.5f, 0.1f, 0));
		// Forces z to 0 and drops the depth the viewport conversion returns.
		transform.position = new Vector3 (transform.position.x, transform.position.y, 0);
	}
	#endregion
}
