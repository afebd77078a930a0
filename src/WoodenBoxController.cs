/*
 * Runs a breakable wooden box that also acts as a one-way platform. Awake caches colliders,
 * renderers and particle systems and stops the particles. OnEnable restores a box that was broken,
 * so one disabled and enabled again comes back whole. When the player's default collider enters
 * the trigger, the box pushes the player back, fires audio and tracking events, disables its
 * colliders, hides its sprites and plays the debris particles. When the player is near,
 * FixedUpdate decides whether the player collides with the solid platform or with the trigger.
 */
using UnityEngine;

public class WoodenBoxController : MonoBehaviour
{
    private ParticleSystem[] _particleSystems;
    private Collider2D[] _colliders;
    private BoxCollider2D _platform;
    private BoxCollider2D _trigger;
    private SpriteRenderer _spriteRenderer;
    private SpriteRenderer[] _childrenRenderers;
    private bool _exploded = false;
    private CircleCollider2D _playerDefaultCollider;
    private PlayerController _playerController;

    void Awake()
    {
        // In the level editor the box stays inert and the caches stay null, which is why OnEnable
        // checks the same flag first.
        if (LevelEditorGlobals.IsInEditMode) return;

        _particleSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < _particleSystems.Length; ++i)
        {
            _particleSystems[i].Stop();
            _particleSystems[i].renderer.sortingLayerName = "FX_particles";
        }
           

        _colliders = GetComponentsInChildren<Collider2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _childrenRenderers = GetComponentsInChildren<SpriteRenderer>();

        _playerDefaultCollider = GameManager.Instance.GetPlayerDefaultCollider() as CircleCollider2D;
        _playerController = GameManager.Instance.GetPlayer().GetComponent<PlayerController>();
    }

    void OnEnable()
    {
        if (LevelEditorGlobals.IsInEditMode) return;

        if (_exploded)
        {
            _exploded = false;
        }

        for (int i = 0; i < _colliders.Length; ++i)
        {
            if (!_colliders[i].enabled)
            {
                _colliders[i].enabled = true;
            }

            // The first non-trigger collider becomes the platform and the first trigger becomes
            // _trigger, and both are kept across re-enables. A collider that is not a box leaves
            // the field null.
            if (!_platform && !_colliders[i].isTrigger)
            {
                _platform = _colliders[i] as BoxCollider2D;
            }

            if (!_trigger && _colliders[i].isTrigger)
            {
                _trigger = _colliders[i] as BoxCollider2D;
            }
        }

        // Alpha 0 is the exploded look, so it also marks a sprite that must be restored to full
        // white.
        if (_spriteRenderer.color.a == 0)
        {
            _spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        }

        for (int i = 0; i < _particleSystems.Length; ++i)
        {
            if (_particleSystems[i].isPlaying)
            {
                _particleSystems[i].Stop();
            }
        }

        for (int i = 0; i < _childrenRenderers.Length; ++i)
        {
            if (_childrenRenderers[i].color.a == 0)
            {
                _childrenRenderers[i].color = new Color(1f, 1f, 1f, 1f);
            }
        }

        // Re-fetched in case Awake ran before the player existed or the cached references were
        // destroyed.
        if (!_playerDefaultCollider)
        {
            _playerDefaultCollider = GameManager.Instance.GetPlayerDefaultCollider() as CircleCollider2D;
        }

        if (!_playerController)
        {
            _playerController = GameManager.Instance.GetPlayer().GetComponent<PlayerController>();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tags.Player_DefaultCollider) && !_exploded)
        {
            // Push of 1000 against the player's facing, its local right.
            Vector2 playerForce = -_playerController.transform.right * 1000f;
            _playerController.SendMessage("AddExternalForce", playerForce);

            _exploded = true;

            MasterAudio.FireCustomEvent("OnWoodenBoxExplode");

            // Notifies this object and its children through OnBoxCrashed; having a receiver is
            // optional.
            BroadcastMessage("OnBoxCrashed", this, SendMessageOptions.DontRequireReceiver);
            EventTracker.Instance.SetEvent("BoxCrashed", 1.0f);


            if (gameObject.CompareTag(Tags.Obstacle_Box_Wood))
            {
				GameManager.Instance.GetPlayer().SendMessage("PlayBoxSmokeFX");
            }

            for (int i = 0; i < _colliders.Length; ++i)
            {
                _colliders[i].enabled = false;
            }

            _spriteRenderer.color = new Color(1f, 1f, 1f, 0);

            for (int i = 0; i < _particleSystems.Length; ++i)
            {
                _particleSystems[i].Play();
            }

            for (int i = 0; i < _childrenRenderers.Length; ++i)
            {
                _childrenRenderers[i].color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }

    void FixedUpdate()
    {
        if (GameManager.Instance.GameState != GameState.Play) return;

        float playerVelocitySqrMagnitude = _playerController.rigidbody2D.velocity.sqrMagnitude;
        // Distance gate in squared units: the checks run only within a quarter of the player's
        // speed. A speed of 20 gives 400 / 16 = 25, so the box must be within 5 units.
        float platformSqrMagnitude = playerVelocitySqrMagnitude / 16f;

        float distanceToPlatform = (_playerController.transform.position - transform.position).sqrMagnitude;

        if (distanceToPlatform > platformSqrMagnitude) return;

        // Bottom of the player's circle and of the platform box, in world y.
        float playerYBottom = _playerDefaultCollider.transform.position.y + _playerDefaultCollider.center.y - _playerDefaultCollider.radius;
        float platformYBottom = transform.position.y + _platform.center.y - _platform.size.y / 2f;

        // The player passes through the solid platform when rolling, when rising while not on a
        // platform, or when already below its bottom; otherwise it lands on it. The trigger always
        // gets the opposite setting, so only the pass-through case can set off the explosion.
        bool ignoreCollisions = _playerController.isRolling || (_playerController.rigidbody2D.velocity.y > 0 && !_playerController.isOnPlatform) || playerYBottom < platformYBottom;
        bool ignoreTriggers = !ignoreCollisions;

        Physics2D.IgnoreCollision(_playerDefaultCollider, _platform, ignoreCollisions);
        Physics2D.IgnoreCollision(_playerDefaultCollider, _trigger, ignoreTriggers);
    }
}
