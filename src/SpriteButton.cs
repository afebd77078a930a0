using UnityEngine;

/// <summary>
/// A 2D button class to handle interactions and render sprites.
/// </summary>
[RequireComponent (typeof (Collider2D))]
[RequireComponent (typeof (SpriteRenderer))]

// Classe que controla os botões com transição de sprites.

public class SpriteButton : MonoBehaviour
{
    public delegate void OnClickedSignal();
    public delegate void OnPressedSignal();

    /// <summary>
    /// Longest press time that still counts as a click.
    /// </summary>
    public float clickedTime = 0.5f;

    public Sprite normalSprite;
    public Sprite activeSprite;

    /// <summary>
    /// Click fires from Update only when the press was shorter than clickedTime and was released;
    /// longer presses fire nothing.
    /// </summary>
    public OnClickedSignal onClickedHandler;
    public OnPressedSignal onPressedHandler;

    public bool blockInput;

    protected bool isPressed;
    protected float pressedTime;

    protected SpriteRenderer spriteRenderer;

    /// <summary>
    /// Unscaled real time is used so buttons still register clicks while the game is paused with
    /// time scale zero.
    /// </summary>
    protected float previousTimeSinceStartup;

    protected virtual void Awake ()
    {
        spriteRenderer = GetComponent<SpriteRenderer> ();
    }

    protected virtual void Start ()
    {
        if (normalSprite)
        {
            spriteRenderer.sprite = normalSprite;
        }

        previousTimeSinceStartup = Time.realtimeSinceStartup;
    }

    protected virtual void Update()
    {
        if(blockInput)
        {
            return;
        }

        float realtimeSinceStartup = Time.realtimeSinceStartup;
        float delta = realtimeSinceStartup - previousTimeSinceStartup;
        previousTimeSinceStartup = realtimeSinceStartup;

        // Time is counted only up to clickedTime; after release, a count between zero and that
        // limit means a click.
        if (isPressed && pressedTime < clickedTime)
        {
            pressedTime += delta;
        }
        else if (pressedTime > 0f && pressedTime < clickedTime)
        {
            pressedTime = 0f;
            if(onClickedHandler != null)
            {
                onClickedHandler();
            }
        }
    }

    /// <summary>
    /// Updates the state of the button to pressed.
    /// </summary>
    protected virtual void OnPressed()
    {
        if(blockInput)
        {
            return;
        }
        
        isPressed = true;
        pressedTime = 0f;

        if (activeSprite)
        {
            spriteRenderer.sprite = activeSprite;
        }

        MasterAudio.FireCustomEvent("OnButtonPressed");
        if(onPressedHandler != null)
        {
            onPressedHandler();
        }
    }

    /// <summary>
    /// Updates the state of the button to released;
    /// </summary>
    protected virtual void OnReleased()
    {
        if(blockInput)
        {
            return;
        }

        isPressed = false;

        if (normalSprite)
        {
            spriteRenderer.sprite = normalSprite;
        }
    }

    /// <summary>
    /// Sets the press time to the click limit so losing focus releases the button without firing a
    /// click.
    /// </summary>
    protected virtual void OnLostFocus()
    {
        if(blockInput)
        {
            return;
        }

        pressedTime = this.clickedTime;
        OnReleased();
    }
}
