using UnityEngine;

/// <summary>
/// The runner. It runs right on its own while the game is on, floats on the water surface at y 0
/// and stands on what lies on the Platforms_Default layer. A tap jumps, a second tap in the air
/// spins, and a tap held on the water dives until released, when the water lifts it back up.
/// The physics only moves the body, so the landings are found here.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public bool isRolling, isDoubleJumping, canJump, isTumbling, isUnderWater, isOnWater, isOnPlatform;

	private const float WaterLevel = 0f;
	private const float RunSpeed = 4f;
	private const float HeadStartSpeed = 12f;
	private const float HeadStartTime = 5f;
	private const float TumbleSpeed = 1.5f;
	private const float TumbleTime = 1f;
	private const float Acceleration = 8f;
	private const float JumpSpeed = 7f;
	private const float DoubleJumpSpeed = 5f;
	private const float RampLaunchSpeed = 9f;
	/// <summary>
	/// A press held this long on the water dives instead of jumping.
	/// </summary>
	private const float DiveHoldTime = 0.2f;
	private const float DiveSpeed = 6f;
	private const float MaxDiveDepth = 4f;
	private const float WaterDrag = 1f;
	/// <summary>
	/// Rising through the surface faster than this leaves the water; slower, the player floats.
	/// </summary>
	private const float PopOutSpeed = 3f;
	/// <summary>
	/// Landing on solid ground faster than this is a bad touchdown.
	/// </summary>
	private const float HardLandingSpeed = 12f;
	/// <summary>
	/// How far below the feet the ground is still stepped onto.
	/// </summary>
	private const float StepHeight = 0.3f;

	private int _groundMask;
	private ParticleSystem _boxSmoke;
	private Collider2D _ramp;
	private bool _inputBlocked;
	private bool _diving;
	private float _pressStart = -1f;
	private float _tumbleEnd;
	private float _headStartEnd;

	void Awake()
	{
		_groundMask = SelveFenUtils.LayerMaskFromLayerName(Layers.Platforms_Default);
		_boxSmoke = GameObject.FindGameObjectWithTag(Tags.Player_FX_Box_Smoke_Shuriken).particleSystem;
	}

	/// <summary>
	/// A press on solid ground jumps at once; on the water it jumps when released, or dives when
	/// held. In the air a press spins with a double jump, under water it spins; holding it on the
	/// way down dives into the water.
	/// </summary>
	void Update()
	{
		if (_inputBlocked || isTumbling || GameManager.Instance.GameState != GameState.Play)
		{
			_pressStart = -1f;
			_diving = false;
			return;
		}
		if (GameInput.GetMouseButtonDown(0) && !GUILayerManager.IsSpriteButtonPressed)
		{
			_pressStart = Time.time;
			if (isOnPlatform)
			{
				Jump();
			}
			else if ((isUnderWater && !isRolling) || (!isOnWater && !isUnderWater && !isDoubleJumping))
			{
				Spin();
			}
		}
		if (_pressStart < 0f)
		{
			return;
		}
		if (!GameInput.GetMouseButton(0))
		{
			if (isOnWater && !_diving)
			{
				Jump();
			}
			_pressStart = -1f;
			_diving = false;
		}
		else if (!isOnPlatform && (!isOnWater || Time.time - _pressStart >= DiveHoldTime))
		{
			_diving = true;
		}
	}

	void FixedUpdate()
	{
		if (isTumbling && Time.time >= _tumbleEnd)
		{
			isTumbling = false;
		}
		bool wasGrounded = isOnWater || isOnPlatform;
		Vector2 v = rigidbody2D.velocity;
		v.x = Mathf.MoveTowards(v.x, TargetSpeed(), Acceleration * Time.deltaTime);
		if (wasGrounded)
		{
			// Nothing but a jump lifts a standing player off its feet.
			v.y = 0f;
		}
		Vector3 p = transform.position;
		bool floating = false;
		isOnWater = isOnPlatform = false;

		float groundY;
		Collider2D ground = Ground(p, v.y, out groundY);
		if (ground != null)
		{
			if (!wasGrounded)
			{
				Land(ground, v.y);
			}
			p.y = groundY;
			v.y = 0f;
			isOnPlatform = true;
			_ramp = ground.CompareTag(Tags.Obstacle_Ramp) ? ground : null;
		}
		else if (_ramp != null)
		{
			// Ran off the high end of a ramp.
			v.y = RampLaunchSpeed;
			_ramp = null;
		}
		else if (isUnderWater || p.y + v.y * Time.deltaTime <= WaterLevel)
		{
			if (!isUnderWater && _diving)
			{
				isUnderWater = true;
				Tell("OnPlayerDiveStart");
			}
			if (!isUnderWater)
			{
				floating = true;
			}
			else if (_diving)
			{
				// Held, the dive stays at its depth, whatever gravity added in the last step.
				v.y = p.y > WaterLevel - MaxDiveDepth ? -DiveSpeed : 0f;
				p.y = Mathf.Max(p.y, WaterLevel - MaxDiveDepth);
			}
			else
			{
				// The water's push lifts the player back (AddExternalForce); this slows it.
				v.y *= 1f - WaterDrag * Time.deltaTime;
				if (p.y >= WaterLevel && v.y > 0f)
				{
					isUnderWater = false;
					Tell("OnPlayerDiveEnd");
					floating = v.y < PopOutSpeed;
				}
			}
		}

		if (floating)
		{
			if (!wasGrounded)
			{
				Land(null, v.y);
			}
			p.y = WaterLevel;
			v.y = 0f;
			isOnWater = true;
			Tell("OnPlayerStayedOnWater");
		}
		canJump = (isOnWater || isOnPlatform) && !isTumbling;
		// A standing player does not fall: it keeps its height and a still vertical speed.
		rigidbody2D.gravityScale = isOnWater || isOnPlatform ? 0f : 1f;
		transform.position = p;
		rigidbody2D.velocity = v;
	}

	private float TargetSpeed()
	{
		if (GameManager.Instance.GameState != GameState.Play || GameManager.Instance.InitialCountdown)
		{
			return 0f;
		}
		if (isTumbling)
		{
			return TumbleSpeed;
		}
		return Time.time < _headStartEnd ? HeadStartSpeed : RunSpeed;
	}

	/// <summary>
	/// What the player stands on or reaches in this step while not rising: the top of a collider on
	/// the platform layer, or the slope of a ramp, rising from its left end to its right.
	/// </summary>
	private Collider2D Ground(Vector3 p, float vy, out float groundY)
	{
		groundY = 0f;
		if (vy > 0f)
		{
			return null;
		}
		RaycastHit2D hit = Physics2D.Raycast(p + Vector3.up * StepHeight, -Vector2.up, StepHeight - vy * Time.deltaTime, _groundMask);
		if (!hit)
		{
			return null;
		}
		Bounds b = hit.collider.bounds;
		groundY = hit.collider.CompareTag(Tags.Obstacle_Ramp) ? Mathf.Lerp(b.min.y, b.max.y, (p.x - b.min.x) / b.size.x) : b.max.y;
		return groundY <= p.y + StepHeight ? hit.collider : null;
	}

	private void Land(Collider2D ground, float vy)
	{
		bool onPlatform = ground != null && ground.CompareTag(Tags.Obstacle_Platform);
		EventTracker.Instance.ActivateEvent(onPlatform ? Constants.Events.LandedOnPlatform : Constants.Events.LandedOutsidePlatform);
		isRolling = false;
		isDoubleJumping = false;
		if (ground != null && -vy > HardLandingSpeed)
		{
			Tell("OnBadTouchdown");
			Tumble();
		}
	}

	private void Jump()
	{
		rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, JumpSpeed);
		canJump = isOnWater = isOnPlatform = false;
		_ramp = null;
		Tell("OnPlayerJump");
	}

	private void Spin()
	{
		if (!isUnderWater)
		{
			isDoubleJumping = true;
			rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, DoubleJumpSpeed);
		}
		isRolling = true;
		EventTracker.Instance.SetEvent(Constants.Events.SpinStarted, 1);
	}

	private void Tumble()
	{
		isTumbling = true;
		isRolling = false;
		isDoubleJumping = false;
		_tumbleEnd = Time.time + TumbleTime;
	}

	private void Tell(string message, object value = null)
	{
		BroadcastMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Bombs end the game, the speed ring counts, a pole is a tree the player stumbles through, the
	/// side of an island stops it, and a power-up is collected.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag(Tags.Obstacle_Bomb))
		{
			Tell("OnPlayerCollidedWithBomb");
			GameManager.Instance.SendMessage("GameOverWithDeathByBomb");
		}
		else if (other.name.Contains("Ring"))
		{
			EventTracker.Instance.ActivateEvent(Constants.Events.JumpThroughRingSpeed);
			EventTracker.Instance.SetEvent(Constants.Events.JumpThroughRingSpeed, 1);
		}
		else if (other.name.Contains("Pole"))
		{
			Tell("OnPlayerCollidedWithTree", other.gameObject);
			Tell("OnPlayerStumbling");
			Tumble();
		}
		else if (IsIslandSide(other))
		{
			Tell("OnPlayerCollidedWithIsland");
			Tumble();
		}
		else if (other.CompareTag(Tags.PowerUps_Magnet) || other.CompareTag(Tags.PowerUps_FrozenClock) || other.CompareTag(Tags.PowerUps_DoubleCoins))
		{
			CollectPowerUp(other.gameObject);
		}
	}

	/// <summary>
	/// A power-up touched ends the one before it and takes effect; a frozen clock stops the clock. It
	/// is hidden and taken out of its chunk, so that recycling the chunk does not pool it, until the
	/// HUD's power-up clock times it out.
	/// </summary>
	private void CollectPowerUp(GameObject powerUp)
	{
		powerUp.SetActive(false);
		powerUp.transform.parent = transform;
		GameObject replaced = PowerUpsManager.Instance.GetCurrentActivePowerUp();
		if (replaced != null)
		{
			EventTracker.Instance.SetEvent(PowerUpEvent(replaced, false), 1);
		}
		PowerUpsManager.Instance.OnPlayerCollectPowerUp(powerUp);
		EventTracker.Instance.SetEvent(PowerUpEvent(powerUp, true), 1);
		if (powerUp.CompareTag(Tags.PowerUps_FrozenClock))
		{
			GameManager.Instance.RunClock = false;
		}
	}

	/// <summary>
	/// The events the score keeper hears when a power-up takes effect and when it ends.
	/// </summary>
	public static string PowerUpEvent(GameObject powerUp, bool active)
	{
		if (powerUp.CompareTag(Tags.PowerUps_Magnet))
		{
			return active ? Constants.Events.MagnetActive : Constants.Events.MagnetDeactivated;
		}
		if (powerUp.CompareTag(Tags.PowerUps_FrozenClock))
		{
			return active ? Constants.Events.TimeFreezeActive : Constants.Events.TimeFreezeDeactivated;
		}
		return active ? Constants.Events.DoubleCoinActive : Constants.Events.DoubleCoinDeactivated;
	}

	/// <summary>
	/// An island is a wall below its top: the player is held at its left side, still touching it so
	/// that it is not hit again, until it jumps.
	/// </summary>
	void OnTriggerStay2D(Collider2D other)
	{
		if (IsIslandSide(other))
		{
			Vector3 p = transform.position;
			p.x = Mathf.Min(p.x, other.bounds.min.x - collider2D.bounds.extents.x + 0.01f);
			transform.position = p;
			rigidbody2D.velocity = new Vector2(Mathf.Min(rigidbody2D.velocity.x, 0f), rigidbody2D.velocity.y);
		}
	}

	private bool IsIslandSide(Collider2D other)
	{
		return other.CompareTag(Tags.Obstacle_Island) && transform.position.y < other.bounds.max.y - StepHeight;
	}

	void BlockPlayerInput()
	{
		_inputBlocked = true;
	}

	void EnablePlayerInput()
	{
		_inputBlocked = false;
	}

	void BeginHeadStartSpeed()
	{
		_headStartEnd = Time.time + HeadStartTime;
	}

	void AddExternalForce(Vector2 force)
	{
		rigidbody2D.AddForce(force);
	}

	void PlayBoxSmokeFX()
	{
		_boxSmoke.Play();
	}
}
