/*
 * Report output options: PNG or HTML rendering, and themes with display descriptions.
 */
using System.ComponentModel;

namespace BB2Replayer
{
    public enum ReportRenderTypes
    {
        PNG,
        HTML
    }

    public enum ReportThemes
    {
        [Description("Default")]
        Default,
        [Description("White on Transparent")]
        BlendWhite
    }
}
