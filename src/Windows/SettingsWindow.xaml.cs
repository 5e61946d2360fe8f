/*
 * Edits a staging copy of the application settings. The constructor copies the current settings
 * into Staging, which is the DataContext, and app.Settings.Current changes only when OK, Apply,
 * Yes on close, or OK before theme editing assigns Staging to it. Comparing Staging with Current
 * drives whether Apply is enabled and whether unsaved-change prompts appear. Every path that
 * applies settings calls the logger, so SetLogger must run first.
 */
using BB2Replayer.UI;
using BB2Replayer.Storage;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace BB2Replayer.Windows
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Null until SetLogger is called.
        /// </summary>
        private Logger logger;

        private SettingsObject Staging { get; set; } = new SettingsObject();

        /// <summary>
        /// True while the scroll viewer sits at the bottom, so that growing content keeps it pinned
        /// there.
        /// </summary>
        private bool AutoScroll = true;

        public SettingsWindow()
        {
            InitializeComponent();

            App app = Application.Current as App;
            Staging.Set(app.Settings.Current);
            DataContext = Staging;
        }

        public void SetLogger(Logger loggerParam)
        {
            if (logger != loggerParam)
            {
                logger = loggerParam;
            }
        }

        #region Window Event Handlers

        /// <summary>
        /// A scroll with no change in extent comes from the user, so it decides AutoScroll by
        /// whether the offset is at the bottom. Growth in extent while AutoScroll is true scrolls
        /// to the end.
        /// </summary>
        private void _scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            if (e.ExtentHeightChange == 0)
            {
                if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    AutoScroll = true;
                }
                else
                {
                    AutoScroll = false;
                }
            }

            if(AutoScroll && e.ExtentHeightChange != 0)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.ExtentHeight);
            }
        }

        private void ClickDataDirSelect(object sender, RoutedEventArgs e)
        {
            // Opens at the staged data directory. Cancelling leaves it unchanged, and a choice
            // only updates the staged copy.
            System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog
            {
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = Staging.DataDir
            };
            if (System.Windows.Forms.DialogResult.OK == fd.ShowDialog())
            {
                Staging.DataDir = fd.SelectedPath;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            App app = Application.Current as App;
            // Prompts only when the staged values differ from the current ones. Cancel sets
            // e.Cancel so the window stays open.
            if (!Staging.Equals(app.Settings.Current))
            {
                MessageBoxResult result = MessageBox.Show("There are unsaved changes to settings, do you wish to save them before closing?", "Unsaved changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        logger.SetStatusBusy("Applying settings...", true, true);
                        app.Settings.Current = Staging;
                        logger.SetStatusReady("");
                        // Don't cancel the window closing
                        break;
                    case MessageBoxResult.No:
                        // Don't cancel the window closing
                        break;
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
        }

        private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void OKCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OKCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            App app = Application.Current as App;
            logger.SetStatusBusy("Applying settings...", true, true);
            app.Settings.Current = Staging;
            logger.SetStatusReady("");
            Close();
        }

        private void ApplyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            App app = Application.Current as App;
            // Apply is disabled while nothing differs from the current settings.
            if (Staging.Equals(app.Settings.Current))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        private void ApplyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            App app = Application.Current as App;
            logger.SetStatusBusy("Applying settings...", true, true);
            app.Settings.Current = Staging;
            logger.SetStatusReady("");
        }

        private void CancelCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CancelCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            App app = Application.Current as App;
            // Resetting Staging before Close makes the Closing handler find no difference, so it
            // does not prompt.
            Staging.Set(app.Settings.Current);
            Close();
        }

        private void EditThemes_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            App app = Application.Current as App;
            if (!Staging.Equals(app.Settings.Current))
            {
                // Unsaved settings must be applied before themes can be edited; Cancel aborts
                // without opening the editor.
                MessageBoxResult result = MessageBox.Show("Settings must be saved before editing themes, do you wish to save them now?", "Unsaved changes", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.OK:
                        logger.SetStatusBusy("Applying settings...", true, true);
                        app.Settings.Current = Staging;
                        logger.SetStatusReady("");
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                }
            }
            ThemeEditorWindow editor = new ThemeEditorWindow(logger)
            {
                Owner = this
            };
            editor.ShowDialog();
            // Re-staging after the modal editor closes brings Staging back in line with whatever
            // Current now holds.
            Staging.Set(app.Settings.Current);
        }

        #endregion
    }
}
