/// <summary>
/// Holds game-wide numeric limits and the string keys of gameplay events. In the shown code,
/// trackers such as the island and ramp trackers raise events through EventTracker with these keys.
/// Maneuvers then poll EventTracker with the same keys to decide when to start, finish or cancel. A
/// producer and a consumer only meet when both use the same constant, so changing a key's string
/// value changes every lookup that uses it. The key strings in Events are compared as written, so a
/// value that differs from its field name is still what gets matched.
/// </summary>
public class Constants
{
    public const int MaxNumberRunningMissions = 3;
    public const int TotalNumberMissions = 30;

    /// <summary>
    /// Every member is a string key passed to EventTracker.SetEvent, ActivateEvent or
    /// IsEventActivated; only the string value matters for matching.
    /// </summary>
    public static class Events
    {
        public const string PointsInASpin = "PointsInASpin";
        public const string PointsInASpinAfterRampJump = "PointsInASpinAfterRampJump";
        public const string PointsScored = "PointsScored";
        public const string CoinsCollected = "CoinsCollected";
        public const string CoinsCollectedWhileMagnetIsActive = "CoinsCollectedWhileMagnetIsActive";
        public const string BoxCrashed = "BoxCrashed";
        public const string JumpOverRamp = "JumpOverRamp";
        public const string JumpOverIsland = "JumpOverIsland";
        public const string JumpOverSandBanks = "JumpOverSandBanks";
        public const string JumpOverCheckpoint = "JumpOverCheckpoint";
        public const string RampExit = "RampExit";
        public const string SpinStarted = "SpinStarted";
        public const string SpinAfterJumpOverRamp = "SpinAfterJumpOverRamp";
        public const string RideThroughCheckpoint = "RideThroughCheckpoint";
        public const string JumpThroughRingSpeed = "JumpThroughRingSpeed";
        public const string MagnetActive = "MagnetActive";
        public const string RideOnPlatforms = "RideOnPlatforms";
        public const string CoinsCollectedWhileDoubleCoinsIsActive = "CoinsCollectedWhileDoubleCoinsIsActive";
        public const string RideUnderPlatformWhileTouchingWater = "RideUnderPlatfowmWhileTouchingWater";
        public const string HeadStartUsed = "HeadStartUsed";
        public const string PointsScoredWhileTimeFreezeIsActive = "PointsScoredWhileTimeFreezeIsActive";
        public const string CoinsCollectedWithoutStumbling = "CoinsCollectedWithoutStumbling";
        public const string HitTree = "HitTree";
        public const string UpgradePowerupToLv2 = "UpgradePowerupToLv2";
        public const string UpgradePowerupToLv3 = "UpgradePowerupToLv3";
        public const string UseAContinue = "UseAContinue";
        /// <summary>
        /// These four are static fields rather than const, so they can be reassigned at runtime and
        /// cannot be used where C# requires a compile-time constant, such as case labels.
        /// </summary>
        public static string StumblingMovement = "StumblingMovement";
        public static string MagnetDeactivated = "MagnetDeactived";
        public static string TimeFreezeActive = "TimeFreezeActive";
        public static string TimeFreezeDeactivated = "TimeFreezeDeactivated";
        /// <summary>
        /// The key stored here is "SpinPerformed", not the field name, so anything reading the
        /// event by string must use that value.
        /// </summary>
        public const string SpinPerformedAfterRampJump = "SpinPerformed";
        public const string GreatUnderwaterYoyoSpinning = "GreatUnderwaterYoyoSpinning";
        public const string LegendarySpinTrick = "LegendarySpinTrick";
        public const string LegendaryUnderwaterYoyoSpinning = "LegendaryUnderwaterYoyoSpinning";
        public const string OpenGameStore = "OpenGameStore";
        public const string DoubleCoinActive = "DoubleCoinActive";
        public const string DoubleCoinDeactivated = "DoubleCoinDeactivated";
        public const string LandedOnPlatform = "LandedOnPlatform";
        public const string LandedOutsidePlatform = "LandedOutsidePlatform";
        public const string MissionCompleted = "MissionCompleted";
    }
}
