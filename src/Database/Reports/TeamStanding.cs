/*
 * Holds one team's row in a league table: its record, touchdowns, combat totals, passing figures
 * and luck values. CompareTo orders rows for the main standings, and each CompareX method orders
 * rows by a single statistic for leaderboards. Every comparer returns -1 when this row should come
 * first, so it can be used as a Comparison in a list sort to give descending order. The per-stat
 * comparers share two private helpers that break ties in favour of the team with fewer games
 * played.
 */
using BB2Replayer.Utils;

namespace BB2Replayer.Database.Reports
{
    public class TeamStanding
    {
        /// <summary>
        /// Only the team name is set here; every counter starts at 0, TeamInstance at null and
        /// BestAdversityWin at 99999 until the caller fills them in.
        /// </summary>
        public TeamStanding(string _team)
        {
            Team = _team;
        }
        public Team TeamInstance { get; set; }

        public int Rank { get; set; }
        public string Team { get; set; }
        public string Coach { get; set; }
        public string Race { get; set; }

        public int Played { get; set; }
        public int Wins { get; set; }
        public int Draws { get; set; }
        public int Losses { get; set; }
        public int TDF { get; set; }
        public int TDA { get; set; }
        /// <summary>
        /// TDiff is stored on its own and is not computed from TDF and TDA here, so whoever fills
        /// the row must keep the three consistent.
        /// </summary>
        public int TDiff { get; set; }
        public int Points { get; set; }

        public int InflictedTackles { get; set; }
        public int SustainedTackles { get; set; }
        public int InflictedInjuries { get; set; }
        public int SustainedInjuries { get; set; }
        public int InflictedKO { get; set; }
        public int SustainedKO { get; set; }
        public int InflictedCasualties { get; set; }
        public int SustainedCasualties { get; set; }
        public int Kills { get; set; }
        public int Deaths { get; set; }

        public int MetersRunning { get; set; }
        public int MetersPassing { get; set; }
        public int Passes { get; set; }
        public int Catches { get; set; }
        public int Interceptions { get; set; }
        public int Expulsions { get; set; }

        public int Possession { get; set; }
        public int CashEarned { get; set; }
        public double Luck { get; set; }
        public double RelativeLuck { get; set; }

        public int TeamValue { get; set; }


        /// <summary>
        /// Ranks by Points, then TDiff, then TDA, with the higher value first each time, and then
        /// by fewer Played first. For example, 12 points with TDiff +3 in 6 games sorts ahead of 12
        /// points with TDiff +3 in 7 games when TDA is equal.
        /// </summary>
        public int CompareTo(TeamStanding other)
        {
            if (Points > other.Points)
                return -1;

            if (Points < other.Points)
                return 1;

            if (TDiff > other.TDiff)
                return -1;

            if (TDiff < other.TDiff)
                return 1;

            // A higher TDA puts this row ahead, the same direction as Points and TDiff.
            if (TDA > other.TDA)
                return -1;

            if (TDA < other.TDA)
                return 1;

            if (Played > other.Played)
                return 1;

            if (Played < other.Played)
                return -1;

            return 0;
        }

        /// <summary>
        /// Orders by value descending and, on a tie, by fewer games played first. For example, 10
        /// kills in 5 games returns -1 against 10 kills in 6 games; the result is 0 only when both
        /// the value and the games match.
        /// </summary>
        private int CompareInt(int local, int other, int played, int otherPlayed)
        {
            if (local > other)
                return -1;

            if (local < other)
                return 1;

            if (played < otherPlayed)
                return -1;

            if (played > otherPlayed)
                return 1;

            return 0;
        }

        /// <summary>
        /// Same ordering as CompareInt, but for double values. If either value is NaN, both value
        /// tests are false, so the games-played tie break decides.
        /// </summary>
        private int CompareDouble(double local, double other, int played, int otherPlayed)
        {
            if (local > other)
                return -1;

            if (local < other)
                return 1;

            if (played < otherPlayed)
                return -1;

            if (played > otherPlayed)
                return 1;

            return 0;
        }

