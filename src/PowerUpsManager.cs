/*
 * Tracks the single active power-up. A newly collected one replaces the old one: the old one goes
 * back to the pool, the clock restarts if a frozen clock is replaced by another kind, and an
 * activation sound and the HUD timer are started for the new one. A timed-out power-up is pooled
 * and cleared if it is still current. data stays unset until LoadData is called.
 */
using UnityEngine;

public class PowerUpsManager : MonoBehaviour {

	private static PowerUpsManager _instance;
	public static PowerUpsManager Instance {
		get {
			if(!_instance) {
				// Awake runs inside AddComponent and sets _instance, which the getter then
				// returns.
				GameObject go = SelveFenUtils.NewGameObject("PowerUpsManager", Tags.PowerUpsManager, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
				go.AddComponent<PowerUpsManager>();
			}
			
			return _instance;
		}
	}
	
	public PowerUpsDataModel data;
	
	private GameObject _currentPowerUp;
	
	void Awake() {
		_instance = this;
	}

	public void LoadData(){
		data = PowerUpsDataModel.Load();
	}
	
	public void OnPlayerCollectPowerUp(GameObject newPowerUp) {
		if(_currentPowerUp != null)
		{
			// Collecting a second frozen clock keeps the clock stopped.
			if(_currentPowerUp.tag == Tags.PowerUps_FrozenClock && newPowerUp.tag != Tags.PowerUps_FrozenClock)
			{
				GameManager.Instance.RunClock = true;
				HUDManager.Instance.RemoveFrozen();
			}

			GameElementsPoolManager.Instance.PoolObject(_currentPowerUp, true);
		}
		
		// The new power-up becomes current even when its tag matches none of the sound cases
		// below.
		_currentPowerUp = newPowerUp;
		
		if(_currentPowerUp.tag == Tags.PowerUps_Magnet)
		{
			MasterAudio.FireCustomEvent("OnActivateMagnetPowerUp");
		}
		else if(_currentPowerUp.tag == Tags.PowerUps_FrozenClock)
		{
			MasterAudio.FireCustomEvent("OnActivateFreezeClockPowerUp");
		}
		else if(_currentPowerUp.tag == Tags.PowerUps_DoubleCoins)
		{
			MasterAudio.FireCustomEvent("OnActivateDoubleCoinsPowerUp");
		}
		
		MasterAudio.FireCustomEvent("OnShowPowerUpClock");
		HUDManager.Instance.ShowPowerUpHud(_currentPowerUp);
		}
	
	public void OnPowerUpTimedUp(GameObject powerUp) {
		if(_currentPowerUp == powerUp)
		{
			_currentPowerUp = null;
		}
		
		GameElementsPoolManager.Instance.PoolObject(powerUp, true);
		
		MasterAudio.FireCustomEvent("OnHidePowerUpClock");
	}
	
	public GameObject GetCurrentActivePowerUp() {
		return _currentPowerUp;
	}
	
	public string GetCurrentActivePowerUpTag() {
		if(_currentPowerUp != null)
		{
			return _currentPowerUp.tag;
		}
		
		// Empty string means no power-up is active.
		return string.Empty;
	}
}
