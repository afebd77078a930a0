/*
 * Shows one digit by putting the matching sprite from digitsSprites on this object's
 * SpriteRenderer, which Awake caches before Digit can be set.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteDigit : MonoBehaviour
{
    public Sprite[] digitsSprites;

    private int _digit;
    private SpriteRenderer _spriteRenderer;

    public int Digit
    {
        get
        {
            return _digit;
        }

        set
        {
            // Setting the current value, including 0 before any other set, leaves the sprite
            // untouched.
            if (_digit == value)
            {
                return;
            }

            // An index at or past the array length is logged and ignored, so the old digit stays.
            if (digitsSprites.Length > value)
            {
                _digit = value;
                _spriteRenderer.sprite = digitsSprites[_digit];
            }
            else
            {
                Debug.LogError("SpriteDigit: digit out of range!");
            }
        }
    }

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }
}
