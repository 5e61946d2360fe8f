/*
 * Enumerates the kinds of report, each with display text in a Description attribute; Unknown comes
 * first, so it is value 0 and the default.
 */
using BB2Replayer.Database.Reports;
using System.ComponentModel;

namespace BB2Replayer.Database
{
    public enum ReportType
    {
        [Description("Unknown")]
        Unknown,
        [Description("Standings")]
        Standings,
        [Description("Matches")]
        Matches,
        [Description("Team Hall of Fame")]
        TeamHallOfFame,
        [Description("Player Hall of Fame")]
        PlayerHallOfFame,
        [Description("Match")]
        Match,
        [Description("Graveyard")]
        Graveyard,
        [Description("Team Standing")]
        Team
    }
}
