/*
 * Runs the end of a round. OnGameOver submits the score, credits coins and level, fades in an
 * overlay and shows the board; ShowContinueButton can offer a second-chance item first. The score
 * is stored locally before it is sent, and only a successful send deletes it, so unsent scores
 * stay stored. A player without a server id is synced first, and the score is sent only if the
 * sync produces one. The continue button shrinks away on either choice, and its completion ends
 * the game or restarts it with a continue.
 */
using UnityEngine;
using GameSync;
using Assets.Storage;
using FacebookGames;
using Assets.Scripts.Storage;
using Assets.Scripts.Storage.Models;
using Assets.Storage.Models;

public class GameOverManager : MonoBehaviour
{   
    private const string DEBUG_TAG = "GameOverBoard => ";
    public GameObject gameOverBoard;
    public GameObject continueButtonPrefab;
    public GameObject continueButton;
    public bool boardAlreadyShowed = false;

    private GameObject guiCamera; 

    /// <summary>
    /// Set in Awake, so the latest manager to wake is the one returned.
    /// </summary>
    private static GameOverManager _instance = null;
	public static GameOverManager Instance
	{
		get 
        {
			return _instance;
		}
	}

    void Awake()
    {
        _instance = this;
        continueButtonPrefab = Resources.Load<GameObject>("Prefabs/GUI/HUD/ConsumableButton");
        guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
    }

    public void OnGameOver()
    {  
        //Check with facebook stats, and update score if necessary
        int score = ScoreManager.Instance.totalScore;
        if(FB.IsLoggedIn)
        {
            FacebookGameAPI facebook = new FacebookGameAPI(Assets.Scripts.Managers.RESTManager.Instance, FB.AppId, FB.AccessToken);
            facebook.GetPlayerScore(delegate(FacebookGames.Models.Score facebookPlayerScore)
            {   
                // The social score is updated only if it beats the stored highscore or none is
                // stored yet (0).
                if(score > facebookPlayerScore.Highscore || facebookPlayerScore.Highscore == 0)
                {
                    facebook.UpdateScore(score, null, null);
                }

            }, null);
        }

        ServerHandler server = new ServerHandler();
        var player = GameStorageManager.Instance.Player;

        var currentScore = new ScoreHistory()
        {
            Date = System.DateTime.Now,
            Score = score,
        };

        System.Action<Bitrave.Azure.AzureResponseStatus> callback = (status) =>
        {
            if (status == Bitrave.Azure.AzureResponseStatus.OK)
            {
                //score was sent, deleting locally stored score history
                GameStorageManager.Instance.DeleteScore(currentScore);
            }
        };

        // Added before sending so the score survives a failed upload.
        GameStorageManager.Instance.AddScore(currentScore);

        if (player.Id != 0)
        {
            server.UpdatePlayerScore(player.Id, score, player.Level, callback);
        }
        else
        {
            GameSyncManager.Instance.SyncPlayer(() =>
            {
                // Re-reads the player because the sync may have assigned its id.
                player = GameStorageManager.Instance.Player;
                if (player.Id != 0)
                {
                    server.UpdatePlayerScore(player.Id, score, player.Level, callback);
                }
            });
        }

        UpdatePlayerCoins();

        GetComponentInChildren<FadeSprite>().FadeIn();
        ShowBoard();
        MasterAudio.FireCustomEvent("OnGameOver");
    }

    public void ShowBoard()
    {
        // Pushes this object 4 units further along z; each call adds another 4.
        Vector3 gameOverBoardPosition = this.transform.position;
        gameOverBoardPosition.z += 4f;
        this.transform.position = gameOverBoardPosition;
        gameOverBoard.GetComponent<GameOverBoard>().ShowBoard();
        GameManager.Instance.GameState = GameState.GameOver;
    }

    public void ShowContinueButton()
    {
        continueButton = SelveFenUtils.InstantiatePrefab(continueButtonPrefab,
            guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f,0.5f)),
            guiCamera.transform);

        // Keeps the button's viewport-centre x and y but fixes z at 10.
        continueButton.transform.position = new Vector3(continueButton.transform.position.x, continueButton.transform.position.y,10);

        continueButton.GetComponentInChildren<ConsumableButtonController>().StartConsumableButton(GameStore.GameStoreManager.StoreItemType.SecondChanceConsumable);

    }

    // TEST
    void Update()
    {
        // Pressing A sets the remaining time to 2.
        if(Input.GetKeyDown(KeyCode.A))
        {
            GameManager.Instance.RemainingTime = 2;  
        }
    }

    public void RemoveContinueButton()
    {
        // The completion parameter true means the offer was declined, so OnEndAnimationComplete
        // ends the game.
        LeanTween.scale(continueButton, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInOutExpo).setOnComplete(OnEndAnimationComplete).setUseEstimatedTime(true).setOnCompleteParam(true);
    }
    public void UseContinueButton()
    {
        LeanTween.scale(continueButton, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInOutExpo).setOnComplete(OnEndAnimationComplete).setUseEstimatedTime(true).setOnCompleteParam(false);
		// The item is used and a life removed at once, while the button is still shrinking.
		Assets.Storage.GameStorageManager.Instance.UseConsumable(GameStore.GameStoreManager.StoreItemType.SecondChanceConsumable);
		GameManager.Instance.usedContinue = true;
		HUDManager.Instance.RemoveLife();
        EventTracker.Instance.SetEvent("UseAContinue",1);
    }

    void OnEndAnimationComplete(object offerDeclined)
    {
        GameObject.Destroy(continueButton);
        // true leads to OnGameOver; false restarts the game using the continue.
        if((bool)offerDeclined)
        {
		OnGameOver();
        }
        else
        {
            GameManager.Instance.RestartGameUsingContinue();
        }
    }

    void UpdatePlayerCoins()
    {
		var player = GameStorageManager.Instance.Player;
		// Adds this round's coins and records the current mission level before assigning the
		// player back.
		player.Coins += ScoreManager.Instance.totalCoinsCollected;
		player.Level = MissionManager.Instance.Level;
        GameStorageManager.Instance.Player = player;
    }
}
