namespace Assets.Scripts.Library
{
	/// <summary>
	/// The game's fixed tables. A league is earned by score: the best league whose minimum the score reaches.
	/// </summary>
	public class LibraryManager
	{
		private static readonly LibraryManager instance = new LibraryManager();

		public static LibraryManager Instance { get { return instance; } }

		/// <summary>
		/// Minimum scores from the best league down; the server ranks its rows with the same table.
		/// </summary>
		private static readonly int[] leagueMinimumScores = { 50000, 30000, 20000, 15000, 10000, 7500, 5000, 3000, 2000, 1000, 500, 250 };

		public LeaderbordsScreen.League GetLeagueForScore(int score)
		{
			for (int i = 0; i < leagueMinimumScores.Length; i++)
			{
				if (score >= leagueMinimumScores[i])
				{
					// Sapphire (1) holds the first minimum, Pug (12) the last.
					return (LeaderbordsScreen.League)(i + 1);
				}
			}
			return LeaderbordsScreen.League.None;
		}
	}
}
