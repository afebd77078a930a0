/*
 * A coin that, once the player's default collider leaves its trigger, slides toward the player
 * while shrinking, then shines and counts itself. OnTriggerExit2D starts the pull only while
 * _magnetTime is zero. Update advances _magnetTime as the Slerp fraction and fires ShineFX when
 * CompareVector3 reports the coin at the player within 0.1. Once the animator is in that state,
 * Update restores the scale, ends the pull and adds one coin. OnUnpoolObject resets _magnetTime so
 * a reused coin can be pulled again.
 */
using UnityEngine;

/// <summary>
/// Coin controller.
/// </summary>
public class MagneticCoinController : MonoBehaviour 
{
    private Animator _animator                           ;
    private GameObject _player                           ;
    
    // Magnetic stuff
    private bool _magneticOn                             ;
    private float _magnetTime                            ;
    /// <summary>
    /// Scales time for the pull: the Slerp fraction reaches 1 after 2 seconds, and the scale
    /// fraction (times 3) reaches zero after about 0.67 seconds.
    /// </summary>
    private float _acceleration                 = 0.5f   ;

    /// <summary>
    /// Load the Animator component
    /// </summary>
    private void Awake ()
    {
        _animator = GetComponent<Animator>();
        renderer.sortingLayerName = Layers.Default;
        renderer.sortingOrder     = 0;
    }

    /// <summary>
    /// On unpooling hook: a coin taken from the pool can be pulled again.
    /// </summary>
    private void OnUnpoolObject()
    {
        _magnetTime = 0;
    }

    /// <summary>
    /// On triggered by the player
    /// </summary>
    private void OnTriggerExit2D ( Collider2D other )
    {
        // Zero _magnetTime means the pull has not started; once Update advances it, later exits
        // are ignored until unpooling.
        if ( other.CompareTag(Tags.Player_DefaultCollider) && _magnetTime == 0)
        {
            //play spin animation
            _animator.SetTrigger("Spin");
            _player  = other.gameObject;
            _magneticOn = true;
        }
    }

    /// <summary>
    /// Slide towards the player
    /// </summary>
    private void Update()
    {
        if(_magneticOn && _player )
        {
            // Slerp clamps its fraction to 1, so position and scale stop changing once the coin
            // reaches the player and shrinks to nothing.
            transform.position      =   Vector3.Slerp(transform.position, _player.transform.position, _magnetTime);
            transform.localScale    =   Vector3.Slerp(Vector3.one,        Vector3.zero,             _magnetTime * 3);
            _magnetTime            +=   Time.deltaTime * _acceleration;
            
            // The state check keeps the trigger from being set again once the animator is already
            // in ShineFX.
            if(SelveFenUtils.CompareVector3(transform.position, _player.transform.position, 0.1f)
               && _animator.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base.ShineFX"))
            {
                _animator.SetTrigger("ShineFX");
                renderer.sortingLayerName = "FX_particles";
            }
            else if ( _animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base.ShineFX"))
            {
                // Scale and pull are reset as the coin is counted, so the next frame skips this
                // block.
                transform.localScale        = Vector3.one;
                _magneticOn                 = false;
                ScoreManager.Instance.totalCoinsCollected++;
            }         
        }
    }
}
