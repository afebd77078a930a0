/*
 * Ranking periods (global, monthly, weekly), fixed at 0 to 2.
 */
namespace GameSync
{
    public enum RankingMode
    {
        Global = 0,
        Monthly = 1,
        Weekly = 2
    }
}
