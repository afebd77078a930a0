// SKELETON: members as called; the server developer replaces this file.
namespace Assets.Leaderboards
{
	public class RankingData
	{
		public int League;
		public int Score;
		public string Name;
		public int Position;
		public int RowNumber;
		public int Player;
	}
}
