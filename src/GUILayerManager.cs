/*
 * Routes mouse input to sprite buttons on the GUI layer. Each frame, Update raycasts under the
 * cursor, classifies the state of button 0, and HandleSpriteButton sends OnPressed, OnReleased or
 * OnLostFocus to a collider. _lastHit keeps the previous frame's hit, which is why releases and
 * focus loss go to it rather than to the current hit. The static IsSpriteButtonPressed exposes the
 * latest result to other code.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GUILayerManager : MonoBehaviour {
	public int layerMask;

	private Collider2D _lastHit;

	public static bool IsSpriteButtonPressed {
		get;
		private set;
	}

	void Awake(){
		layerMask = SelveFenUtils.LayerMaskFromLayerName(Layers.GUI);
	}
	
	void Update () {
		InputResult input = GetInput(camera);

		IsSpriteButtonPressed = HandleSpriteButton(input);
			
		// Stored after handling, so the next frame compares its hit against this one.
		_lastHit = input.inputHit;
	}

	/// <summary>
	/// Checks the cursor right now without sending messages or changing _lastHit.
	/// </summary>
	public bool IsClickingInASpriteButton() {
		InputResult input = GetInput(camera);

		if (input.inputHit != null && input.inputHit.CompareTag(Tags.SpriteButton)) {
			return true;
		}

		return false;
	}
	
	bool HandleSpriteButton(InputResult input) {

		// JUST PRESSED IT
		if (input.inputType == InputType.MouseDown && input.inputHit && input.inputHit.CompareTag("SpriteButton")) {
			input.inputHit.SendMessage("OnPressed");
			return true;
		}
		// RELEASED
		else if (input.inputType == InputType.MouseUp && _lastHit && _lastHit.CompareTag("SpriteButton")) {
			_lastHit.SendMessage("OnReleased");
			return true;
		}
		// WAS PRESSING BUT NOW ISN'T
		else if (input.inputType == InputType.MousePress && input.inputHit != _lastHit && _lastHit != null) {
			_lastHit.SendMessage("OnLostFocus", SendMessageOptions.DontRequireReceiver);
			return false;
		}
		return false;
	}
	
	InputResult GetInput(Camera cam) {
		InputResult result = new InputResult();

		RaycastHit2D hit2d = DoRaycast(cam);
		if (hit2d) {
			result.inputHit = hit2d.collider;
		}
		else {
			result.inputHit = null;
		}
		
		if (Input.GetMouseButtonDown(0)) {
			result.inputType = InputType.MouseDown;
		}
		else if (Input.GetMouseButtonUp(0)) {
			result.inputType = InputType.MouseUp;
		}
		else if (Input.GetMouseButton(0)) {
			result.inputType = InputType.MousePress;
		}
		else {
			result.inputType = InputType.None;
		}
		
		return result;
	}
	
	RaycastHit2D DoRaycast(Camera cam) {
		// A zero-direction ray tests only the point under the cursor, limited to colliders in
		// layerMask.
		return Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, Mathf.Infinity, layerMask);
	}
	
	public void SetLayerMask(string layer) {
		layerMask = SelveFenUtils.LayerMaskFromLayerName(layer);
	}
	
	private struct InputResult {
		public Collider2D inputHit;
		public InputType inputType;
	}
	
	private enum InputType : int {
		None = 0,
		MouseDown = 1,
		MouseUp = 2,
		MousePress = 3,
	}
}
