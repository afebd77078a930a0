/*
 * Tracks one mission's progress from EventTracker events. State is kept in PlayerPrefs under keys
 * built from the event name and the target: for example, "CoinsCollected_50" holds progress and
 * "CoinsCollected_50_Notification" holds the completion flag. Progress is saved as events arrive
 * only for Cumulative missions; other types restart from zero unless already finished.
 */
using UnityEngine;

public class RunnerMission : IEventObserver
{
	private bool _isFinished;

	private MissionDescription _missionDescription;

	private string _missionPrefsKey = string.Empty;
	private string _missionNotificationPrefsKey = string.Empty;

	private float missionValue;

	public RunnerMission(MissionDescription missionDescription)
	{
		_missionDescription = missionDescription;

		_missionPrefsKey = _missionDescription.missionTrackerEvent + "_" + _missionDescription.missionTargetValue;
		_missionNotificationPrefsKey = _missionPrefsKey + "_Notification";

		missionValue = PlayerPrefs.GetFloat(_missionPrefsKey, 0);

		// Checking without notifying still marks a finished mission as done and fires
		// MissionCompleted, but shows no success message again.
		if (!CheckFinish(false) && missionDescription.missionType != MissionType.Cumulative) {
			missionValue = 0;
		}
	}

	public bool IsFinished {
		get {
			return _isFinished;
		}
	}

	public int SkipPrice {
		get {
            return 2000;
		}
	}

	/// <summary>
	/// Shows the remaining amount: target 50 with value 20 passes 30 into the progress text.
	/// </summary>
	public string GetDescriptionText() {

		float missionChange = _missionDescription.missionTargetValue - missionValue;

		if (!_isFinished) {
			return _missionDescription.missionTrackerEvent.GetMissionIncompleteText(_missionDescription.missionTargetValue, (int)missionChange, _missionDescription.missionType);
		}

		return _missionDescription.missionTrackerEvent.GetMissionText(_missionDescription.missionTargetValue, _missionDescription.missionType);
	}

	public void ReceiveEvent(string eventName, float eventValue)
    {
		if (_isFinished)
			return;

		if (eventName == _missionDescription.missionTrackerEvent) {
			// SingleEvent keeps only the latest value, such as the points of one spin; other types
			// add each event value.
			if (_missionDescription.missionType == MissionType.SingleEvent) {
				missionValue = eventValue;
			} else {
				missionValue += eventValue;
			}

			if (_missionDescription.missionType == MissionType.Cumulative) {
				PlayerPrefs.SetFloat (_missionPrefsKey, missionValue);
			}

			CheckFinish (true);
		}
	}

	public bool CheckFinish(bool canNotify = true) {
		if (_isFinished)
			return _isFinished;
		
		// The flag keeps a mission finished across sessions even for types whose progress is not
		// saved.
		bool isMissionAlreadyFinished = 
			PlayerPrefs.HasKey(_missionNotificationPrefsKey) &&
			PlayerPrefs.GetInt(_missionNotificationPrefsKey, 0) == 1;

		if (missionValue >= _missionDescription.missionTargetValue || isMissionAlreadyFinished) {
			_isFinished = true;
			EventTracker.Instance.ActivateEvent("MissionCompleted");
			if (canNotify && !isMissionAlreadyFinished) {
				PlayerPrefs.SetInt(_missionNotificationPrefsKey, 1);
				NotificationsManager.Instance.NotifyMissionSuccess(GetDescriptionText());
			}
		}

		return _isFinished;
	}

	/// <summary>
	/// Sets the saved progress to the target and marks the mission as notified, so it stays
	/// finished on reload; no success notification is sent.
	/// </summary>
	public void SkipAction()
	{
		if (!_isFinished) {
			PlayerPrefs.SetInt (_missionNotificationPrefsKey, 1);
			PlayerPrefs.SetFloat (_missionPrefsKey, _missionDescription.missionTargetValue);
			_isFinished = true;
			EventTracker.Instance.ActivateEvent ("MissionCompleted");
		}
	}
}
