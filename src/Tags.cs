/// <summary>
/// Names a fixed set of tag strings as static readonly fields on a static class, so other code can
/// refer to a tag through a field instead of retyping its literal. Each value is the exact text of
/// its field's name, and the class holds no other state, so any field can be read at any time
/// without setup.
/// </summary>
static public class Tags
{

	/// <summary>
	/// The fields are static readonly rather than const, so other assemblies read each value at run
	/// time instead of copying it in when they compile. Each value is set once when the class
	/// initialises and can't be reassigned afterwards.
	/// </summary>
	static public readonly string Untagged                    = "Untagged";
	static public readonly string Respawn                     = "Respawn";
	static public readonly string Finish                      = "Finish";
	static public readonly string EditorOnly                  = "EditorOnly";
	static public readonly string MainCamera                  = "MainCamera";
	static public readonly string Player                      = "Player";
	static public readonly string GameController              = "GameController";
	static public readonly string Water                       = "Water";
	static public readonly string GroundCheck                 = "GroundCheck";
	/// <summary>
	/// Obstacle tags use the Obstacle_ prefix followed by a kind. Obstacle_Box_Wood and
	/// Obstacle_Box_Iron (further down) are separate strings, so one never equals the other.
	/// </summary>
	static public readonly string Obstacle_Ramp               = "Obstacle_Ramp";
	static public readonly string Obstacle_Island             = "Obstacle_Island";
	static public readonly string Obstacle_Platform           = "Obstacle_Platform";
	static public readonly string Obstacle_Box_Wood           = "Obstacle_Box_Wood";
	/// <summary>
	/// Tags tied to the player begin with Player_, and effect tags begin with Player_FX_.
	/// </summary>
	static public readonly string Player_FX_Box_Smoke_Shuriken= "Player_FX_Box_Smoke_Shuriken";
	static public readonly string Player_Sprite               = "Player_Sprite";
	static public readonly string Coin_Basic                  = "Coin_Basic";
	static public readonly string LevelChunksManager          = "LevelChunksManager";
	static public readonly string ScoreManager                = "ScoreManager";
	static public readonly string RotationCheck               = "RotationCheck";
	static public readonly string Player_FX_WaterTrail        = "Player_FX_WaterTrail";
	static public readonly string BackgroundManager           = "BackgroundManager";
	static public readonly string Player_Camera_Target        = "Player_Camera_Target";
	static public readonly string LevelEditorManager          = "LevelEditorManager";
	static public readonly string Layer                       = "Layer";
	static public readonly string Player_Controller           = "Player_Controller";
	static public readonly string Player_WaterCollider        = "Player_WaterCollider";
	static public readonly string Player_DefaultCollider      = "Player_DefaultCollider";
	static public readonly string Obstacle_TimeArc            = "Obstacle_TimeArc";
	static public readonly string GameElementsPoolManager     = "GameElementsPoolManager";
	static public readonly string Player_FX_Trail_Shuriken    = "Player_FX_Trail_Shuriken";
	/// <summary>
	/// Power-up tags use the PowerUps_ prefix. The tab before the equals sign changes only the
	/// layout, not the value.
	/// </summary>
	static public readonly string PowerUps_Magnet	          = "PowerUps_Magnet";
	static public readonly string PowerUps_FrozenClock        = "PowerUps_FrozenClock";
	static public readonly string PowerUps_DoubleCoins        = "PowerUps_DoubleCoins";
	static public readonly string PowerUps_BG                 = "PowerUps_BG";
	static public readonly string JetFriend                   = "JetFriend";
	static public readonly string SpriteButton                = "SpriteButton";
	static public readonly string Player_FX_Magnet            = "Player_FX_Magnet";
	static public readonly string GUICamera                   = "GUICamera";
	static public readonly string GUI_Notification_PopUp      = "GUI_Notification_PopUp";
	/// <summary>
	/// The extra space before the equals sign is layout only; the value still matches the field
	/// name.
	/// </summary>
	static public readonly string MissionsManager              = "MissionsManager";
	static public readonly string CollectiblesManager         = "CollectiblesManager";
	static public readonly string AnalyticsObject             = "AnalyticsObject";
	static public readonly string GameManager                 = "GameManager";
	static public readonly string PowerUpsManager             = "PowerUpsManager";
	/// <summary>
	/// These two obstacle tags follow the earlier Obstacle_ naming. Their place in the list doesn't
	/// matter, since each field is independent and read by name.
	/// </summary>
	static public readonly string Obstacle_Box_Iron           = "Obstacle_Box_Iron";
	static public readonly string Obstacle_Bomb               = "Obstacle_Bomb";

}
