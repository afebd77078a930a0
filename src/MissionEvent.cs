/*
 * Turns mission event names into readable mission sentences. MissionEvent.Setup fills a static
 * table that maps each event name to a text template, a counted noun and a category type.
 * GetDescription looks entries up in that table, and the extension methods format the template's
 * {0} with the target spelled out through Describe. They then add a run-type suffix and, for
 * missions still in progress, a progress template. Setup must run before any lookup, because the
 * table stays null until then.
 */
using System.Collections.Generic;
using UnityEngine; 


public static class MissionDescriptionExtensions {

	/// <summary>
	/// Trace for "CoinsCollected", target 50, SingleRun: "Collect {0}" becomes "Collect 50 coins"
	/// when no plural is set, then " in a single run. " is appended. Templates without {0}, such as
	/// "Perform a spin", ignore the target, because string.Format ignores extra arguments. The
	/// suffix comes from the missionType argument, not from the entry's CategoryType.
	/// </summary>
	public static string GetMissionText(this string eventTracker, int missionTarget, MissionType missionType = MissionType.SingleRun) {
		var missionDescription = MissionEvent.GetDescription(eventTracker);
		return string.Format(missionDescription.Description,missionTarget.Describe(missionDescription.DescriptionCount,missionDescription.DescriptionCountPlural)) + GetDescription(missionType);
	}

	/// <summary>
	/// Adds the progress template, formatted with currentValue, to the base text. RunnerMission
	/// passes the amount still missing here. Entries that set RunningDescription to empty add
	/// nothing after the base text.
	/// </summary>
	public static string GetMissionIncompleteText(this string eventTracker, int missionTarget, int currentValue, MissionType missionType = MissionType.SingleRun) {
		var missionDescription = MissionEvent.GetDescription(eventTracker);
		return GetMissionText(eventTracker, missionTarget,missionType) + string.Format(missionDescription.RunningDescription, currentValue.Describe(missionDescription.DescriptionCount,missionDescription.DescriptionCountPlural));
	}

	/// <summary>
	/// Picks the suffix: SingleRun gives " in a single run. ", Cumulative gives " in multiple runs.
	/// ", and any other type, such as SingleEvent, gives just ". ".
	/// </summary>
	public static string GetDescription(this MissionType missionRunType) {
		var missionCompleteText = ". ";
		if (missionRunType == MissionType.SingleRun)
			missionCompleteText = " in a single run. ";
		else if (missionRunType == MissionType.Cumulative)
			missionCompleteText = " in multiple runs. ";
		return missionCompleteText;
	}


}

public class MissionEvent  {

	/// <summary>
	/// Null until Setup runs; every lookup before that throws NullReferenceException.
	/// </summary>
	private static Dictionary<string, MissionCategoryDescription> missionDescriptionByEvent;
	public MissionEvent()
	{
	}

