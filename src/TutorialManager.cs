/*
 * Runs the tutorial as a sequence of states advanced by the player's x position. StartTutorial
 * shows the first instruction after 5.25 s. Each frame Update compares x with the current state's
 * threshold; when it is passed, the label closes and NextState schedules the next instruction two
 * seconds later. Reaching End marks the tutorial as played, removes the tutorial chunk, shows the
 * HUD, zeroes the run totals and starts random level generation. Update does nothing until the
 * first label exists.
 */
using UnityEngine;
using Assets.Storage;
using Assets.Storage.Models;

public class TutorialManager : MonoBehaviour {

	public TutorialStateEnum TutorialState;

	private static TutorialManager _instance = null;
	public static TutorialManager Instance {
		get {
			if(_instance == null) {
				GameObject go = SelveFenUtils.NewGameObject("TutorialManager", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
				go.AddComponent<TutorialManager>();
			}
			
			return _instance;
		}
	}
	
	void Awake() {
		_instance = this;
		TutorialState = TutorialStateEnum.Tap;
		player = GameObject.FindGameObjectWithTag(Tags.Player_Controller);
	}

	GameObject player;
	GameObject tutorialLabel;

	public void StartTutorial()
	{
		Invoke("CallInstruction", 5.25f);
	}

	public void Update()
	{
		if(player == null)
		{
			// Searched again every frame until the player object appears.
			player = GameObject.FindGameObjectWithTag(Tags.Player_Controller);
		}
		if(player == null || tutorialLabel == null)
		{
			return;
		}
		// The checks run one after another, so a single frame can advance several states if x is
		// already past later thresholds.
		if(player.transform.position.x > 50 && TutorialState == TutorialStateEnum.Tap)
		{
			NextState();
			tutorialLabel.GetComponent<TutorialText>().CloseText();
		}
		if(player.transform.position.x > 106 && TutorialState == TutorialStateEnum.DoubleJump)
		{
			NextState();
			tutorialLabel.GetComponent<TutorialText>().CloseText();
		}
		if(player.transform.position.x > 173 && TutorialState == TutorialStateEnum.Dive)
		{
			NextState();
			tutorialLabel.GetComponent<TutorialText>().CloseText();
		}
		if(player.transform.position.x > 196 && TutorialState == TutorialStateEnum.Time)
		{
			NextState();
			tutorialLabel.GetComponent<TutorialText>().CloseText();
		}
		if(player.transform.position.x > 247 && TutorialState == TutorialStateEnum.GetTime)
		{
			NextState();
			tutorialLabel.GetComponent<TutorialText>().CloseText();
		}
	}

	public void CallInstruction()
	{
		float xOffset = 0f;
		if(TutorialState == TutorialStateEnum.Time)
		{
			// Shows the clock the Time instruction refers to.
			HUDManager.Instance.ShowClockForTutorial();
			// Shifts the text half a viewport to the left, towards the clock shown by
			// ShowClockForTutorial.
			xOffset = 0.5f;
		}

		if(TutorialState == TutorialStateEnum.GetTime)
		{
			xOffset = 0.5f;
		}

		tutorialLabel = Resources.Load<GameObject>("Prefabs/GUI/HUD/TutorialLabel");
		// Replaces the prefab reference with the instance made from it; Update closes this
		// instance.
		tutorialLabel = SelveFenUtils.InstantiatePrefab(tutorialLabel, Vector3.zero, null);

		string tutorialText = TutorialStateToString(TutorialState);

		tutorialLabel.GetComponent<TutorialText>().StartText(tutorialText,xOffset);
	}

	private string TutorialStateToString(TutorialStateEnum state)
	{
		if(state == TutorialStateEnum.Tap)
		{
			return "Tap to jump";
		}
		else if(state == TutorialStateEnum.DoubleJump)
		{
			return "You can jump\nin midair";
		}
		else if(state == TutorialStateEnum.Dive)
		{
			return "Tap and hold\nto dive";
		}
		else if(state == TutorialStateEnum.Time)
		{
			return "This is your\ntime clock";
		}
		else if(state == TutorialStateEnum.GetTime)
		{
			return "Reset it with\ncheckpoints";
		}
		else{
			return "Not implemented";
		}
	}

	private float TutorialStateToTime(TutorialStateEnum state)
	{
		if(state == TutorialStateEnum.Tap)
		{
			return 9f;
		}
		else if(state == TutorialStateEnum.DoubleJump)
		{
			return 11f;
		}
		else if(state == TutorialStateEnum.Dive)
		{
			return 9f;
		}
		else if(state == TutorialStateEnum.Time)
		{
			return 4f;
		}
		else if(state == TutorialStateEnum.GetTime)
		{
			return 9.5f;
		}
		else{
			return 8f;
		}
	}

	private void NextState()
	{
		// Moves to the next enum value by integer, so the enum's declaration order sets the
		// sequence, which finishes at End.
		TutorialState = (TutorialStateEnum)( (int) TutorialState + 1);

		if(TutorialState != TutorialStateEnum.End)
		{
			Invoke("CallInstruction", 2.0f);
		}
		else
		{
			// Settings is read, edited and assigned back, so the storage setter receives the
			// change.
			Settings settings = GameStorageManager.Instance.Settings;
			settings.HasPlayedTutorial = true;
			GameStorageManager.Instance.Settings = settings;

			LevelChunksManager.Instance.RemoveTutorialChunk();
			HUDManager.Instance.ShowHud();
			// Done while isOnTutorial is still true, so the setters raise no mission events for
			// this reset.
			ScoreManager.Instance.totalScore = 0;
			ScoreManager.Instance.totalBonusScore = 0;
			ScoreManager.Instance.totalCoinsCollected = 0;
			GameManager.Instance.isOnTutorial = false;
			
			// Random generation starts only after the totals are reset and the tutorial flag is
			// cleared.
			LevelChunksManager.Instance.StartGeneratingRandomly();
		}
	}


}
