namespace Assets.Leaderboards
{
	/// <summary>
	/// One row of a server ranking page.
	/// </summary>
	public class RankingData
	{
		/// <summary>
		/// The league's name, as the screen parses it into LeaderbordsScreen.League.
		/// </summary>
		public string League;
		public int Score;
		public string Name;
		/// <summary>
		/// Equal scores share a position; RowNumber counts every row from 1.
		/// </summary>
		public int Position;
		public int RowNumber;
		/// <summary>
		/// The server id of the row's player.
		/// </summary>
		public int Player;
	}
}
