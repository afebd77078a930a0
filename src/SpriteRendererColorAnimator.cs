/*
 * Fades the sprite material's _Color from its current value to a target over a duration.
 * AnimateColor starts the fade, and Update advances it until the colour equals the target.
 */
using UnityEngine;

public class SpriteRendererColorAnimator : MonoBehaviour
{
    private Color _targetColor;
    private Color _previousColor;
    private SpriteRenderer _renderer;
    private float _timeControl;
    private float _animDuration;
	
	void Awake ()
	{
		_renderer = GetComponent<SpriteRenderer>();
        _targetColor = _renderer.material.GetColor("_Color");
	}
	
	
	void Update ()
	{
		if( _renderer.material.GetColor("_Color") == _targetColor )
            return;
		
        // This is the elapsed fraction of the duration, clamped at 1 so the last step lands
        // exactly on the target and Update stops.
        float lerp = Mathf.Min(1, (Time.time - _timeControl) / _animDuration);
        Color current = Color.Lerp(_previousColor, _targetColor, lerp);
        _renderer.material.SetColor( "_Color", current );
	}
    
	public void AnimateColor(Color target, float duration)
	{
		_targetColor = target;
        _animDuration = duration;
        _previousColor = _renderer.material.GetColor("_Color");
        _timeControl = Time.time;
	}
}
