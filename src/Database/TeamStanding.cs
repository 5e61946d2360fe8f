/*
 * Holds a team's league record and points, and provides two comparisons for ordering teams in
 * descending order, one for the league table and one for touchdowns scored.
 */
namespace BB2Replayer.Database
{
    public class TeamStanding
    {
        public TeamStanding(string _team) {
            Team = _team;
        }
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
        /// This is set by the caller like the other totals; nothing here derives it from TDF and
        /// TDA.
        /// </summary>
        public int TDiff { get; set; }

        public int Points { get; set; }

        /// <summary>
        /// Orders by Points, then TDiff, then TDA, each higher first, then fewer Played first; for
        /// example, two teams tied on 10 points and +3 fall back to TDA.
        /// </summary>
        public int CompareTo(TeamStanding other) {
            if (Points > other.Points) return -1;
            if (Points < other.Points) return 1;
            if (TDiff > other.TDiff) return -1;
            if (TDiff < other.TDiff) return 1;
            if (TDA > other.TDA) return -1;
            if (TDA < other.TDA) return 1;
            if (Played > other.Played) return 1;
            if (Played < other.Played) return -1;
            return 0;
        }

        /// <summary>
        /// Orders by TDF, higher first, and breaks ties with TDiff, higher first; returns 0 when
        /// both match.
        /// </summary>
        public int CompareTD(TeamStanding other) {
            if (TDF > other.TDF) return -1;
            if (TDF < other.TDF) return 1;
            if (TDiff > other.TDiff) return -1;
            if (TDiff < other.TDiff) return 1;
            return 0;
        }
    }
}
