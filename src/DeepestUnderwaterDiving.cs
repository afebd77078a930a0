/*
 * Scores a rolling maneuver once the player rolls at or below a local height of lowestY. The
 * points are PointsByJump scaled by the mission level multiplier.
 */
using UnityEngine;

public class DeepestUnderwaterDiving : RollingManeuver {
	
	public float lowestY = -3f;
	public float PointsByJump = 80f;
	
	public override void SetupManeuver() {
		base.SetupManeuver();
		ManeuverName = "Deeper Underwater Diving";
		maneuverDescription = ManeuverName;
	}
	
	protected override bool IdentifyManeuverStart() {
		return _playerController.isRolling && _playerController.gameObject.transform.localPosition.y <= lowestY;
	}
	
	protected override int CalculatePoints(bool playAudio = true) {
		// Floored after scaling. At mission level 3 the multiplier is 1 + 0.8 * 2 = 2.6, so 80
		// points become 208.
		return Mathf.FloorToInt(MissionManager.Instance.GetReducedLevelMultiplier () * PointsByJump);
	}
	
}
