/*
 * Shows an about dialog whose constructor builds version, build and credit strings, then makes the
 * window its own data context so the XAML bindings read these properties. Command handlers close
 * the window, and the two navigate handlers pass a link or a mailto address to Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BB2Replayer.Properties;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Navigation;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Like the other text properties, this is set only in the constructor, before DataContext
        /// is assigned, and raises no change notification, so bindings read it once.
        /// </summary>
        public string Version { get; private set; }

        public string Build { get; private set; }

        public string Description { get; private set; }

        public string Header { get; private set; } = "BB2 Replayer";

        public string Contact { get; private set; } = "support@league-tool.example";

        public string Web { get; private set; } = "http://www.league-tool.example";

        public AboutWindow()
        {
            this.InitializeComponent();

            string date = Properties.Resources.BuildDate;
            // Removes line breaks from the resource text so the Build label stays on a single
            // line.
            date = date.Replace(Environment.NewLine, "");

            Build = "Build: " + date;

            string version = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;

            Version = "Version: " + version.Substring(0, version.LastIndexOf('.'));

            Description = "Copyright 2016-" + DateTime.Now.Year + " Alex Sample." + Environment.NewLine + "All rights reserved." + Environment.NewLine + Environment.NewLine;
            Description += "Thanks to Chris Example for adding some performance" + Environment.NewLine;
            Description += "enhancements for processing larger leagues and" + Environment.NewLine;
            Description += "the ability to shutdown gracefully in the middle" + Environment.NewLine;
            Description += "of processing a large number of replays." + Environment.NewLine;

            // Assigned last so that bindings resolve against properties that are already filled.
            DataContext = this;
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Setting Handled after starting the process stops the Hyperlink from also navigating
            // by itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Contact_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Builds a mailto URI from Contact, so the address opens in whatever Process.Start
            // resolves mailto to.
            Process.Start(new ProcessStartInfo("mailto:" + Contact));
            e.Handled = true;
        }
    }
}
