/*
 * Shows a running power-up as a clock that fades one of eight slices per eighth of the duration
 * and shifts colour from green to yellow to red. StartClock sets the timing, caches the slice
 * renderers once, resets colour and alpha, and picks the icon. Update runs the countdown and asks
 * HUDManager to remove the power-up HUD when time runs out.
 */
using UnityEngine;

//	Classe responsável pelo relógio de power-ups que aparece na parte superior da tela, enquanto um power-up está ativo. 

public class PowerUpsClock : MonoBehaviour
{
    /// <summary>
    /// The clock face has 8 slices; StartClock also fills the array from index 7, so both must change
    /// together.
    /// </summary>
    private const int clockSlices = 8;
    /// <summary>
    /// For example, a duration of 8 gives 1 s per slice and a halfTime of 4.
    /// </summary>
    private float timeSlice;
    private float currentTime;
    private float halfTime;
    /// <summary>
    /// Lerp factor, rising from 0 to 1 over each half of the duration.
    /// </summary>
    private float colorTime;

    private bool changedColor;
    private bool started;

    public Sprite[] powerUpSprites;

    private SpriteRenderer[] slicesArray = null;

    public void StartClock(float duration, PowerUpEnum powerup)
    {
        timeSlice = duration / clockSlices;
        halfTime = duration / 2;
        currentTime = duration;

        started = true;

        if (slicesArray == null)
        {
            slicesArray = new SpriteRenderer[clockSlices];

            // Each slice is nested as child 0 of the previous one, so the deepest renderer gets
            // the lowest index.
            Transform t = this.transform.GetChild(0);

            for (int i = 7; t != null; i--)
            {
                slicesArray [i] = t.gameObject.GetComponent<SpriteRenderer> ();

                if (t.childCount > 0)
                {
                    t = t.GetChild(0);
                }
                else
                {
                    t = null;
                }
            }
        }
        else
        {
            for (int i = 0; i < slicesArray.Length; i++)
            {
                slicesArray[i].enabled = true;
            }
        }

        colorTime = 0;
        changedColor = false;

        // Color.green has alpha 1, so this also undoes earlier fades.
        changeSlicesColor(Color.green, false);

        // Double Score
        if (powerup == PowerUpEnum.DoublePoints)
        {
            // The icon sits on child 1; a power-up with no branch here keeps the previous sprite.
            this.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = powerUpSprites[1];
        }

        // Double coins
        if (powerup == PowerUpEnum.DoubleCoin)
        {
            this.transform.GetChild (1).GetComponent<SpriteRenderer> ().sprite = powerUpSprites [2];
        }
		
        //Time Freeze
        if(powerup == PowerUpEnum.TimeFreeze)
        {
            this.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = powerUpSprites[0];
        }
    }
	
    void Update()
    {
        if (started)
        {
            if(currentTime >= 0)
            {
                // deltaTime is scaled by time scale, so a frozen game also stops the clock.
                currentTime -= Time.deltaTime;

                // With slices of 1 s, currentTime 6.5 gives index 7, and that slice loses 2 alpha
                // per second. At 7.5 the index is 8 and the length check skips it. Truncation
                // gives index 1 for any value between -1 and 1.
                int sliceIndex = (int)(currentTime / timeSlice) + 1;

                if (sliceIndex < slicesArray.Length)
                {
                    if (slicesArray[sliceIndex].color.a > 0f)
                    {
                        Color c = slicesArray[sliceIndex].color;
                        c.a -= 2f * Time.deltaTime;
                        slicesArray[sliceIndex].color = c;
                    }
                }

                // With a duration of 10, colorTime reaches 1 after 5 s. On the frame that crosses
                // the half, only colorTime is reset, ready for yellow to red.
                if (currentTime > halfTime)
                {
                    this.changeSlicesColor(Color.Lerp(Color.green, Color.yellow, colorTime), true);
                }
                else if(currentTime <= halfTime && !changedColor)
                {
                    changedColor = true;
                    colorTime = 0;
                }
                else if(currentTime < halfTime && changedColor)
                {
                    this.changeSlicesColor(Color.Lerp(Color.yellow, Color.red, colorTime), true);
                }

                if (colorTime < 1)
                {
                    colorTime += Time.deltaTime / halfTime;
                }
            }
            else
            {
                HUDManager.Instance.RemovePowerUpHud();
                started = false;
            }
        }
        else
        {
            // Once stopped, slice 0 keeps losing 2 alpha per second.
            Color c = slicesArray[0].color;
            c.a -= 2f * Time.deltaTime;
            slicesArray[0].color = c;
        }
    }

    /// <summary>
    /// With keepAlpha true only the colour changes and each slice keeps its current fade.
    /// </summary>
    private void changeSlicesColor(Color color, bool keepAlpha)
    {
        for (int i = 0; i < slicesArray.Length; i++)
        {
            if (keepAlpha)
            {
                slicesArray[i].color = new Color(color.r, color.g, color.b, slicesArray[i].color.a);
            }
            else
            {
                slicesArray[i].color = color;
            }
        }
    }
}
