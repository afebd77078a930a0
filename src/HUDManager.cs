using System;
using UnityEngine;
using Assets.Storage;

/// <summary>
/// The in-run HUD under the GUI camera: the clock, the coins, the lives (the continues the player
/// holds), the pause button, the power-up clock and the texts shown when the run ends. Its parts
/// stay hidden, and its labels unread, until a run starts it.
/// </summary>
public class HUDManager : MonoBehaviour
{
	public GameObject clock;
	public MultipleTextMeshLabel clockLabel;
	public GameObject frozen;
	public GameObject coins;
	public MultipleTextMeshLabel coinsLabel;
	public GameObject lives;
	public TextMesh livesText;
	public SpriteButton pauseButton;
	public PowerUpsClock powerUpsClock;
	public GameObject waitTextPrefab;

	private Camera guiCamera;
	private bool hasLife;

	/// <summary>
	/// Set in Awake: the HUD is a scene object.
	/// </summary>
	private static HUDManager _instance = null;
	public static HUDManager Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera).camera;
		pauseButton.onClickedHandler += OnPauseButtonClicked;
		// The labels are read from the run's managers once a run starts.
		enabled = false;
	}

	void Update()
	{
		clockLabel.Text = Mathf.CeilToInt(GameManager.Instance.RemainingTime).ToString();
		coinsLabel.Text = ScoreManager.Instance.totalCoinsCollected.ToString();
	}

	/// <summary>
	/// A run starts: the HUD shows and, outside the tutorial, the consumables the player holds are
	/// offered while the countdown runs.
	/// </summary>
	public void StartHUD()
	{
		int continues = GameStorageManager.Instance.ContinuesRemaining;
		livesText.text = "x" + continues;
		hasLife = continues > 0;
		// The labels are filled before the clock wakes, so its timer never reads an empty text.
		enabled = true;
		Update();
		ShowHud();
		CollectiblesManager.Instance.ShowConsumableButton();
	}

	public void ShowHud()
	{
		SetPartsActive(true);
	}

	public void HideHUD()
	{
		SetPartsActive(false);
	}

	/// <summary>
	/// The tutorial's clock step: only the clock shows, and from now on it runs.
	/// </summary>
	public void ShowClockForTutorial()
	{
		clock.SetActive(true);
		GameManager.Instance.RunClock = true;
	}

	void SetPartsActive(bool active)
	{
		clock.SetActive(active);
		coins.SetActive(active);
		lives.SetActive(active && hasLife);
		pauseButton.gameObject.SetActive(active);
	}

	void OnPauseButtonClicked()
	{
		// Only a running game pauses: not during a full-screen ad, a pause or the end of a run.
		if (GameManager.Instance.GameState != GameState.Play)
		{
			return;
		}
		GameManager.Instance.PauseGame();
		PauseScreenManager.Instance.ShowPauseScreen();
	}

	public void ShowWaitText(Action callback)
	{
		ShowText(WaytoDie.TimeOut, callback);
	}

	public void ShowGameOverText(Action callback)
	{
		ShowText(WaytoDie.Bomb, callback);
	}

	void ShowText(WaytoDie typeOfDeath, Action callback)
	{
		// The run has ended: no pause button is left over the screens that follow (the ranking's
		// close button sits in the same corner).
		pauseButton.gameObject.SetActive(false);
		Vector3 position = guiCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.6f, 10f));
		GameObject text = SelveFenUtils.InstantiatePrefab(waitTextPrefab, position);
		text.GetComponent<WaitTextController>().Show(position, typeOfDeath, callback);
	}

	/// <summary>
	/// The life icon goes while the continue is being used; the game is paused then.
	/// </summary>
	public void RemoveLife()
	{
		LeanTween.scale(lives, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);
	}

	/// <summary>
	/// Once the run has gone on with its continue, there is no life left to show for it; its pause
	/// button is back.
	/// </summary>
	public void DeleteContinueIfNeeded()
	{
		pauseButton.gameObject.SetActive(true);
		hasLife = false;
		lives.SetActive(false);
	}

	/// <summary>
	/// A power-up was collected: the power-up clock counts its time, with its icon, and a frozen
	/// clock shows the clock frozen.
	/// </summary>
	public void ShowPowerUpHud(GameObject powerUp)
	{
		PowerUpsDataModel data = PowerUpsManager.Instance.data;
		bool isFrozenClock = powerUp.tag == Tags.PowerUps_FrozenClock;

		frozen.SetActive(isFrozenClock);
		powerUpsClock.gameObject.SetActive(true);

		if (isFrozenClock)
		{
			powerUpsClock.StartClock(data.frozenClockDurationForLevel[data.frozenClockUpgradeLevel], PowerUpEnum.TimeFreeze);
		}
		else if (powerUp.tag == Tags.PowerUps_DoubleCoins)
		{
			powerUpsClock.StartClock(data.doubleCoinsDurationForLevel[data.doubleCoinsUpgradeLevel], PowerUpEnum.DoubleCoin);
		}
		else
		{
			powerUpsClock.StartClock(data.magnetDurationForLevel[data.magnetUpgradeLevel], PowerUpEnum.Magnet);
		}
	}

	public void RemoveFrozen()
	{
		frozen.SetActive(false);
	}

	/// <summary>
	/// The power-up clock ran out: the power-up ends, and a frozen clock lets the clock run again.
	/// </summary>
	public void RemovePowerUpHud()
	{
		RemoveFrozen();
		powerUpsClock.gameObject.SetActive(false);
		GameObject powerUp = PowerUpsManager.Instance.GetCurrentActivePowerUp();
		if (powerUp.CompareTag(Tags.PowerUps_FrozenClock))
		{
			GameManager.Instance.RunClock = true;
		}
		EventTracker.Instance.SetEvent(PlayerController.PowerUpEvent(powerUp, false), 1);
		PowerUpsManager.Instance.OnPowerUpTimedUp(powerUp);
	}
}
