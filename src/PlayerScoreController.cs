using UnityEngine;

// SKELETON: members as called; the player developer replaces this file.
public class PlayerScoreController : MonoBehaviour
{
	public void OnManeuverStart(ScoringManeuver maneuver) { }
	public void OnManeuverCancel(ScoringManeuver maneuver) { }
	public void OnManeuverFinish(ScoringManeuver maneuver) { }
}
