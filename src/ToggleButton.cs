/*
 * Extends RoundTweenButton so that each accepted press flips IsToggled. Flipping it swaps
 * normalSprite between ToggledSprite and the sprite held at Awake, and shows the result at once.
 */
using UnityEngine;

public class ToggleButton :RoundTweenButton
{
    public Sprite ToggledSprite;
    private Sprite originalSprite;
    private bool isToggled;
    
    public bool IsToggled
    {
        get { return isToggled; }
        set
        {
            isToggled = value;
            ChangeImage(isToggled);
        }
    }

    protected override void Awake()
    {
        originalSprite = normalSprite;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnPressed()
    {
        base.OnPressed();

        // This check comes after base.OnPressed, so presses made while input is blocked or the
        // component is disabled leave the toggle unchanged.
        if (blockInput || !enabled)
            return;

        IsToggled = !IsToggled;
    }

    private void ChangeImage(bool toggled)
    {
        if (toggled)
        {
            normalSprite = ToggledSprite;
        }
        else
        {
            normalSprite = originalSprite;
        }

        spriteRenderer.sprite = normalSprite;
    }
  
}
