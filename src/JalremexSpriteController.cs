/*
 * Tints the player sprite and plays a water-splash effect in response to dive, water and bomb
 * messages. Dive start and dive end tween the material colour through the LeanTween callbacks
 * AnimateToOnDiveColor and AnimateToDefaultColor, which do nothing while _blockColorAnimation is
 * set. A bomb hit marks the sprite as exploded, saves its colour and forces near-black every frame
 * until RestartGameUsingContinue restores the saved colour.
 */
using UnityEngine;

public class JalremexSpriteController : MonoBehaviour {
	
	SpriteRenderer _spriteRenderer;
	Color _spriteColorOnDive = new Color(0.5f, 0.8f, 1.0f, 1.0f);
	Color _spriteDefaultColor = Color.white;
	Color _spriteBlackColor = new Color(0.1f, 0.1f, 0.1f, 1.0f);
	Color _spritePreviousColor;
	
	GameObject _waterSplash;
	GameObject _waterSplashPrefab;
	Animator _waterAnimator;

	bool _blockColorAnimation;
	bool _exploded;
	
	private void Awake() {
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_spriteRenderer.color = _spriteDefaultColor;
		_waterSplashPrefab = Resources.Load("Prefabs/GamePlay/Water_Splash") as GameObject;
	}
	
	private void Update() {
		if (_exploded) {
			_spriteRenderer.material.SetColor("_Color", _spriteBlackColor);
		}
	}
	
	void OnPlayerDiveStart() {
		if (_exploded)
			return;
		
		_blockColorAnimation = false;
		
		LeanTween.value(gameObject, "AnimateToOnDiveColor", 0f, 1f, 0.25f);
		// The splash object is created on the first dive start and reused afterwards.
		// OnPlayerDiveEnd uses it without this check, so it depends on a dive start having run
		// first.
		if (!_waterSplash) {
			_waterSplash = SelveFenUtils.InstantiatePrefab(_waterSplashPrefab, Vector3.zero, null);
			_waterAnimator = _waterSplash.GetComponent<Animator>();
		}
		
		Vector3 splashPos = Vector3.zero;
		splashPos.x = GameManager.Instance.GetPlayer().transform.position.x + 0.04f;
		splashPos.y = -0.3f;
		_waterSplash.transform.position = splashPos;
		// The negative x scale mirrors the splash on entry, while OnPlayerDiveEnd plays it
		// unmirrored.
		_waterSplash.transform.localScale = new Vector3(-1, 1, 1);
		_waterAnimator.SetTrigger("TriggerSplash");
	}
	
	void OnPlayerDiveEnd() {
		if (_exploded)
			return;
		
		_blockColorAnimation = false;
		
		LeanTween.value(gameObject, "AnimateToDefaultColor", 0f, 1f, 0.1f);
		
		Vector3 splashPos = Vector3.zero;
		splashPos.x = GameManager.Instance.GetPlayer().transform.position.x + 0.04f;
		splashPos.y = -0.3f;
		_waterSplash.transform.position = splashPos;
		_waterSplash.transform.localScale = Vector3.one;
		_waterAnimator.SetTrigger("TriggerSplash");
	}
	
	void OnPlayerStayedOnWater() {
		if (_exploded)
			return;

		// Blocking keeps a dive tween that is still running from overwriting the default colour
		// set below.
		_blockColorAnimation = true;
		
		_spriteRenderer.material.SetColor("_Color", _spriteDefaultColor);
	}
	
	void OnPlayerCollidedWithBomb() {
		_exploded = true;
		_blockColorAnimation = true;
		
		// Saved so RestartGameUsingContinue can put back the colour held before the explosion.
		_spritePreviousColor = _spriteRenderer.material.GetColor("_Color");
		_spriteRenderer.material.SetColor("_Color", _spriteBlackColor);
	}
	
	void RestartGameUsingContinue() {
		_blockColorAnimation = false;
		
		if (_exploded) {
			_exploded = false;
			_spriteRenderer.material.SetColor("_Color", _spritePreviousColor);
		}
		else
			_spriteRenderer.material.SetColor("_Color", Color.white);
		
	}
	
	void AnimateToDefaultColor(float value) {
		if (_blockColorAnimation)
			return;
		
		_spriteRenderer.material.SetColor("_Color", Color.Lerp(_spriteColorOnDive, _spriteDefaultColor, value));
	}
	
	void AnimateToOnDiveColor(float value) {
		if (_blockColorAnimation)
			return;
		
		_spriteRenderer.material.SetColor("_Color", Color.Lerp(_spriteDefaultColor, _spriteColorOnDive, value));
	}
}