	/// <summary>
	/// Builds a new table on every call. The indexer is used, so setting a key again overwrites the
	/// entry instead of throwing.
	/// </summary>
	public static void Setup() {
		missionDescriptionByEvent = new Dictionary<string, MissionCategoryDescription>();
		// SingleEvent entries make RunnerMission replace its value with each event instead of
		// summing it, when MissionFactory.Tracking takes the type from here.
		missionDescriptionByEvent["PointsInASpin"] = new MissionCategoryDescription{ Description = "Score at least {0} in a single spin", DescriptionCount = "point", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty};
		// An explicit plural is needed here, because Describe would otherwise just add "s" and
		// give "wooden boxs".
		missionDescriptionByEvent["BoxCrashed"] = new MissionCategoryDescription{ Description = "Break at least {0}", DescriptionCount = "wooden box", DescriptionCountPlural = "wooden boxes"};
		missionDescriptionByEvent["CoinsCollected"] = new MissionCategoryDescription{ Description = "Collect {0}", DescriptionCount = "coin"};

		missionDescriptionByEvent["CoinsCollectedWhileDoubleCoinsIsActive"] = new MissionCategoryDescription{ Description = "Collect {0} while double coins is active", DescriptionCount = "coin"};
		missionDescriptionByEvent["CoinsCollectedWhileMagnetIsActive"] = new MissionCategoryDescription{ Description = "Collect {0} while coin magnet is active", DescriptionCount = "coin"};
		missionDescriptionByEvent["CoinsCollectedWithoutStumbling"] = new MissionCategoryDescription{ Description = "Collect at least {0} without stumbling in any obstacle", DescriptionCount = "coin", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty };
		missionDescriptionByEvent["HeadStartUsed"] = new MissionCategoryDescription{ Description = "Use a head start in the beginning of a run", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty };
		missionDescriptionByEvent["HitTree"] = new MissionCategoryDescription{ Description = "Hit {0}", DescriptionCount = "tree"};
		missionDescriptionByEvent["JumpOverCheckpoint"] = new MissionCategoryDescription{ Description = "Jump over {0}", DescriptionCount = "checkpoint"};
		missionDescriptionByEvent["JumpOverIsland"] = new MissionCategoryDescription{ Description = "Jump over at least {0}", DescriptionCount = "island"};
		missionDescriptionByEvent["JumpOverRamp"] = new MissionCategoryDescription{ Description = "Do at least {0}", DescriptionCount = "ramp jump"};
		missionDescriptionByEvent["JumpOverSandBanks"] = new MissionCategoryDescription{ Description = "Jump over {0}", DescriptionCount = "sand bank"};
		missionDescriptionByEvent["JumpThroughRingSpeed"] = new MissionCategoryDescription{ Description = "Jump throught at least {0}", DescriptionCount = "speed ring"};
		missionDescriptionByEvent["PointsInASpinAfterRampJump"] = new MissionCategoryDescription{ Description = "Perform {0} after a ramp jump", DescriptionCount = "point"};
		missionDescriptionByEvent["PointsScored"] = new MissionCategoryDescription{ Description = "Score {0}", DescriptionCount = "point"};
		missionDescriptionByEvent["PointsScoredWhileTimeFreezeIsActive"] = new MissionCategoryDescription{ Description = "Score at least {0} while time freeze is active", DescriptionCount = "point"};
		missionDescriptionByEvent["RideOnPlatforms"] = new MissionCategoryDescription{ Description = "Ride on at least {0}", DescriptionCount = "platform"};
		missionDescriptionByEvent["RideThroughCheckpoint"] = new MissionCategoryDescription{ Description = "Ride throught {0}", DescriptionCount = "checkpoint"};
		missionDescriptionByEvent["RideUnderPlatfowmWhileTouchingWater"] = new MissionCategoryDescription{ Description = "Ride under {0}, while touching the water", DescriptionCount = "platform"};
		missionDescriptionByEvent["SpinAfterJumpOverRamp"] = new MissionCategoryDescription{ Description = "Perform a spin after a ramp jump", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty };
		missionDescriptionByEvent["UpgradePowerupToLv2"] = new MissionCategoryDescription{ Description = "Upgrade a power up to level 2", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty};
		missionDescriptionByEvent["UpgradePowerupToLv3"] = new MissionCategoryDescription{ Description = "Upgrade a power up to level 3", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty};
		missionDescriptionByEvent["UseAContinue"] = new MissionCategoryDescription{ Description = "Use a continue {0}", DescriptionCount = "time"};
		missionDescriptionByEvent["SpinPerformed"] = new MissionCategoryDescription{ Description = "Perform a spin", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty};

		missionDescriptionByEvent["GreatUnderwaterYoyoSpinning"] = new MissionCategoryDescription{ Description = "Make a great yoyo spinning", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty};
		missionDescriptionByEvent["LegendarySpinTrick"] = new MissionCategoryDescription{ Description = "Make a legendary spin trick", CategoryType = MissionType.SingleEvent, RunningDescription = string.Empty};
		missionDescriptionByEvent["LegendaryUnderwaterYoyoSpinning"] = new MissionCategoryDescription{ Description = "Make {0} legendary yoyo spinning", DescriptionCountPlural = string.Empty, CategoryType = MissionType.SingleRun, RunningDescription = string.Empty};

		missionDescriptionByEvent["OpenGameStore"] = new MissionCategoryDescription{ Description = "Open the store", RunningDescription = string.Empty, CategoryType = MissionType.SingleEvent};
	}

	/// <summary>
	/// An unknown name returns a new default description rather than null, so callers can still
	/// read its fields. A null name makes Dictionary.ContainsKey throw ArgumentNullException.
	/// </summary>
	public static MissionCategoryDescription GetDescription(string eventTracker) {
		if (missionDescriptionByEvent.ContainsKey(eventTracker)) {
			return missionDescriptionByEvent[eventTracker];
		}
		return new MissionCategoryDescription();
	}

}
