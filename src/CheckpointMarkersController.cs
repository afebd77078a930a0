/*
 * Animates a checkpoint's marker sprites. Awake saves each marker's local transform, and Update
 * eases the group toward one unit above the player's height. OnVisibilityChanged(true) recolours
 * the markers and slides the top and bottom markers 0.6 units toward each other.
 * OnCheckpointTriggered slides them back apart. Both first call SetCurrentTweens, which cancels
 * movement tweens still running so two slides never run at once on a marker. OnUnpoolObject
 * restores the saved transforms and colours and sets the markers apart, so the next visible slide
 * returns them to their saved positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckpointMarkersController : MonoBehaviour
{
	public Color highlightColor                 ;
	public Color defaultColor                   ;
	public Color inactiveColor                  ;

	public SpriteRenderer topMarker 			;
	public SpriteRenderer bottomMarker  		;
	public SpriteRenderer clockMarker   		;
	public SpriteRenderer secondsMarker 		;
	public SpriteRendererColorAnimator topMarkerColorAnimator 		;
	public SpriteRendererColorAnimator bottomMarkerColorAnimator  	;
	public SpriteRendererColorAnimator clockColorAnimator   		;
	public SpriteRendererColorAnimator secondsColorAnimator 		;
	
	private StoreTransform          _topMarkerStoredTransform   ;
	private StoreTransform          _bottomMarkerStoredTransform;
	private StoreTransform          _clockMarkerStoredTransform ;
	private StoreTransform          _secondsMarkerStoredTransform ;
	/// <summary>
	/// Holds only the moveLocal tweens; colour changes go through the SpriteRendererColorAnimator
	/// fields and are not cancelled here.
	/// </summary>
	private List<LTDescr>           _currentTweens              ;
	private GameObject              _player                     ;
	
    // Use this for initialization
    private void Awake ()
	{
		// Creates the tween list before anything can add to it.
		SetCurrentTweens();
		
		_topMarkerStoredTransform    = topMarker.transform.SaveLocal();
		_bottomMarkerStoredTransform = bottomMarker.transform.SaveLocal();
		_clockMarkerStoredTransform  = clockMarker.transform.SaveLocal();
		_secondsMarkerStoredTransform= secondsMarker.transform.SaveLocal();
		_player                      = GameManager.Instance.GetPlayer();
	}

    // Update is called once per frame
    private void Update ()
    {
		// Lerp with Time.deltaTime as the fraction moves a share of the remaining gap each frame,
		// about 1/60 at 60 fps, so this eases rather than moving at a fixed speed. Only y changes.
		Vector3 newPos = transform.position;
		newPos.y = _player.transform.position.y + 1;
		transform.position = Vector3.Lerp(transform.position, newPos,  Time.deltaTime);
	}
	
	private void OnVisibilityChanged(bool visible)
	{
		// Only the visible case acts; a false notification is ignored here.
		if(visible)
		{
			SetCurrentTweens();
			
			topMarkerColorAnimator.AnimateColor   ( defaultColor,  0.3f );
			bottomMarkerColorAnimator.AnimateColor( defaultColor,  0.3f );
                    
			clockColorAnimator.AnimateColor(        defaultColor,  0.3f );
			secondsColorAnimator.AnimateColor(      defaultColor,  0.3f );
                     
			// Targets are taken from the current local position, so each slide is relative to
			// wherever the marker is now.
			_currentTweens.Add( LeanTween.moveLocal( topMarker.gameObject,     
									topMarker.transform.localPosition - Vector3.up * 0.6f,  // target value
									0.2f                                                   // duration
				   ));
			
			_currentTweens.Add( LeanTween.moveLocal( bottomMarker.gameObject,   
									bottomMarker.transform.localPosition + Vector3.up * 0.6f,  
									0.2f       
			       ));
		}
	}
	
	private void OnCheckpointTriggered()
	{
		// Cancels any unfinished visible slide before the reverse slide starts from the current
		// position.
		SetCurrentTweens();
		
		topMarkerColorAnimator.AnimateColor   ( inactiveColor,  0.3f );
		bottomMarkerColorAnimator.AnimateColor( inactiveColor,  0.3f );
                    
		clockColorAnimator.AnimateColor(        highlightColor, 0.3f );
		secondsColorAnimator.AnimateColor(      highlightColor,     0.3f );
		
		_currentTweens.Add( LeanTween.moveLocal( topMarker.gameObject,
								topMarker.transform.localPosition + Vector3.up * 0.6f,  // target value
								0.2f                                                    // duration
			));
		
		_currentTweens.Add( LeanTween.moveLocal( bottomMarker.gameObject,
								bottomMarker.transform.localPosition - Vector3.up * 0.6f,    // target value
								0.2f                                                         // duration 
			));
	}
	
	private void OnUnpoolObject()
	{
		SetCurrentTweens();
		
		// Restores first, so the offsets below are applied to the saved positions rather than to
		// wherever the last tween stopped.
		topMarker.transform.LoadLocal(  _topMarkerStoredTransform );
		bottomMarker.transform.LoadLocal(  _bottomMarkerStoredTransform );
		clockMarker.transform.LoadLocal(   _clockMarkerStoredTransform );
		secondsMarker.transform.LoadLocal( _secondsMarkerStoredTransform );
		
		topMarker.material.SetColor( "_Color",      inactiveColor  );
		bottomMarker.material.SetColor( "_Color",   inactiveColor  );
		clockMarker.material.SetColor( "_Color",    highlightColor );
		secondsMarker.material.SetColor( "_Color",  highlightColor );
		
		// Example: a top marker saved at y 2 starts at 2.6, and the visible slide brings it back
		// to 2.
		topMarker.transform.localPosition    +=  Vector3.up * 0.6f;
		bottomMarker.transform.localPosition -=  Vector3.up * 0.6f;
	}
	
	private void SetCurrentTweens()
	{
		// Null only on the first call; afterwards running tweens are cancelled and the list is
		// emptied for the caller to refill.
		if( _currentTweens == null)
			_currentTweens = new List<LTDescr>();
		else
		{
			StopAllAnimations();
			_currentTweens.Clear();
		}	
	}
	
	private void StopAllAnimations()
	{
		if( _currentTweens == null)
			return;
		
		for(int i = 0; i < _currentTweens.Count; i++)
		{
			_currentTweens[i].cancel();
		}
	}
	
}
