/*
 * Lists luck categories numbered from Total = 1 upward, so no member is 0; only Ball and KickOff
 * carry Labels.
 */
using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Database.Types
{
    public enum LuckType
    {
        Total = 1,
        Move,
        Block,
        Armour,
        Injury,
        Casualty,
        [Label("Ball Handling")]
        Ball,
        [Label("Kick-off")]
        KickOff,
        Misc
    }
}
