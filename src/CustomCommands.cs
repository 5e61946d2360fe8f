using System.Windows.Input;

namespace BB2Replayer {
    /// <summary>
    /// The routed commands that the root MainWindow.xaml binds as local:CustomCommands.X. Each one
    /// only names the command; the window's CommandBindings decide what it does and when it can run.
    /// </summary>
    public static class CustomCommands {
        public static readonly RoutedUICommand Open = new RoutedUICommand("Open", "Open", typeof(CustomCommands));
        public static readonly RoutedUICommand Convert = new RoutedUICommand("Convert", "Convert", typeof(CustomCommands));
        public static readonly RoutedUICommand Import = new RoutedUICommand("Import", "Import", typeof(CustomCommands));
        public static readonly RoutedUICommand Sync = new RoutedUICommand("Sync", "Sync", typeof(CustomCommands));
        public static readonly RoutedUICommand ShowSettings = new RoutedUICommand("ShowSettings", "ShowSettings", typeof(CustomCommands));
        public static readonly RoutedUICommand Exit = new RoutedUICommand("Exit", "Exit", typeof(CustomCommands));
        public static readonly RoutedUICommand ShowLog = new RoutedUICommand("ShowLog", "ShowLog", typeof(CustomCommands));
        public static readonly RoutedUICommand GetReportUrl = new RoutedUICommand("GetReportUrl", "GetReportUrl", typeof(CustomCommands));
        public static readonly RoutedUICommand About = new RoutedUICommand("About", "About", typeof(CustomCommands));
    }
}
