using UnityEngine;

/// <summary>
/// Pays the player's maneuvers. A finished maneuver's points go into the score (which doubles
/// them while the 2x score consumable is in use) and what was paid floats up as a text; a
/// cancelled one that had points flashes its text red.
/// </summary>
public class PlayerScoreController : MonoBehaviour
{
	public void OnManeuverStart(ScoringManeuver maneuver)
	{
	}

	public void OnManeuverCancel(ScoringManeuver maneuver)
	{
		if (maneuver.currentManeuverPoint > 0)
		{
			ManeuverTextController.CreateManeuverText(maneuver.maneuverDescription, maneuver.currentManeuverPoint).CancelManeuver();
		}
	}

	public void OnManeuverFinish(ScoringManeuver maneuver)
	{
		int points = maneuver.currentManeuverPoint;
		if (points <= 0)
		{
			return;
		}
		// What the score keeper paid (twice the points while the 2x score is in use).
		int score = ScoreManager.Instance.totalScore;
		ScoreManager.Instance.totalScore += points;
		points = ScoreManager.Instance.totalScore - score;
		maneuver.OnScorePoints(points);

		// Spins carry their level ("Great ", "Legendary "...), shown before the name; the best
		// ones are mission events of their own.
		RollingManeuver spin = maneuver as RollingManeuver;
		string level = spin != null ? spin.trickLevelDescription : string.Empty;
		if (level == "Legendary ")
		{
			EventTracker.Instance.SetEvent(maneuver is YoyoManeuver ? Constants.Events.LegendaryUnderwaterYoyoSpinning : Constants.Events.LegendarySpinTrick, 1);
		}
		else if (level == "Great " && maneuver is YoyoManeuver)
		{
			EventTracker.Instance.SetEvent(Constants.Events.GreatUnderwaterYoyoSpinning, 1);
		}
		ManeuverTextController.CreateManeuverText(level + maneuver.maneuverDescription, points).FinishManeuver();
	}
}