        /// <summary>
        /// Each public Compare method below passes one statistic and both Played counts to a
        /// helper. Every leaderboard therefore puts the larger figure first, including
        /// SustainedTackles, Deaths and Expulsions.
        /// </summary>
        public int CompareTouchdowns(TeamStanding other)
        {
            return CompareInt(TDF, other.TDF, Played, other.Played);
        }

        public int CompareInflictedTackles(TeamStanding other)
        {
            return CompareInt(InflictedTackles, other.InflictedTackles, Played, other.Played);
        }

        public int CompareSustainedTackles(TeamStanding other)
        {
            return CompareInt(SustainedTackles, other.SustainedTackles, Played, other.Played);
        }

        public int CompareInflictedCasualties(TeamStanding other)
        {
            return CompareInt(InflictedCasualties, other.InflictedCasualties, Played, other.Played);
        }

        public int CompareSustainedCasualties(TeamStanding other)
        {
            return CompareInt(SustainedCasualties, other.SustainedCasualties, Played, other.Played);
        }

        public int CompareInflictedInjuries(TeamStanding other)
        {
            return CompareInt(InflictedInjuries, other.InflictedInjuries, Played, other.Played);
        }

        public int CompareSustainedInjuries(TeamStanding other)
        {
            return CompareInt(SustainedInjuries, other.SustainedInjuries, Played, other.Played);
        }

        public int CompareInflictedKO(TeamStanding other)
        {
            return CompareInt(InflictedKO, other.InflictedKO, Played, other.Played);
        }

        public int CompareSustainedKO(TeamStanding other)
        {
            return CompareInt(SustainedKO, other.SustainedKO, Played, other.Played);
        }

        public int CompareKills(TeamStanding other)
        {
            return CompareInt(Kills, other.Kills, Played, other.Played);
        }

        public int CompareMetersRunning(TeamStanding other)
        {
            return CompareInt(MetersRunning, other.MetersRunning, Played, other.Played);
        }

        public int CompareMetersPassing(TeamStanding other)
        {
            return CompareInt(MetersPassing, other.MetersPassing, Played, other.Played);
        }

        public int ComparePasses(TeamStanding other)
        {
            return CompareInt(Passes, other.Passes, Played, other.Played);
        }

        public int CompareCatches(TeamStanding other)
        {
            return CompareInt(Catches, other.Catches, Played, other.Played);
        }

        public int CompareDeaths(TeamStanding other)
        {
            return CompareInt(Deaths, other.Deaths, Played, other.Played);
        }

        public int CompareInterceptions(TeamStanding other)
        {
            return CompareInt(Interceptions, other.Interceptions, Played, other.Played);
        }

        public int CompareExpulsions(TeamStanding other)
        {
            return CompareInt(Expulsions, other.Expulsions, Played, other.Played);
        }

        public int ComparePossession(TeamStanding other)
        {
            return CompareInt(Possession, other.Possession, Played, other.Played);
        }

        public int CompareCashEarned(TeamStanding other)
        {
            return CompareInt(CashEarned, other.CashEarned, Played, other.Played);
        }

        /// <summary>
        /// Luck and RelativeLuck use the double helper, so the values must be exactly equal before
        /// games played decides.
        /// </summary>
        public int CompareLuck(TeamStanding other)
        {
            return CompareDouble(Luck, other.Luck, Played, other.Played);
        }

        public int CompareRelativeLuck(TeamStanding other)
        {
            return CompareDouble(RelativeLuck, other.RelativeLuck, Played, other.Played);
        }

        public int CompareBestAdversityWin(TeamStanding other)
        {
            return CompareDouble(BestAdversityWin, other.BestAdversityWin, Played, other.Played);
        }

        /// <summary>
        /// Starts at 99999. Because CompareBestAdversityWin puts higher values first, a row that
        /// was never assigned a value ranks above any row with a smaller assigned value.
        /// </summary>
        public double BestAdversityWin { get; set; } = 99999;
    }
}
