namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// A block die face as listed in a block roll's dice. The code gives no numbers, so the
    /// faces are numbered in declaration order from 0.
    /// </summary>
    public enum BlockDiceType
    {
        Skull,
        BD,
        Push,
        Stumble,
        Pow
    }
}
