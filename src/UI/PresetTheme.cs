using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.UI
{
    /// <summary>
    /// The built-in themes. Each member name is also the theme's name in the settings.
    /// </summary>
    public enum PresetTheme
    {
        [Label("Dark")]
        Dark,
        [Label("Light")]
        Light
    }
}
