using UnityEngine;

/// <summary>
/// A power-up pickup. Touched by the player it becomes the active power-up, rides along with the
/// player and times out after the duration of its upgrade level; a frozen clock stops the game
/// clock meanwhile.
/// </summary>
public class PowerUpController : CollectibleBaseController
{
	public string activatedEvent;
	public string deactivatedEvent;

	private void Awake()
	{
		if(!LevelEditorGlobals.IsInEditMode)
			targets.Add(GameManager.Instance.GetPlayer().GetComponent<CollectibleTargetController>());
	}

	protected override void OnCollected(CollectibleTargetController other)
	{
		base.OnCollected(other);
		renderer.enabled = false;
		// Out of the chunk, so recycling the chunk does not pool the active power-up.
		transform.parent = other.transform;

		PowerUpsManager.Instance.OnPlayerCollectPowerUp(gameObject);
		if(CompareTag(Tags.PowerUps_FrozenClock))
		{
			GameManager.Instance.RunClock = false;
		}
		EventTracker.Instance.SetEvent(activatedEvent, 1);
		Invoke("TimedUp", Duration());
	}

	private float Duration()
	{
		PowerUpsDataModel data = PowerUpsManager.Instance.data;
		if(CompareTag(Tags.PowerUps_Magnet))
		{
			return data.magnetDurationForLevel[data.magnetUpgradeLevel];
		}
		if(CompareTag(Tags.PowerUps_FrozenClock))
		{
			return data.frozenClockDurationForLevel[data.frozenClockUpgradeLevel];
		}
		return data.doubleCoinsDurationForLevel[data.doubleCoinsUpgradeLevel];
	}

	private void TimedUp()
	{
		if(CompareTag(Tags.PowerUps_FrozenClock))
		{
			GameManager.Instance.RunClock = true;
		}
		PowerUpsManager.Instance.OnPowerUpTimedUp(gameObject);
	}

	/// <summary>
	/// Pooled on time-up or when another power-up replaces this one.
	/// </summary>
	private void OnPoolObject()
	{
		CancelInvoke();
		if(collected)
		{
			EventTracker.Instance.SetEvent(deactivatedEvent, 1);
		}
	}

	private void OnUnpoolObject()
	{
		collected = false;
		renderer.enabled = true;
	}
}
