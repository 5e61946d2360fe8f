namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The RiotType of a Riot kick-off: 0 moves the turn marker forward one turn and 1 moves it
    /// back, as EventKickOffTable.EventMessage reads them.
    /// </summary>
    public enum RiotTypes
    {
        HALF = 0,
        TURN_LOSS = 1
    }
}
