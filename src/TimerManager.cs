/*
 * Watches a child timer label. Once the label's value is below 5, it fires a low-time audio event
 * once and starts a Blink loop that flips the label between white and red every 0.25 s. At 5 or
 * above it stops the loop and resets the label to white.
 */
using UnityEngine;
using System;

public class TimerManager : MonoBehaviour
{
	#region Members
	
	private const double timeThreshold = 5;

    private MultipleTextMeshLabel _timerLabel;
	private bool isBlinking;
    
	#endregion
	
	#region Unity methods    
    
    void Awake()
    {
        _timerLabel = transform.GetComponentInChildren<MultipleTextMeshLabel>();
	}
	
	void Update()
	{
		if( Convert.ToDouble( _timerLabel.Text ) < timeThreshold ) // superar umbral ultima recta 
		{
			if( !isBlinking )
			{
				MasterAudio.FireCustomEvent( "OnLittleTimeLeft" );
				isBlinking = true;
				Invoke( "Blink", 0 );
			}
		}
		else
		{
			isBlinking = false;
			_timerLabel.TextColor = Color.white;
		}
	}
	
	#endregion

    #region Utility methods

	private void Blink()
	{
        if (!isBlinking) return;

		if( _timerLabel.TextColor == Color.white )
		{
			_timerLabel.TextColor = Color.red;
        }
		else
        {
            _timerLabel.TextColor = Color.white;
		}

		Invoke( "Blink", 0.25f );
	}

	#endregion
}
