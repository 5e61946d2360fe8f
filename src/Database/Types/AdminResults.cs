/*
 * Lists the match outcomes an administrator can record, each with display text; None is value 0
 * and the default.
 */
using System.ComponentModel;

namespace BB2Replayer.Database.Types
{
    public enum AdminResults
    {
        [Description("None")]
        None,
        [Description("Home team wins")]
        HomeWin,
        [Description("Away team wins")]
        AwayWin,
        [Description("Draw")]
        Draw,
        [Description("Deleted")]
        Deleted
    }
}
