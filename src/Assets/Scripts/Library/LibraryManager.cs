// SKELETON: members as called; the server developer replaces this file.
namespace Assets.Scripts.Library
{
	public class LibraryManager
	{
		public static LibraryManager Instance { get { return null; } }
		public LeaderbordsScreen.League GetLeagueForScore(int score) { return LeaderbordsScreen.League.None; }
	}
}
