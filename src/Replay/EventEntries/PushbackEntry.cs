/*
 * Records a pushback: the pushed player, its from and to squares (defaulting to (0, 0)) and the
 * target player.
 */
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Utils;

namespace BB2Replayer.Replay.EventEntries {
    public class PushbackEntry {
        public PlayerParser PushedPlayer { get; set; }
        public Vec2i FromCell { get; set; } = new Vec2i(0, 0);
        public Vec2i ToCell { get; set; } = new Vec2i(0, 0);
        public PlayerParser TargetPlayer { get; set; }
    }
}
