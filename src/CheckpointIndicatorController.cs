/*
 * A HUD indicator pointing at a checkpoint that is still ahead. SetTargetTransform and
 * UnregisterTargetTransform set or clear the target and park the indicator above the GUI view.
 * During play, Update maps the target into gameplay viewport space. Within two screen widths the
 * indicator fades in, slides down the right edge as the target approaches and aims its arrow at
 * the target's x. When the target reaches the screen, the indicator fades out and drops it. Hide
 * parks the indicator after its 0.3 second fade.
 */
using UnityEngine;

public class CheckpointIndicatorController : MonoBehaviour
{
	public Transform              arrowAnchor          ;
	public SpriteRenderer         clockSprite          ;
	public SpriteRenderer         arrowSprite          ;
	public SpriteRendererColorAnimator clockSpriteColorAnimator;
	public SpriteRendererColorAnimator arrowSpriteColorAnimator;
	
	private Transform             _target              ;
	private Camera                _guiCamera           ;  
	private Camera                _gameplayCamera      ;
	
	private bool                  _isVisible           ;
	
    // Use this for initialization
    private void Awake ()
	{
		if(LevelEditorGlobals.IsInEditMode)
			return;
		
		// The GUI camera is found by tag; the gameplay camera is the main camera.
		_guiCamera       = GameObject.FindGameObjectWithTag(Tags.GUICamera).camera;
		_gameplayCamera  = Camera.main;
		SetPositionOutOfScreen ();
	}
	
	private void Start()
	{
		Hide();
	}

    // Update is called once per frame
	private void Update ()
	{
		if(_target == null || GameManager.Instance.GameState != GameState.Play)
			return;
		
		Vector3 newTargetPosition = _gameplayCamera.WorldToViewportPoint(_target.position);
		
		// Viewport x of 2 is one screen width past the right edge. The show branch is tested
		// first, so a target that is already on screen while hidden is shown rather than hidden.
		if(newTargetPosition.x <= 2 && !_isVisible)
		{
			Show();
			Vector3 newPosition  =  _guiCamera.ViewportToWorldPoint(new Vector3(0.9f, 0.9f, 0));
			newPosition.z = 0;
			transform.position   =  newPosition;
		}
		else if(newTargetPosition.x <= 1 && _isVisible)
		{
			// Returns so the hidden indicator is not moved back onto the screen this frame.
			Hide();
			_target = null;
			return;
		}
		
		// This formula should set the indicator's position vertically depending on the position of the target
		float vertViewportPos = Mathf.Clamp(0.8f * newTargetPosition.x - 0.7f, 0.1f, 0.9f);
		

		// With the clamp above, a target at viewport x 2 gives 0.9 (top), at 1.5 gives 0.5, and at
		// 1 gives 0.1 (bottom).
		Vector3 newIndicatorPosition = _guiCamera.ViewportToWorldPoint(new Vector3(0.9f, vertViewportPos, 0));
		newIndicatorPosition.z = 0;
		transform.position = newIndicatorPosition;
		
		
		// The arrow aims at a point near the bottom of the GUI view, at the target's horizontal
		// viewport position.
		Vector3 newPositionToLookAt = _guiCamera.ViewportToWorldPoint(new Vector3( newTargetPosition.x, 0.1f, 0)); 
		newPositionToLookAt.z = 0;
		
		arrowAnchor.LookAt( newPositionToLookAt );
	}
	
	private void SetTargetTransform(Transform target)
	{
		// Cancels a delayed park from an earlier Hide so it cannot land after the new target has
		// shown the indicator.
		CancelInvoke();
		_target = target;
		SetPositionOutOfScreen();
	}
	
	private void UnregisterTargetTransform(Transform target)
	{
		// Hide runs only when visible, but parking is immediate either way.
		_target = null;
		
		if(_isVisible)
			Hide();
		
		SetPositionOutOfScreen();
	}
	
	private void Show()
	{
		_isVisible               = true;
		
		clockSpriteColorAnimator.AnimateColor( Color.white,  .3f);
		arrowSpriteColorAnimator.AnimateColor( Color.white,  .3f);
	}
	
	private void Hide()
	{
		_isVisible = false;
		
		Color newAlpha = new Color(1,1,1,0);
		
		clockSpriteColorAnimator.AnimateColor(  newAlpha,  0.3f );
		arrowSpriteColorAnimator.AnimateColor(  newAlpha,  0.3f );
		
		// Parks once the 0.3 second fade has finished.
		Invoke("SetPositionOutOfScreen", 0.3f);
	}
	
	private void SetPositionOutOfScreen()
	{
		if(LevelEditorGlobals.IsInEditMode)
			return;
		
		// Viewport y of 1.5 is half a screen above the top edge.
		Vector3 newPosition  =  _guiCamera.ViewportToWorldPoint(new Vector3(0.9f, 1.5f, 0));
		newPosition.z = 0;
		transform.position   =  newPosition;
		// Cleared so the next target within range triggers Show again.
		_isVisible = false;
	}
}
