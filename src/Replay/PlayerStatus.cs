namespace BB2Replayer.Replay
{
    /// <summary>
    /// A player's state on the pitch at an event. Standing is 0, the state before any recorded
    /// change.
    /// </summary>
    public enum PlayerStatus
    {
        Standing,
        Prone,
        Stunned,
        Stupid
    }
}
