/*
 * Holds one row of a match listing: round, team names, scores and completion status, with no
 * serialization. Notes turns the status into a bracketed tag, or an empty string for other
 * statuses. CompareTo orders rows by round, highest first.
 */
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.Types;
using BB2Replayer.Utils;

namespace BB2Replayer.Database.Reports
{
    public class MatchStanding
    {

        public MatchStanding(string _Id)
        {
            Id = _Id;
        }

        public string Id { get; set; }
        /// <summary>
        /// -1 marks a row with no round; descending order places it after every row with round 0 or
        /// above.
        /// </summary>
        public int Round { get; set; } = -1;
        public string HomeTeam { get; set; }
        public string AwayTeam { get; set; }
        public int HomeScore { get; set; }
        public int AwayScore { get; set; }
        public CompletionStatus CompletionStatus { get; set; }

        public string Notes
        {
            get
            {
                switch (CompletionStatus)
                {
                    case CompletionStatus.Conceded:
                        return "[conceded]";
                    case CompletionStatus.Disconnected:
                        return "[disconnect]";
                    case CompletionStatus.AdminResult:
                        return "[admin]";
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// The order is descending: round 5 against round 3 returns -1, so round 5 sorts first.
        /// Equal rounds return 0, leaving their order to the sort.
        /// </summary>
        public int CompareTo(MatchStanding other)
        {
            if (Round > other.Round)
            {
                return -1;
            }
            if (Round < other.Round)
            {
                return 1;
            }
            return 0;
        }
    }
}
