namespace BB2Replayer.Database.Types
{
    /// <summary>
    /// Home is 0 and Away is 1: Match sizes and indexes its team arrays by these values.
    /// </summary>
    public enum TeamType
    {
        Home = 0,
        Away = 1
    }
}
