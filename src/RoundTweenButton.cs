/*
 * Scales the sprite down by a factor on press and back on release with LeanTween, and runs the
 * base release only when the scale-back tween finishes.
 */
using UnityEngine;

/// <summary>
/// A 2D button class to handle interactions and render sprites using LeanTween framework.
/// </summary>

// Clase utilizada para los botones que usan LeanTween. Más información en: http://dentedpixel.com/developer-diary/leantween-super-lean-tween-animations-for-unity3d/ 

public class RoundTweenButton : SpriteButton
{
	protected LTDescr currentTween;
	protected StoreTransform startLocalTransform;
	
	[Header("Values used with LeanTween animations.")]
    [ContextMenuItem("Reset to Defaults", "ResetOnPressedScaleFactor")]
	public float onPressedScaleFactor = 0.8f;

    protected override void Awake()
    {
		// Saved before base.Awake; the pressed target is start scale times the factor, so (1,1,1)
		// becomes (0.8,0.8,0.8).
		startLocalTransform = transform.SaveLocal();
		
		base.Awake();
	}
	
	//	State functions.

	protected override void OnPressed()
	{
		// Cancelled even when input is blocked, so no earlier tween keeps running.
		if(currentTween != null)
		{
			currentTween.cancel();
		}
		
		if(blockInput)
		{
			return;
		}
		
		Vector3 targetScale = startLocalTransform.localScale * onPressedScaleFactor;
        currentTween = LeanTween.scale (this.gameObject, targetScale, 0.2f).setEase (LeanTweenType.easeOutBounce).setUseEstimatedTime (true);

		base.OnPressed();
	}
	
	protected override void OnReleased()
	{
		if(currentTween != null)
		{
			currentTween.cancel();
		}
		
		if(blockInput)
		{
			return;
		}
		
		Vector3 targetScale = startLocalTransform.localScale;
        // isPressed stays true for this 0.2 s, so a 0.25 s press counts as 0.45 s, still under the
        // default 0.5 s clickedTime.
        currentTween = LeanTween.scale (this.gameObject, targetScale, 0.2f).setEase (LeanTweenType.easeOutBounce).setUseEstimatedTime (true).setOnComplete (OnReleasedAnimationFinished);
	}
	
	protected virtual void OnReleasedAnimationFinished()
	{
		base.OnReleased();
	}

    protected virtual void ResetOnPressedScaleFactor()
    {
        onPressedScaleFactor = 0.8f;
    }
}
