using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Database.Types
{
    /// <summary>
    /// Replays store the game's own race code (IdRace), cast to this enum. No code names a race,
    /// so only 0, the value of a team read without IdRace, is a member. Other codes still cast
    /// without error; they are logged as undefined and their label is the number.
    /// </summary>
    public enum RaceType
    {
        [Label("Unknown")]
        Unknown = 0
    }
}
