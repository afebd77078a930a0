/*
 * Draws a debug IMGUI overlay chosen by GUIState. It shows either nothing, or a HUD with Restart,
 * Quit and an optional Back to Editor button plus live time, distance, coin and score readouts, or
 * a game-over summary. It is a lazily created singleton: other code reaches it through Instance
 * and sets GUIState and ConsoleMessage on it.
 */
using UnityEngine;

public class TestSceneGUIManager : MonoBehaviour
{
	#region MONOBEHAVIOUR
	
	private static TestSceneGUIManager _instance = null;
	/// <summary>
	/// The constructor records the instance, so the AddComponent call in Instance fills _instance
	/// before the getter returns it.
	/// </summary>
	private TestSceneGUIManager()
	{
		_instance = this;
	}
	
	public static TestSceneGUIManager Instance {
        get {
            if(_instance == null){
				GameObject go = new GameObject();
				go.AddComponent<TestSceneGUIManager>();
				go.name = "TestSceneGUIManager";
			}
            return _instance;
        }
    }
	
	#endregion
	
	#region FIELDS
	
	private TestGUIState _guiState;
	
	#endregion
	#region PROPERTIES
	
	public TestGUIState GUIState
	{
		get{ return _guiState; }
		set
		{
			// Only a real change toggles enabled off and back on, so assigning the current state
			// does nothing.
			if( _guiState != value )
			{
				_guiState = value;
				enabled = false;
				enabled = true;
			}
		}
	}
	
	
	public string ConsoleMessage
	{
		get;
		set;
	}
	
	#endregion
	
	void Start()
	{
		GUIState = TestGUIState.ShowNothing;
	}
	
	void OnGUI()
	{
		if( GUIState == TestGUIState.ShowHUD )
			RenderHUD();
		else if( GUIState == TestGUIState.ShowGameOver )
			RenderGameOver();
	}
	
	private void RenderHUD()
	{
		GUILayout.BeginArea( new Rect( 10, 10, Screen.width - 20, 300 ) );

		GUILayout.BeginHorizontal( "box" );    
		// The buttons are chained with else-if, so in the event where one reports a click, the
		// buttons after it are not drawn.
		if( GUILayout.Button( "Restart" ) )
		{
			HomeGUIManager.ReloadScene();
        }    
		else if( GUILayout.Button( "Quit" ) )
		{
			Application.Quit();
		}    
         else if( LevelEditorGlobals.IsInEditor && GUILayout.Button( "Back to Editor" ) )
		{
			Application.LoadLevel( "Level Editor" );
		}
		GUILayout.Label( "Time: " + GameManager.Instance.RemainingTime.ToString( "F1" ) );
		GUILayout.Label( "Distance: " + ScoreManager.Instance.totalDistanceTravelled );
		GUILayout.Label( "Coins: " + ScoreManager.Instance.totalCoinsCollected );
		// The HUD adds the bonus score, while the game-over screen shows totalScore alone.
		GUILayout.Label( "Score: " + (ScoreManager.Instance.totalScore + ScoreManager.Instance.totalBonusScore) );
		GUILayout.EndHorizontal();
		
		// This skips the console box when the message is null or empty.
		if( ConsoleMessage != string.Empty && ConsoleMessage != null )
		{
			GUILayout.BeginVertical( "box" );
			GUILayout.Label( ConsoleMessage );
			GUILayout.EndVertical();
		}
		
		GUILayout.EndArea();
	}
	
	
	private void RenderGameOver()
	{
		GUILayout.BeginArea( new Rect( 10, 10, Screen.width - 20, Screen.height - 20 ) );

		GUILayout.BeginVertical( "box" );    
		GUILayout.Label( "Time's Up!" );
		GUILayout.Label( "Distance travelled: " + ScoreManager.Instance.totalDistanceTravelled );
		GUILayout.Label( "Coins collected: " + ScoreManager.Instance.totalCoinsCollected );
		GUILayout.Label( "Final score: " + ScoreManager.Instance.totalScore );
		if( GUILayout.Button( "Restart" ) )
		{
			HomeGUIManager.ReloadScene();
        }    
		else if( GUILayout.Button( "Quit" ) )
		{
			Application.Quit();
		}
		GUILayout.EndVertical();

		GUILayout.EndArea();
	}
	
	#region ENUMS
	
	public enum TestGUIState
	{
		ShowNothing,
		ShowHUD,
		ShowGameOver
	}
	
	#endregion
}
