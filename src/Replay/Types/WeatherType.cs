using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The weather, valued by its 2D6 sum (2-12): every sum from 4 to 10 is nice weather.
    /// </summary>
    public enum WeatherType
    {
        [Label("Sweltering Heat")]
        SwelteringHeat = 2,
        [Label("Very Sunny")]
        VerySunny = 3,
        [Label("Nice")]
        Nice4 = 4,
        [Label("Nice")]
        Nice5 = 5,
        [Label("Nice")]
        Nice6 = 6,
        [Label("Nice")]
        Nice7 = 7,
        [Label("Nice")]
        Nice8 = 8,
        [Label("Nice")]
        Nice9 = 9,
        [Label("Nice")]
        Nice10 = 10,
        [Label("Pouring Rain")]
        PouringRain = 11,
        [Label("Blizzard")]
        Blizzard = 12
    }
}
