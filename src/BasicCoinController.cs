/*
 * A coin collected by proximity. Awake registers the player's target and stores the sprite's
 * half-width as the default collection radius. While the magnet power-up is active, Update widens
 * that radius to the value for the current magnet level and then runs the base overlap test. When
 * the wide radius first reaches the player, OnCollected marks the coin as magneted and restores
 * the default radius, so later frames slide it toward the player; an overlap at the default radius
 * counts the coin and fires the shine and collection messages. OnUnpoolObject resets sorting and
 * flags so a reused coin starts over.
 */
using UnityEngine;

/// <summary>
/// Coin controller.
/// </summary>
public class BasicCoinController : CollectibleBaseController
{
    //Magnetic stuff
    private float _magnetTime;
    private bool _magneted;

    // Coin animation
    private Animator _animator;
    /// <summary>
    /// Compared with radius to tell the normal size from the magnet-enlarged one, so radius must be
    /// set back to exactly this value, not recomputed.
    /// </summary>
    private float _defaultRadius = 0.0f;

    /// <summary>
    /// Load the Animator component
    /// </summary>
    private void Awake()
    {
        _animator = GetComponent<Animator>();
        renderer.sortingLayerName = Layers.Default;
        renderer.sortingOrder = 0;
        _defaultRadius = renderer.bounds.extents.x;
        radius = _defaultRadius;

        // In the level editor no target is registered, so targets stays empty and the base Update
        // returns at once, leaving the coin inert.
        if(!LevelEditorGlobals.IsInEditMode)
            targets.Add(GameManager.Instance.GetPlayer().GetComponent<CollectibleTargetController>());
    }

    /// <summary>
    /// On unpooling hook
    /// </summary>
    private void OnUnpoolObject()
    {
        // A shine trigger still set from the coin's last use would replay on reuse, so it is
        // cleared here.
        if (_animator.GetBool("ShineFX") == true)
            _animator.ResetTrigger("ShineFX");

        //fix the layer order
        if (renderer.sortingLayerName != Layers.Default)
            renderer.sortingLayerName = Layers.Default;

        if (renderer.sortingOrder != 0)
            renderer.sortingOrder = 0;

        // Without these resets a reused coin would keep sliding toward the player or be skipped by
        // both this and the base Update.
        _magnetTime = 0.0f;
        _magneted = false;
        collected = false;
    }

    protected override void Update()
    {
        GameObject currentActivePowerUp = PowerUpsManager.Instance.GetCurrentActivePowerUp();

        // Widens only from the default size, so the level lookup happens on the frame the magnet
        // is first seen; magnetUpgradeLevel is used directly as the array index.
        if ( radius == _defaultRadius && currentActivePowerUp != null && currentActivePowerUp.CompareTag( Tags.PowerUps_Magnet ) )
        {
            var data = PowerUpsManager.Instance.data;
            var level = data.magnetUpgradeLevel;
            radius = data.magnetRadiusForLevel[ level ];
        }
        else if ( radius != _defaultRadius )
        {
            // The last clause reduces to "the active power-up is not the magnet"; a coin already
            // being pulled also returns to the default size.
            if( _magneted || currentActivePowerUp == null || ( currentActivePowerUp != null && !currentActivePowerUp.CompareTag( Tags.PowerUps_Magnet ) ) )
                radius = _defaultRadius;
        }

        base.Update();

        // _magnetTime is the Slerp fraction and grows by deltaTime each frame, so after about one
        // second of unpaused play the coin sits on the player.
        if ( _magneted && !collected )
        {
            // While paused, deltaTime is zero anyway; returning avoids a pointless Slerp.
            if(Time.timeScale == 0.0f) 
				return;

            transform.position = Vector3.Slerp( transform.position, GameManager.Instance.GetPlayer().transform.position, _magnetTime );
            _magnetTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// On Triggered by the player
    /// </summary> 
    protected override void OnCollected( CollectibleTargetController other )
    {
        if( other.CompareTag( Tags.Player_Controller ) )
        {
            // Default radius means a real touch; a larger radius means only the magnet range
            // reached the player.
            if ( radius == _defaultRadius )
            {
                collected = true;

                _animator.SetTrigger("ShineFX");
                renderer.sortingLayerName = "FX_particles";

                GameObject currentActivePowerUp = PowerUpsManager.Instance.GetCurrentActivePowerUp();

                // Double coins adds 2 instead of 1.
                if ( currentActivePowerUp && currentActivePowerUp.CompareTag(Tags.PowerUps_DoubleCoins) )
                {
                    ScoreManager.Instance.totalCoinsCollected += 2;
                }
                else
                {
                    ScoreManager.Instance.totalCoinsCollected++;
                }

                // Notifies this object and its children, then this object and its ancestors; no
                // receiver is required.
                BroadcastMessage( "OnCoinCollected", this, SendMessageOptions.DontRequireReceiver );
                SendMessageUpwards( "OnCoinCollected", this, SendMessageOptions.DontRequireReceiver );

                MasterAudio.FireCustomEvent("OnCoinCollected");
            }
            else if ( !_magneted )
            {
                // collected stays false so the base overlap test keeps running and a later touch
                // at the default radius can take the counting branch above.
                _magneted   = true;
                _magnetTime = 0;
                radius      = _defaultRadius;
                collected   = false;
            }
        }
    }
}
