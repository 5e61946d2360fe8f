/*
 * Shows a logger's entries in a list view and filters them by an errors-only check box and by
 * case-insensitive search text. SetLogger binds the list to the logger's Entries and installs
 * LogFilter on the list's default collection view, and the collection-changed handler puts the
 * filter back if that view has none. Changing the check box or the search text refreshes the view
 * and tries to keep a selected entry visible. Keyboard shortcuts toggle the filter, focus or clear
 * the search, and copy the selected entries, and the save command writes the logger's dump to a
 * file.
 */
using BB2Replayer.UI;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : Window
    {
        /// <summary>
        /// Set only through SetLogger, so it stays null until that is called.
        /// </summary>
        public Logger Logger { get; private set; }
        public LogWindow()
        {
            this.InitializeComponent();
            ((INotifyCollectionChanged)LogListView.Items).CollectionChanged += LogListView_CollectionChanged;
            // Lets bindings in the window's markup reach the window's own properties, such as
            // Logger.
            this.DataContext = this;
        }

        private void LogListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var viewSource = (CollectionView)CollectionViewSource.GetDefaultView(LogListView.ItemsSource);
            // Runs on every change to the shown items and assigns LogFilter only when the view has
            // no filter, so it is not reassigned on each change.
            if (viewSource.Filter == null)
                viewSource.Filter = LogFilter;
        }

        public void SetLogger(Logger loggerParam)
        {
            // Passing the current logger again does nothing, so the item source and filter are
            // left as they are.
            if (loggerParam != Logger)
            {
                Logger = loggerParam;
                LogListView.ItemsSource = Logger.Entries;
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
                {
                    ((CollectionView)CollectionViewSource.GetDefaultView(LogListView.ItemsSource)).Filter = LogFilter;
                }));
            }
        }

        /// <summary>
        /// An entry passes if the errors-only box is unchecked or the entry is an error, and then
        /// if the search box is empty or its text appears anywhere in the entry's Text, ignoring
        /// case; for example, "warn" matches "WARNING: disk".
        /// </summary>
        private bool LogFilter(object item)
        {
            var logEntry = item as LogEntry;
            if (ErrorsOnlyBox.IsChecked == true
                && logEntry.Type != LogEntryType.Error)
                return false;
            if (string.IsNullOrEmpty(LogSearchBox.Text))
                return true;
            return logEntry.Text.IndexOf(LogSearchBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void ErrorsOnlyBox_Checked(object sender, RoutedEventArgs e)
        {
            // Keeps the selected entry's Id, or 0 if nothing is selected, because the refresh can
            // drop a selection that the filter now hides.
            int id = (LogListView.SelectedItem as LogEntry)?.Id ?? 0;
            CollectionViewSource.GetDefaultView(LogListView.ItemsSource).Refresh();
            LogListView.ScrollIntoView(LogListView.SelectedItem);
            // If the refresh cleared the selection, this walks the view in order until it reaches
            // the first Id at or above the kept one, then selects that entry or the one before it,
            // whichever Id is closer. With a kept Id of 7 and visible Ids 3, 5, 9, the distances
            // are 2 and 2, so 5 wins because ties go to the earlier entry. If no Id reaches 7,
            // nothing is selected.
            if (LogListView.SelectedIndex<0 && LogListView.Items.Count>0)
            {
                LogEntry lastEntry = null;
                foreach (var item in CollectionViewSource.GetDefaultView(LogListView.ItemsSource))
                {
                    var entry = item as LogEntry;
                    if (id<=entry.Id)
                    {
                        if (lastEntry==null)
                            LogListView.SelectedItem = item;
                        else if (Math.Abs(id-lastEntry.Id)>Math.Abs(id-entry.Id))
                            LogListView.SelectedItem = item;
                        else
                            LogListView.SelectedItem = lastEntry;
                        return;
                    }
                    lastEntry = entry;
                }
            }
        }

        private void LogSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reapplies LogFilter after each edit, then returns focus and scrolling to the
            // selected row.
            CollectionViewSource.GetDefaultView(LogListView.ItemsSource).Refresh();
            (LogListView.ItemContainerGenerator.ContainerFromIndex(LogListView.SelectedIndex) as ListViewItem)?.Focus();
            LogListView.ScrollIntoView(LogListView.SelectedItem);
        }

        private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveLogCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SaveLogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Title = "Save log as...",
                FileName = "log.txt"
            };
            if (dialog.ShowDialog() == true)
            {
                // Writes the logger's dump to the chosen path and replaces any file already there.
                File.WriteAllText(dialog.FileName, Logger.GetEntriesStringDump());
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the last item current and scrolls to it, so the end of the log is in view when
            // the window opens.
            LogListView.Items.MoveCurrentToLast();
            LogListView.ScrollIntoView(LogListView.Items.CurrentItem);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);
            //LeftShift, RightShift, LeftCtrl, RightCtrl, LeftAlt, RightAlt, LWin, RWin
            if (key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftCtrl || key == Key.RightCtrl
                || key == Key.LeftAlt || key == Key.RightAlt
                || key == Key.LWin || key == Key.RWin)
                return;
            // Escape is handled only when there is search text to clear; with an empty box the key
            // falls through unhandled.
            if (key == Key.Escape && !string.IsNullOrEmpty(LogSearchBox.Text))
            {
                e.Handled = true;
                LogSearchBox.Text = "";
                (LogListView.ItemContainerGenerator.ContainerFromIndex(LogListView.SelectedIndex) as ListViewItem)?.Focus();
                return;
            }
            else if (key==Key.E && ((Keyboard.Modifiers & ModifierKeys.Alt) != 0 || (Keyboard.Modifiers & ModifierKeys.Control) != 0))
            {
                e.Handled = true;
                ErrorsOnlyBox.IsChecked = !ErrorsOnlyBox.IsChecked;
                return;
            }
            // F2, Ctrl+K, Ctrl+L and Ctrl+F move focus to the search box and select its text, so
            // typing replaces the old query.
            if (key == Key.F2 || ((key == Key.K || key == Key.L || key == Key.F) && (Keyboard.Modifiers & ModifierKeys.Control)!=0))
            {
                e.Handled = true;
                Keyboard.Focus(LogSearchBox);
                LogSearchBox.SelectAll();
                return;
            }
            if (key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                e.Handled = true;
                StringBuilder builder = new StringBuilder();

                // Builds clipboard text from the selected entries' Text, with a line break after
                // each one.
                foreach (var item in LogListView.SelectedItems)
                {
                    var entry = item as LogEntry;
                    builder.AppendLine(entry.Text);
                }

                Clipboard.SetText(builder.ToString());
            }
        }

        private void LogSearchBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// ContainerFromIndex returns null when the row has no generated container, and the null
        /// check then skips the focus call.
        /// </summary>
        private void LogListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (LogListView.ItemContainerGenerator.ContainerFromIndex(LogListView.SelectedIndex) as ListViewItem)?.Focus();
        }
    }
}
