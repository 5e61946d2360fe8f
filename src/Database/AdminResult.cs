/*
 * Holds one match's result as set by an admin, together with its lobby, league, competition and
 * round ids. String fields start as "ERROR" so that a missing value shows up plainly.
 */
using BB2Replayer.Database.Types;

namespace BB2Replayer.Database {
    class AdminResult {
        public string MatchId { get; set; } = "ERROR";
        public string MatchName { get; set; } = "ERROR";
        public int HomeLobbyId { get; set; }
        public int AwayLobbyId { get; set; }
        public string MatchFinished { get; set; } = "ERROR";
        public int LeagueId { get; set; }
        public int CompetitionId { get; set; }
        public int RoundId { get; set; }
        /// <summary>
        /// Makes Newtonsoft.Json write Result as its enum member name rather than its number, and
        /// read that name back.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AdminResults Result { get; set; } = AdminResults.Draw;
        public static readonly string AdminResultExtension = ".bb2r_admin_result";
    }
}
