/*
 * Places and animates a water spray under the player. While on water, the spray rides at its
 * original local offset. After a jump it is pinned to the world position it had at takeoff, so it
 * stays behind. Each frame it copies the player sprite's sorting layer and draws one order above
 * it.
 */
using UnityEngine;

public class WaterSprayController : MonoBehaviour
{
    private bool _isOnWater;
    private bool _jumped;
    private Animator _animator;
    private PlayerController _playerController;
    private GameObject _playerSprite;
    private Vector3 _lastPosition;
    private Vector3 _startLocalPosition;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _playerSprite = GameObject.FindGameObjectWithTag(Tags.Player_Sprite);
        _startLocalPosition = transform.localPosition;
        _playerController = transform.parent.GetComponent<PlayerController>();
    }

    private void Update()
    {
        if (!_isOnWater)
        {
            transform.position = _lastPosition;
        }
        else
        {
            transform.localPosition = _startLocalPosition;
        }

        if (renderer.sortingLayerName != _playerSprite.renderer.sortingLayerName)
        {
            renderer.sortingLayerName = _playerSprite.renderer.sortingLayerName;
        }

        if (renderer.sortingOrder != (_playerSprite.renderer.sortingOrder + 1))
        {
            renderer.sortingOrder = _playerSprite.renderer.sortingOrder + 1;
        }

        // Catches the player leaving water through the controller's isOnWater flag.
        if (!_playerController.isOnWater && _isOnWater)
        {
            OnPlayerLeftWater();
        }
    }

    private void OnPlayerJump()
    {
        _lastPosition = transform.position;
        _isOnWater = false;
        // Blocks OnPlayerStayedOnWater for 0.1 s, so a stay message right after takeoff cannot
        // switch the spray back on.
        _jumped = true;
        _animator.SetBool("IsOnWater", _isOnWater);
        Invoke("ResetJumpControl", 0.1f);
    }

    private void ResetJumpControl()
    {
        _jumped = false;
    }

    private void OnPlayerStayedOnWater()
    {
        if (!_isOnWater && !_jumped)
        {
            _isOnWater = true;
            _animator.SetBool("IsOnWater", _isOnWater);
        }
    }

    private void OnPlayerLeftWater()
    {
        if (_isOnWater)
        {
            _isOnWater = false;
            _animator.SetBool("IsOnWater", _isOnWater);
        }
    }
}
