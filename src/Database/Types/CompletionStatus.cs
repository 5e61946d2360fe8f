/*
 * Lists how a match ended: Completed is 0, Conceded 1, Disconnected 2, and AdminResult is fixed at
 * 8825.
 */
using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Database.Types
{
    public enum CompletionStatus
    {
        [Label("Completed")]
        Completed = 0,
        [Label("Conceded")]
        Conceded,
        [Label("Disconnected")]
        Disconnected,
        [Label("Admin result")]
        AdminResult = 8825
    }
}
