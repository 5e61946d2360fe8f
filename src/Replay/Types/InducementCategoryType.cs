using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The InducementCategory of inducement and mercenary events. The code gives no numbers, so
    /// the members are numbered in declaration order from 0.
    /// </summary>
    public enum InducementCategoryType
    {
        Mercenaries,
        [Label("Mercenary Star Player")]
        MercenaryOneStarPlayer,
        [Label("Mercenary Save")]
        MercenarySave,
        [Label("Bloodweiser Babe")]
        BloodweiserBabe,
        Journeyman
    }
}
