/*
 * Declares three routed commands for the match windows; each first argument is the menu text.
 * These are separate instances from CustomCommands.Exit and ShowLog, so a binding for one does not
 * handle the other.
 */
using System.Windows.Input;

namespace BB2Replayer.UI
{
    /// <summary>
    /// Commands shared by the match windows.
    /// </summary>
    public static class Commands
    {
        public static readonly RoutedUICommand Exit = new RoutedUICommand("Exit", "Exit", typeof(Commands));
        public static readonly RoutedUICommand ShowLog = new RoutedUICommand("Log", "ShowLog", typeof(Commands));
        public static readonly RoutedUICommand ShowDiceLuck = new RoutedUICommand("Dice luck", "ShowDiceLuck", typeof(Commands));
    }
}
