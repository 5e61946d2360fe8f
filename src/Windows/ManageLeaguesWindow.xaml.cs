/*
 * Lists the leagues the connection reports as available, one check box each, and turns each tick
 * or untick into a subscription change in the settings. The Checked and Unchecked events both
 * route to one handler. That handler reads the box state, updates the settings, writes a log line
 * and rebuilds the database manager's league list. SetLogger must be called before the user
 * toggles a box, because the handler logs through that field.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BB2Replayer.UI;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// One check box per league the server offered on the last synchronize, ticked while the
    /// league is subscribed.
    /// </summary>
    public partial class ManageLeaguesWindow : Window
    {
        private Logger logger;

        public ManageLeaguesWindow()
        {
            this.InitializeComponent();

            App app = Application.Current as App;
            foreach (KeyValuePair<int, string> league in app.Connection.AvailableLeagues)
            {
                CheckBox box = new CheckBox
                {
                    Content = league.Value,
                    Tag = league.Key,
                    IsChecked = app.Settings.Current.LeagueSubscriptions.Contains(league.Key),
                    Margin = new Thickness(0, 0, 0, 2)
                };
                // The handlers are attached after IsChecked has been set in the initializer, so
                // filling the list from the saved subscriptions raises no event and subscribes
                // nothing a second time.
                box.Checked += League_Checked;
                box.Unchecked += League_Checked;
                LeaguesPanel.Children.Add(box);
            }
        }

        public void SetLogger(Logger loggerParam)
        {
            logger = loggerParam;
        }

        private void League_Checked(object sender, RoutedEventArgs e)
        {
            App app = Application.Current as App;
            CheckBox box = sender as CheckBox;
            // Tag holds the boxed int league key set in the constructor, so the cast unboxes it
            // and gives back the id.
            int id = (int)box.Tag;
            if (box.IsChecked == true)
            {
                app.Settings.SubscribeLeague(id);
                // SubscribeLeague leaves the saving to its caller.
                app.Settings.Save();
            }
            else
            {
                app.Settings.UnsubscribeLeague(id);
            }
            logger.Log((box.IsChecked == true ? "Subscribed to league " : "Unsubscribed from league ") + box.Content);
            app.DatabaseManager.PopulateObservableLeagues();
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
