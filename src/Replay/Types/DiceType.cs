namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The kind of dice behind a luck event. None is 0, a luck event whose dice were never set;
    /// the others follow in declaration order.
    /// </summary>
    public enum DiceType
    {
        None = 0,
        D3,
        D6,
        D68,
        Block
    }
}
