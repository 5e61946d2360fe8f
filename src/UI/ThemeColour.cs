namespace BB2Replayer.UI
{
    /// <summary>
    /// The colours of a Theme. Each name is a key of Theme.Colors and the name of its property.
    /// </summary>
    public enum ThemeColour
    {
        Foreground,
        ForegroundInactive,
        Background,
        Highlight,
        HighlightShade,
        ControlForeground,
        ControlBackground,
        ControlHighlight,
        ControlHighlight2,
        Border,
        Fail,
        HomeTeam,
        AwayTeam,
        PositiveNumber,
        NegativeNumber
    }
}
