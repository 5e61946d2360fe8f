namespace BB2Replayer.Replay.EventEntries
{
    /// <summary>
    /// The kind of an EventEntry, set by each subclass. It is never read from a replay file or
    /// stored, so the members are numbered in declaration order from 0.
    /// </summary>
    public enum EventType
    {
        BoardAction,
        KickOffChoice,
        KickOffTable,
        KickOffEventCancelled,
        EndTurn,
        Setup,
        ApplyInducements,
        AddInducement,
        RemoveInducement,
        AddMercenary,
        RemoveMercenary,
        AddInducementSkill,
        CoachChoice,
        SpecialAction,
        DumpOff,
        PenaltyShots,
        GameFinished
    }
}
