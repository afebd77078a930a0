/*
 * A breakable box that is also a one-way platform for the player. OnEnable re-enables its
 * colliders, caches the first solid and first trigger BoxCollider2D, and restores sprites hidden
 * by an earlier break. During play, FixedUpdate compares the bottom of the player's collider with
 * the platform top and sets Physics2D ignore flags so that only one of the platform and the
 * trigger affects the player. Entering the trigger breaks the box: it fires sound, messages and a
 * tracker event, then disables every collider and makes all sprites transparent.
 */
using UnityEngine;

public class IronBoxController : MonoBehaviour
{	
    private Collider2D[] _colliders;
    private BoxCollider2D _platform;
    private BoxCollider2D _trigger;
    private SpriteRenderer _spriteRenderer;
    private SpriteRenderer[] _childrenRenderers;

    private CircleCollider2D _playerDefaultCollider;
    private PlayerController _playerController;

    private void Awake()
    {
        // Includes the colliders on this object as well as on its children.
        _colliders = GetComponentsInChildren<Collider2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _childrenRenderers = GetComponentsInChildren<SpriteRenderer>();
        _playerDefaultCollider = GameManager.Instance.GetPlayerDefaultCollider( ) as CircleCollider2D;
        _playerController = GameManager.Instance.GetPlayer().GetComponent<PlayerController>();
    }

    private void OnEnable()
    {
        for (int i = 0; i < _colliders.Length; i++)
        {
            if ( !_colliders[i].enabled )
                _colliders[i].enabled = true;

            // Keeps the first match. If a collider is not a BoxCollider2D, the cast yields null
            // and the slot is tried again on the next collider.
            if ( ! _platform && !_colliders[i].isTrigger )
            {
                _platform = _colliders[i] as BoxCollider2D;
            }

            if ( ! _trigger && _colliders[i].isTrigger )
            {
                _trigger = _colliders[i] as BoxCollider2D ;
            }
        }

        // Zero alpha marks a sprite hidden by a break; it is reset to opaque white, which also
        // drops any other tint.
        if( _spriteRenderer.color.a == 0 )
            _spriteRenderer.color = new Color(1,1,1,1);

        for (int i = 0; i < _childrenRenderers.Length; i++)
        {
            if( _childrenRenderers[i].color.a == 0 )
                _childrenRenderers[i].color = new Color(1,1,1,1);
        }

        // Fetched again if Awake found nothing.
        if ( !_playerDefaultCollider )
            _playerDefaultCollider = GameManager.Instance.GetPlayerDefaultCollider( ) as CircleCollider2D;

        if ( !_playerController )
            _playerController =  GameManager.Instance.GetPlayer().GetComponent<PlayerController>();
    }

	private void OnTriggerEnter2D(Collider2D other)
	{
		// Only the player's default collider breaks the box.
		if(other.CompareTag(Tags.Player_DefaultCollider))
		{
			// Play break sound effect
			MasterAudio.FireCustomEvent( "OnWoodenBoxExplode" );

			// Sent to this object and its children; no receiver is required.
			BroadcastMessage( "OnBoxCrashed", this, SendMessageOptions.DontRequireReceiver );

            EventTracker.Instance.SetEvent("BoxCrashed", 1);

            if ( gameObject.CompareTag( Tags.Obstacle_Box_Wood ) )
                GameManager.Instance.GetPlayer().SendMessage("PlayBoxSmokeFX");
			
			// With every collider off, the box cannot be hit again until OnEnable re-enables them.
			for (int i = 0; i < _colliders.Length; i++)
			{
				_colliders[i].enabled = false;
			}

            _spriteRenderer.color = new Color(1,1,1, 0);
            for (int i = 0; i < _childrenRenderers.Length; i++)
            {
                _childrenRenderers[i].color = new Color(1, 1, 1, 0);
            }
		}
	}

	private void FixedUpdate()
	{
        if( GameManager.Instance.GameState != GameState.Play )
            return;

	    //Positions helpers
        float playerBottomYPos = _playerDefaultCollider.transform.position.y + _playerDefaultCollider.center.y - _playerDefaultCollider.radius;
        // This is the collider centre plus half its height.
        float platformTopYPos  = transform.position.y + _platform.center.y + _platform.size.y / 2;

        //Check whether the collider must be enabled or not
        bool ignoreCollision = _playerController.isRolling || _playerController.rigidbody2D.velocity.y > 0 && !_playerController.isOnPlatform ? true: (playerBottomYPos < platformTopYPos);
        // Above, && binds before || and ?: binds last, so the platform is ignored while rolling,
        // while rising off a platform, or when the player's bottom is below the platform top.
        // Example: bottom 1.2 over top 1.0 keeps the platform solid and ignores the trigger;
        // bottom 0.9 lets the player pass and the trigger break the box.
        bool ignoreTrigger   = !ignoreCollision;

        // Per-pair flags: only these two colliders are affected, not the player's other
        // collisions.
        Physics2D.IgnoreCollision( _playerDefaultCollider, _platform, ignoreCollision );
        Physics2D.IgnoreCollision( _playerDefaultCollider, _trigger, ignoreTrigger );
	}
}
