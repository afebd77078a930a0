/*
 * A plain data record describing one mission: its type, category, tracker event, difficulty and
 * target value.
 */
using UnityEngine;

public class MissionDescription{
	public MissionType missionType;
	public MissionCategoryDescription missionCategory;
	public string missionTrackerEvent;
	public int difficultLevel;
	public int missionTargetValue;
}
