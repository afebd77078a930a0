/*
 * Pulses a child label's text colour between its starting colour and yellow. Animate starts the
 * loop, Update advances it each frame, and StopAnimation ends it and restores the starting colour.
 */
using UnityEngine;

public class CoinHUDController : MonoBehaviour {
	MultipleTextMeshLabel _coinText;
	Color initialColor;
	Color finalColor = Color.yellow;

	float colorTime;

	bool animateUp;
	bool animateDown;

	void Awake()
	{
		_coinText = transform.GetComponentInChildren<MultipleTextMeshLabel>();
		initialColor = _coinText.TextColor;

		animateUp = animateDown = false;
	}

	void Update()
	{
		if (animateUp) 
			_coinText.TextColor = Color.Lerp(initialColor, finalColor, colorTime);

		if (animateDown)
			_coinText.TextColor = Color.Lerp(finalColor, initialColor, colorTime);

		if (colorTime < 1) {
			if (animateUp || animateDown)
				colorTime += Time.deltaTime * 2;
		}

		// Each half-cycle lasts about 0.5 s because colorTime grows by 2 per second. Toggling both
		// flags swaps up for down, so the pulse repeats until StopAnimation clears them.
		if (colorTime > 1) {
			colorTime = 0;
			animateUp = !animateUp;
			animateDown = !animateDown;
		}
	}

	public void Animate ()
	{
		animateUp = true;
		animateDown = false;
		colorTime = 0;
		_coinText.TextColor = initialColor;
	}

	public void StopAnimation() 
	{
		animateUp = false;
		animateDown = false;
		colorTime = 0;
		_coinText.TextColor = initialColor;
	}
}
