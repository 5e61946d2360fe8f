namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The NextTurnType codes of an end-turn event that MatchState tells apart. EventEndTurn
    /// gives 0 (a new turn) and 1 (the end of the half), 2 ends the match and 4 goes to
    /// penalties; DROP is taken to be 3, the one code the parser accepts and the text does not
    /// name.
    /// </summary>
    public enum TurnType
    {
        STANDARD = 0,
        HALF = 1,
        DROP = 3
    }
}
