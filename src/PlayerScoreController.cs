using UnityEngine;

/// <summary>
/// Pays the player's maneuvers. A finished maneuver's points, doubled while the 2x score
/// consumable is in use, go into the score and float up as a text; a cancelled one that had
/// points flashes its text red.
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
		if (CollectiblesManager.Instance.IsUsing2xScore)
		{
			points *= 2;
		}
		ScoreManager.Instance.totalScore += points;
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
