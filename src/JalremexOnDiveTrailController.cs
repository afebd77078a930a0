/*
 * Fades a dive trail and a particle burst in and out around the player. Awake saves the trail time
 * and emission rate set in the inspector, then zeroes both, so nothing shows until LeanTween
 * raises them again through the Animate methods, which it calls by name. Once the trail is on,
 * Update waits at least one second before it may hide the trail when the player's speed is 4 or
 * below.
 */
using UnityEngine;

public class JalremexOnDiveTrailController : MonoBehaviour
{
    private TrailRenderer _trailRenderer;
    private ParticleSystem _particleSystem;
    private PlayerController _playerController;
    private float _trailTime;
    private float _particlesEmissionRate;
    private float _trailTimeControl;
    /// <summary>
    /// Minimum seconds the trail stays before the speed check can hide it.
    /// </summary>
    private float _trailMinPlayTime = 1.0f;
    private bool _trailOn;
    private bool _particlesOn;
    private bool _blockParticles;

    private void Awake()
    {
        _trailRenderer = GetComponent<TrailRenderer>();
        _trailTime = _trailRenderer.time;
        _trailRenderer.time = 0f;

        _particleSystem = GetComponent<ParticleSystem>();
        _particlesEmissionRate = _particleSystem.emissionRate;
        _particleSystem.emissionRate = 0f;
        _particleSystem.renderer.sortingLayerName = "FX_particles";

        _playerController = transform.parent.GetComponentInChildren<PlayerController>();
    }

    private void Update()
    {
        if (!_trailOn) return;

        // The timer only grows while it is at or under the minimum, and ShowTrail resets it to 0.
        // At 60 fps it passes 1.0 on about the 61st frame, and after that each frame checks speed.
        if (_trailTimeControl > _trailMinPlayTime)
        {
            float absVelocity = Mathf.Abs(_playerController.rigidbody2D.velocity.magnitude);

            if (absVelocity <= 4f)
            {
                HideTrail();
            }
        }
        else
        {
            _trailTimeControl += Time.deltaTime;
        }
    }

    private void OnPlayerDiveStart()
    {
        _blockParticles = false;

        // Repeated dive starts while particles are on only clear the block, so the one-second
        // automatic end is scheduled once per burst.
        if (_particlesOn) return;

        _particlesOn = true;

        LeanTween.value(gameObject, "AnimateParticlesEmissionRate", 0, _particlesEmissionRate, 0.25f);

        Invoke("OnPlayerDiveEnd", 1f);
    }

    private void OnPlayerDiveEnd()
    {
        if (!_particlesOn) return;

        _particlesOn = false;

        _particleSystem.emissionRate = 0f;
    }

    private void OnPlayerStayedOnWater()
    {
        // Blocking also cuts off a fade-in tween still running, because
        // AnimateParticlesEmissionRate drops its values while blocked.
        _blockParticles = true;
        _particleSystem.emissionRate = 0f;
    }

    private void ShowTrail()
    {
        // A repeat call while the trail is showing only restarts the minimum-time countdown.
        if (_trailOn)
        {
            _trailTimeControl = 0;
            return;
        }

        _trailTimeControl = 0;
        _trailOn = true;

        LeanTween.value(gameObject, "AnimateTrailRendererTime", 0f, _trailTime, 0.25f);
    }

    private void HideTrail()
    {
        if (!_trailOn) return;

        LeanTween.value(gameObject, "AnimateTrailRendererTime", _trailTime, 0f, 0.25f);

        _trailOn = false;
    }

    private void AnimateTrailRendererTime(float value)
    {
        _trailRenderer.time = value;
    }

    private void AnimateParticlesEmissionRate(float value)
    {
        if (_blockParticles) return;
        _particleSystem.emissionRate = value;
    }
}
