using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay.Types;

#nullable enable

namespace BB2Replayer.Replay.EventEntries {
    /// <summary>
    /// Wraps a player making a block, blitz block, multiple block or foul, with flags for a skill
    /// that can affect the armour or injury roll.
    /// </summary>
    public class BlockPlayerInstance {
        public BlockPlayerInstance(PlayerParser player, BoardActionType type) {
            // Throws on a null player, so PlayerParser is never null after construction.
            this.PlayerParser = player ?? throw new System.Exception("BlockPlayerInstance initialized without valid PlayerParser object");
            // Any other action type throws, so an instance only exists for these four types.
            if (type == BoardActionType.Block || type == BoardActionType.BlitzBlock || type == BoardActionType.Foul ||
                type == BoardActionType.MultipleBlock) {
                if (type != BoardActionType.Foul && this.PlayerParser.Player.GetLastPlayerMatch().HasSkill(Database.Types.SkillType.MightyBlow)) {
                    this.MightyBlowSkill = true;
                    // Mighty Blow is ignored for fouls, so only Dirty Player can set the flag
                    // there.
                    return;
                }
                // However, if this is a Foul event, then setting MightyBlowSkill to true shouldn't depend on the Mighty Blow skill, but on the Dirty player skill:
                if (type == BoardActionType.Foul && this.PlayerParser.Player.GetLastPlayerMatch().HasSkill(Database.Types.SkillType.DirtyPlayer)) {
                    this.MightyBlowSkill = true;
                    return;
                }
            } else {
                throw new System.Exception("Unexpected BoardActionType " + type + " for BlockPlayerInstance");
            }
        }

        public PlayerParser PlayerParser { get; set; }
        // True if the blocking player has Mighty Blow, or the fouling player has Dirty Player.
        public bool MightyBlowSkill { get; set; } = false;
        public bool MightyBlowUsedArmour { get; set; } = false;
        public bool MightyBlowUsedInjury { get; set; } = false;
    }
}
