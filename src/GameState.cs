/// <summary>
/// Where the game is: the home menu, a run, paused, game over, or behind a full screen ad.
/// </summary>
public enum GameState
{
	MainMenu,
	Play,
	Pause,
	GameOver,
	FullScreenAd
}
