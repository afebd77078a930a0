/*
 * Fluent builder for MissionDescription: Level starts the builder, the chained calls set event,
 * target and type, and CreateMission copies them out. Tracking overwrites the mission type with
 * the event's CategoryType, so Type, InASingleRun or InMultipleRuns only take effect when called
 * after it.
 */
using UnityEngine;

public class MissionFactory
{
	private  int _level = 1;
	private  string _eventTracker = string.Empty;
	private  int _target = 1;
	private  MissionType _missionType = MissionType.SingleRun;

	public MissionFactory (int level) {
		_level = level;
	}

	public static MissionFactory Level(int level) {
		return new MissionFactory(level);
	}

	/// <summary>
	/// Needs MissionEvent.Setup to have run; an unknown event takes the default description's
	/// CategoryType.
	/// </summary>
	public MissionFactory Tracking(string eventTracker) {
		_eventTracker = eventTracker;
		var missionDescription = MissionEvent.GetDescription(eventTracker);
		_missionType = missionDescription.CategoryType;
		return this;
	}

	public MissionFactory Target(int missionTarget) {
		_target = missionTarget;
		return this;
	}

	public MissionFactory Type(MissionType missionType) {
		_missionType = missionType;
		return this;
	}

	public MissionFactory InASingleRun() {
		_missionType = MissionType.SingleRun;
		return this;
	}

	public MissionFactory InMultipleRuns() {
		_missionType = MissionType.Cumulative;
		return this;
	}

	public MissionDescription CreateMission() {
		return new MissionDescription {
			missionType = _missionType,
			difficultLevel = _level,
			missionTargetValue = _target,
			missionTrackerEvent = _eventTracker
		};
	}


}
