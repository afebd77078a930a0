/*
 * Shows an end-of-run banner. Show picks the time-up sprite for TimeOut and the game-over sprite
 * for any other death, then tweens the object to full scale. After a delay it runs the stored
 * callback and destroys the object.
 */
using UnityEngine;
using System;

public class WaitTextController : MonoBehaviour {

    private Action callback;

    public Sprite TimeIsUpSprite;
    public Sprite GameOverSprite;
    
    public void Show(Vector3 position, WaytoDie typeOfDeath, Action callback)
    {
        switch (typeOfDeath)
        {
            case WaytoDie.TimeOut:
                GetComponent<SpriteRenderer>().sprite = TimeIsUpSprite;
                break;
            default:
                GetComponent<SpriteRenderer>().sprite = GameOverSprite;
                break;
            
        }

        this.callback = callback;

		transform.position = new Vector3( transform.position.x, transform.position.y, 0 );

        // The X and Y scales use different durations, so the elastic bounce wobbles unevenly;
        // estimated time keeps the tweens on real time.
        LeanTween.scaleX( gameObject, 1, 0.65f ).setEase( LeanTweenType.easeOutElastic ).setUseEstimatedTime( true );
        LeanTween.scaleY( gameObject, 1, 0.55f ).setEase( LeanTweenType.easeOutElastic ).setUseEstimatedTime( true );


        
        // This tween starts 1.5 s later and lasts 1 s, so the callback fires about 2.5 s after
        // Show.
        LeanTween.scale(gameObject, Vector3.one, 1).setOnComplete(new System.Action(() =>
        {

            OnAnimationComplete();
            

        })).setUseEstimatedTime(true).setDelay(1.5f);
    }
    void OnAnimationComplete()
    {
        if (callback != null)
        {
            callback();
        }

        
        Destroy(gameObject);
    }
}
