/*
 * Hosts the main browsing window: it binds list views to collections owned by the application's
 * DatabaseManager and walks the user down a chain of selections, where choosing a league requests
 * that league's competitions, choosing a competition requests its standings, and choosing a
 * standing with a team requests that team's info. Whenever a list's items change, its first row is
 * selected automatically if nothing is selected, and its columns are refitted to their content.
 * Column header clicks sort a list by one property at a time, and two dictionaries keyed by
 * ListView remember the sorted header and its arrow adorner. Commands open auxiliary windows,
 * import and convert replay files, and synchronise with a server. The Logger's busy and ready
 * status is shared across all of this: commands routed through StatusReady_CanExecute are disabled
 * while it is busy, and closing the window while busy asks for confirmation.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BB2Replayer.Database;
using System.Collections.Specialized;
using System.ComponentModel;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using BB2Replayer.Database.Reports;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Windows;
using System.Collections.Generic;

namespace BB2Replayer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared logger whose busy and ready status gates commands and closing, and whose entry
        /// dump is attached to saved exception logs.
        /// </summary>
        public UI.Logger Logger { get; private set; }

        /// <summary>
        /// These hold the same collection instances the DatabaseManager fills, so repopulating them
        /// there updates the bound lists. The window raises no property change notification, so
        /// bindings will not notice a new collection assigned to these properties later.
        /// </summary>
        public ObservableCollection<League> Leagues { get; set; }
        public ObservableCollection<Competition> Competitions { get; set; }
        public ObservableCollection<Database.Reports.TeamStanding> Standings { get; set; }
        public ObservableCollection<MatchStanding> Matches { get; set; }
        public ObservableCollection<PlayerStatus> TeamInfo { get; set; }

        /// <summary>
        /// Maps each ListView to the header it is currently sorted by. A list has no entry until
        /// its first header click.
        /// </summary>
        private Dictionary<ListView, GridViewColumnHeader> sortColumns
            = new Dictionary<ListView, GridViewColumnHeader>();
        /// <summary>
        /// Maps each ListView to the arrow adorner shown on its sorted header, and is kept in step
        /// with sortColumns by ColumnHeader_Click.
        /// </summary>
        private Dictionary<ListView, SortAdorner> sortAdorners
            = new Dictionary<ListView, SortAdorner>();

        /// <summary>
        /// Stays true while the user keeps the scroll viewer at the bottom, so new content keeps
        /// scrolling into view.
        /// </summary>
        private bool AutoScroll = true;

        public MainWindow(UI.Logger _logger)
        {
            InitializeComponent();

            // The build date resource can carry line breaks, which are stripped so the title stays
            // on one line.
            var dateStr = Properties.Resources.BuildDate;
            dateStr = dateStr.Replace(Environment.NewLine, "");
            String verStr = FileUtils.GetBB2ReplayerVersionString();
            verStr = verStr.Substring(0, verStr.LastIndexOf('.'));
            String title = "BB2 Replayer " + verStr + " [Build: " + dateStr + "] ";

            Title = title;
            Logger = _logger;
            Logger.Log("MainWindow created...");

            // Makes XAML bindings resolve against this window's properties, such as Leagues and
            // Standings.
            DataContext = this;

            // The database manager lives on the App instance, and every collection below comes
            // from it.
            var app = Application.Current as App;
            Leagues = app.DatabaseManager.ObservableLeagues;
            Competitions = app.DatabaseManager.ObservableCompetitions;
            Standings = app.DatabaseManager.ObservableStandings;
            Matches = app.DatabaseManager.ObservableMatches;
            TeamInfo = app.DatabaseManager.ObservableTeamInfo;
        }

        /// <summary>
        /// Subscribes on Loaded because GetVisualChildren walks the visual tree, which is only
        /// complete once the window is loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Handle the Collection has changed events for all ListViews
            var listViews = UiUtils.GetVisualChildren<ListView>(this);
            // ItemCollection implements INotifyCollectionChanged, so one handler serves every list
            // view found.
            foreach (var l in listViews)
            {
                ((INotifyCollectionChanged)l.Items).CollectionChanged += ListView_CollectionChanged;
            }
        }

        public void Redraw()
        {
            // Redraw all sort adorners, e.g. after language change
            foreach (var s in sortAdorners)
            {
                s.Value.Redraw();
            }
        }

        /// <summary>
        /// Refits every column of the list's GridView to its current content. The view must be a
        /// GridView; any other view leaves gView null and the loop throws.
        /// </summary>
        private void ResizeColumns(ListView listView)
        {
            var gView = listView.View as GridView;
            foreach (var c in gView.Columns)
            {
                // automatically adjust column size to new content
                // by first setting column width to 0, and then setting it NaN
                // (NaN is only accepted after 0!?
                c.Width = 0;
                // NaN means auto width. Setting NaN when the width is already NaN is not a change
                // and triggers no re-measure, so passing through 0 first forces the column to be
                // measured again.
                c.Width = Double.NaN;
            }
        }

        /// <summary>
        /// The event only supplies the ItemCollection, so the owning ListView is found by comparing
        /// each list's Items reference with the sender.
        /// </summary>
        private void ListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Find the ListView, and set selection to first index if possible
            ListView listView = null;
            var collection = sender as ItemCollection;
            var listViews = UiUtils.GetVisualChildren<ListView>(this);
            foreach (var l in listViews)
            {
                if (collection == l.Items)
                {
                    listView = l;
                    break;
                }
            }

            // Reaching this point means the changed collection belongs to no list view in this
            // window's visual tree.
            if (listView == null)
            {
                UiUtils.ErrorMessage(Logger, "Failed to find parent listView of collection changed event");
                return;
            }

            // Auto-selects the first row only for non-remove changes on a non-empty list with no
            // current selection. For example, when a league's competitions are reloaded with three
            // entries and nothing is selected, index 0 is chosen. Removals are skipped so that
            // clearing items does not reselect.
            if (e.Action != NotifyCollectionChangedAction.Remove && collection.Count > 0 &&
            listView.SelectedIndex < 0)
            {
                listView.SelectedIndex = 0;
            }

            // Columns are refitted after every kind of change, including removals, so widths track
            // the remaining content.
            ResizeColumns(listView);
        }

        /// <summary>
        /// The handler is attached on the ListView, so the sender is the list, while the clicked
        /// header arrives as the original source. The header text is turned into the item property
        /// name used by the SortDescription.
        /// </summary>
        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            var list = sender as ListView;
            var header = e.OriginalSource as GridViewColumnHeader;

            // Headers without text are ignored, so clicks on them neither sort nor move the
            // adorner.
            if (header.Content == null)
            {
                return;
            }

            string str = header.Content.ToString();
            if (str.Length == 0)
            {
                return;
            }

            GridViewColumnHeader sortCol = null;
            // Display texts that differ from the bound property names are mapped here. Any other
            // header text is used directly as the property name, so it must match a property on
            // the row items.
            if (str == "TD diff")
            {
                str = "TDiff";
            }
            else if (str == "TDs F")
            {
                str = "TDF";
            }
            else if (str == "TDs A")
            {
                str = "TDA";
            }
            else if (str == "Home team")
            {
                str = "HomeTeam";
            }
            else if (str == "Away team")
            {
                str = "AwayTeam";
            }
            else if (str == "H")
            {
                str = "HomeScore";
            }
            else if (str == "A")
            {
                str = "AwayScore";
            }
            else if (str == "Shirt#")
            {
                str = "ShirtNr";
            }

            // Only one sort key is kept per list: the previous adorner is removed from its header
            // and the existing sort descriptions are cleared before the new one is added.
            if (sortColumns.ContainsKey(list))
            {
                sortCol = sortColumns[list];
            }
            if (sortCol != null)
            {
                AdornerLayer.GetAdornerLayer(sortCol).Remove(sortAdorners[list]);
                list.Items.SortDescriptions.Clear();
            }

            ListSortDirection newDir = ListSortDirection.Ascending;
            // Clicking the same header that is currently ascending flips it to descending; any
            // other click starts ascending. For example, clicking "H" three times sorts HomeScore
            // ascending, then descending, then ascending again.
            if (sortCol == header && sortAdorners[list].Direction == newDir)
            {
                newDir = ListSortDirection.Descending;
            }

            // The header and adorner are recorded before the sort is applied, so the next click
            // can compare against them.
            sortColumns[list] = header;
            sortAdorners[list] = new SortAdorner(header, newDir);
            AdornerLayer.GetAdornerLayer(header).Add(sortAdorners[list]);
            list.Items.SortDescriptions.Add(new SortDescription(str, newDir));
        }

        /// <summary>
        /// Shared by all the list views; the runtime type of the selected item tells which list
        /// raised the event and which follow-up collection to fill.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var app = Application.Current as App;

            var listView = sender as ListView;
            // SelectedIndex is -1 when the selection is cleared, for instance while a list is
            // being repopulated, so nothing is requested then.
            if (listView.SelectedIndex < 0)
            {
                return;
            }

            var league = listView.SelectedItem as League;
            var competition = listView.SelectedItem as Competition;
            var standing = listView.SelectedItem as Database.Reports.TeamStanding;
            var matchStanding = listView.SelectedItem as MatchStanding;
            var playerStatus = listView.SelectedItem as PlayerStatus;

            if (competition != null)
            {
                app.DatabaseManager.PopulateObservableStandings(competition);
            }
            else if (league != null)
            {
                app.DatabaseManager.PopulateObservableCompetitions(league.Id);
            }
            else if (standing != null)
            {
                // A standing without a team instance leaves the team info untouched.
                if (standing.TeamInstance != null)
                {
                    app.DatabaseManager.PopulateObservableTeamInfo(standing.TeamInstance);
                }
            }
            else if (matchStanding == null && playerStatus == null)
            {
                UiUtils.ErrorMessage(Logger, "What? Unknown ListView SelectionChanged event. Selected index is " + listView.SelectedIndex);
            }
        }

        /// <summary>
        /// Decides whether the viewer should follow new content. A zero extent change means the
        /// size of the content did not change, so the scroll came from the user.
        /// </summary>
        private void _scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // User scroll event : set or unset auto-scroll mode
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            if (e.ExtentHeightChange == 0)
            {   // Content unchanged : user scroll event
                // The comparison is exact: a viewer left even one unit above ScrollableHeight
                // turns auto-scroll off until the user returns to the very bottom.
                if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
                {   // Scroll bar is in bottom
                    // Set auto-scroll mode
                    AutoScroll = true;
                }
                else
                {   // Scroll bar isn't in bottom
                    // Unset auto-scroll mode 
                    AutoScroll = false;
                }
            }

            // Content scroll event : auto-scroll eventually
            if (AutoScroll && e.ExtentHeightChange != 0)
            {   // Content changed and auto-scroll mode set
                // Autoscroll
                scrollViewer.ScrollToVerticalOffset(scrollViewer.ExtentHeight);
            }
        }

        /// <summary>
        /// ActivateWindow is used for every auxiliary window; its result is cast only where the
        /// window needs input afterwards.
        /// </summary>
        private void ShowLogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            UiUtils.ActivateWindow<LogWindow>();
        }

        private void GetReportUrlCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            UiUtils.ActivateWindow<GetReportUrlWindow>();
        }

        private void ShowSettingsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            UiUtils.ActivateWindow<SettingsWindow>();
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
           Application.Current.Shutdown();
        }

        /// <summary>
        /// Runs on the UI thread: it imports the chosen file into the database, parses the result,
        /// and hands the parser to the replay window. The status is reset after the try block, so
        /// it returns to ready after success, failure or a cancelled dialog.
        /// </summary>
        private void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var app = Application.Current as App;
                var openFile = new System.Windows.Forms.OpenFileDialog();
                openFile.Title = "Please select your .bbrz file";
                openFile.FileName = "*.bbrz";
                if (System.Windows.Forms.DialogResult.OK == openFile.ShowDialog())
                {
                    Logger.SetStatusBusy("Importing " + openFile.FileName + "...");
                    // The return value of ImportFile is what the parser reads. If importing or
                    // parsing throws, the catch below logs the error and no replay window is
                    // activated.
                    var parser = new Replay.ReplayParser(app.DatabaseManager.ImportFile(openFile.FileName), Logger, false);
                    var replayWindow = UiUtils.ActivateWindow<ReplayWindow>() as ReplayWindow;
                    replayWindow.SetReplayParser(parser);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to open match: " + ex.Message);
                // The exception is saved together with the current log entries for later
                // inspection.
                FileUtils.SaveExceptionLog(Logger, ex, Logger.GetEntriesStringDump());
            }

            Logger.SetStatusReady();
        }

        /// <summary>
        /// Reads a .bbrz file as an XML document and writes it out as formatted XML. Cancelling the
        /// save dialog writes nothing, and the status returns to ready whichever dialog is
        /// cancelled.
        /// </summary>
        private void ConvertCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.Title = "Please select your .bbrz file";
            openFile.FileName = "*.bbrz";
            if (System.Windows.Forms.DialogResult.OK == openFile.ShowDialog())
            {
                Logger.SetStatusBusy("Converting " + openFile.FileName + "...");
                try
                {
                    var doc = XmlUtils.GetXmlDocFromFile(openFile.FileName);
                    var saveFile = new System.Windows.Forms.SaveFileDialog();
                    saveFile.Title = "Please choose a file to write formatted XML output to";
                    saveFile.FileName = "output.xml";
                    if (System.Windows.Forms.DialogResult.OK == saveFile.ShowDialog())
                    {
                        XmlUtils.ExportXmlDoc(doc, saveFile.FileName);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Failed to convert match: " + ex.Message);
                    FileUtils.SaveExceptionLog(Logger, ex, Logger.GetEntriesStringDump());
                }
            }
            Logger.SetStatusReady();
        }

        /// <summary>
        /// Imports a whole folder on a separate thread so the window stays responsive. Only the
        /// failure path resets the status in this method.
        /// </summary>
        private void ImportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.RootFolder = Environment.SpecialFolder.MyComputer;
            // The dialog opens on the user's documents folder, inside a tree rooted at My
            // Computer.
            dlg.SelectedPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
            {
                // The lambda captures dlg and reads SelectedPath after the dialog has closed. A
                // new Thread is a foreground thread by default, so the process keeps running until
                // the import finishes.
                var processThread = new System.Threading.Thread(
                    new System.Threading.ParameterizedThreadStart( 
                        (p) =>
                        {
                            Logger.SetStatusBusy("Importing replay files from folder " + dlg.SelectedPath + "...");
                            try
                            {
                                var app = Application.Current as App;
                                // The order is import and parse, then save, then synchronise; an
                                // exception at any step skips the steps after it.
                                app.DatabaseManager.ImportDirectoryAndParseMatches(dlg.SelectedPath, false);
                                app.DatabaseManager.SaveDatabase();
                                app.Connection.Synchronize();
                            }
                            catch (Exception ex)
                            {
                                Logger.Error("Exception while importing folder: " + ex.Message);
                                Logger.SetStatusReady();
                            }
                        }
                    )
                );
                processThread.Start();
            }
        }

        /// <summary>
        /// Synchronises on the UI thread. As with the folder import, only the failure path resets
        /// the status here.
        /// </summary>
        private void SyncCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Logger.SetStatusBusy("Synchronizing with server...");
            try
            {
                var app = Application.Current as App;
                app.Connection.Synchronize();
            }
            catch (Exception ex)
            {
                Logger.Error("Exception while synchronizing with server: " + ex.Message);
                Logger.SetStatusReady();
            }
        }

        private void AboutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            UiUtils.ActivateWindow<AboutWindow>();
        }

        /// <summary>
        /// Each section toggle works the same way: visibility is flipped, and the label's "+" or
        /// "-" prefix shows the state. Columns are refitted when a section is shown so their widths
        /// reflect content that arrived while it was hidden.
        /// </summary>
        private void Leagues_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;

            if (LeaguesListView.Visibility == Visibility.Collapsed)
            {
                LeaguesListView.Visibility = Visibility.Visible;
                label.Content = "- Leagues";
                ResizeColumns(LeaguesListView);
            }
            else
            {
                LeaguesListView.Visibility = Visibility.Collapsed;
                label.Content = "+ Leagues";
            }
        }

        private void Competitions_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;

            if (CompetitionsListView.Visibility == Visibility.Collapsed)
            {
                CompetitionsListView.Visibility = Visibility.Visible;
                label.Content = "- Competitions";
                ResizeColumns(CompetitionsListView);
            }
            else
            {
                CompetitionsListView.Visibility = Visibility.Collapsed;
                label.Content = "+ Competitions";
            }
        }

        private void Standings_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;

            if (StandingsListView.Visibility == Visibility.Collapsed)
            {
                StandingsListView.Visibility = Visibility.Visible;
                label.Content = "- Standings";
                ResizeColumns(StandingsListView);
            }
            else
            {
                StandingsListView.Visibility = Visibility.Collapsed;
                label.Content = "+ Standings";
            }
        }

        private void Matches_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;

            if (MatchesListView.Visibility == Visibility.Collapsed)
            {
                MatchesListView.Visibility = Visibility.Visible;
                label.Content = "- Matches";
                ResizeColumns(MatchesListView);
            }
            else
            {
                MatchesListView.Visibility = Visibility.Collapsed;
                label.Content = "+ Matches";
            }
        }

        private void TeamInfo_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;

            if (TeamInfoListView.Visibility == Visibility.Collapsed)
            {
                TeamInfoListView.Visibility = Visibility.Visible;
                label.Content = "- Team info";
                ResizeColumns(TeamInfoListView);
            }
            else
            {
                TeamInfoListView.Visibility = Visibility.Collapsed;
                label.Content = "+ Team info";
            }
        }

        /// <summary>
        /// Height is the only state: anything above 100 counts as expanded and shrinks to 60,
        /// otherwise it grows to 500. The height set in XAML therefore decides what the first click
        /// does.
        /// </summary>
        private void Log_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;

            if (LogViewer.Height > 100)
            {
                LogViewer.Height = 60;
                label.Content = "+ Log";
            }
            else
            {
                LogViewer.Height = 500;
                label.Content = "- Log";
            }
        }

        /// <summary>
        /// The clicked menu item's Tag selects the action for the selected match. The report and
        /// open actions return early; only the save action falls through to the final status reset.
        /// </summary>
        private void MatchesContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var listView = MatchesListView;

            if (listView.SelectedIndex < 0)
            {
                return;
            }

            var standing = listView.SelectedItem as MatchStanding;
            var menuItem = sender as MenuItem;

            switch (menuItem.Tag as string)
            {
                case "MatchReport":
                    var window = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
                    // The match report is requested using the match's Id.
                    window.SetReport(ReportType.Match, standing.Id);
                    return;

                case "OpenMatch":
                    {
                        Logger.SetStatusBusy("Opening match...");
                        Logger.Header("Opening match");
                        // The worker thread immediately calls Dispatcher.Invoke, so the lookup,
                        // parsing and window update run on the UI thread while the worker waits
                        // for them to finish.
                        var processThread = new System.Threading.Thread(
                            new System.Threading.ParameterizedThreadStart(
                                (p) =>
                                {
                                    try
                                    {
                                        // Use dispatcher for UI access from foreign thread
                                        this.Dispatcher.Invoke((Action)(() => {
                                            var app = Application.Current as App;
                                            var fe = app.DatabaseManager.GetFileEntryFromMatchId(standing.Id);
                                            Logger.SetStatusBusy("Opening match..." + fe.FileName + "...");
                                            Logger.Log("Starting ReplayParser");
                                            var parser = new Replay.ReplayParser(fe, Logger, false);
                                            Logger.Log("Parser completed");
                                            var replayWindow = UiUtils.ActivateWindow<ReplayWindow>() as ReplayWindow;
                                            Logger.Log("Replay window activated");
                                            replayWindow.SetReplayParser(parser);
                                            Logger.Log("Window parser updated");
                                        }));
                                    }
                                    catch (Exception ex)
                                    {
                                        // Use UiUtils function for cross-thread UI op
                                        UiUtils.ErrorMessage(Logger, "Could not open match: " + ex.Message);
                                        Logger.SetStatusReady();
                                    }
                                    // These lines run after both success and failure, so the
                                    // status always ends up ready once the attempt is over.
                                    Logger.Log("Match opened");
                                    Logger.SetStatusReady();
                                }
                            )
                        );
                        processThread.Start();
                    }
                    return;

                case "SaveReplayAs":
                    {
                        try
                        {
                            Logger.SetStatusBusy("Saving replay...");
                            var app = Application.Current as App;
                            var fe = app.DatabaseManager.GetFileEntryFromMatchId(standing.Id);

                            var saveFile = new System.Windows.Forms.SaveFileDialog();
                            saveFile.Title = "Save replay as...";
                            saveFile.FileName = fe.FileName;
                            if (System.Windows.Forms.DialogResult.OK == saveFile.ShowDialog())
                            {
                                // Copies the stored replay to the chosen name and overwrites an
                                // existing file. Failures such as a missing source are reported by
                                // the catch below.
                                System.IO.File.Copy(fe.Path, saveFile.FileName, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            UiUtils.ErrorMessage(Logger, "Oops, failed to find match replay file: " + ex.Message);
                        }
                    }
                    break;

                default:
                    // Tags without a handler are reported, and the status is left as it is.
                    UiUtils.ErrorMessage(Logger, "Unexpected context menu tag " + menuItem.Tag);
                    return;
            }
            Logger.SetStatusReady();
        }

        /// <summary>
        /// Serves both mouse double-clicks and key presses. Keys other than Return are ignored, and
        /// the event is acted on only when its source lies inside a ListViewItem.
        /// </summary>
        private void MatchesListView_Clicked(object sender, RoutedEventArgs e)
        {
            var listView = sender as ListView;

            if (listView.SelectedIndex < 0)
            {
                return;
            }

            // Find actual row, as DataGrid returns LineDoubleClick also in non-Row elements
            var keyEvent = e as KeyEventArgs;
            if (keyEvent != null && keyEvent.Key != Key.Return)
            {
                return;
            }

            var standing = listView.SelectedItem as MatchStanding;

            DependencyObject dep = (DependencyObject)e.OriginalSource;
            // Walks up the visual tree from the clicked element. Clicks on headers, scroll bars or
            // empty space never reach a ListViewItem, so dep becomes null.
            while ((dep != null) && !(dep is ListViewItem))
            {
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            }

            if (dep == null)
            {
                return;
            }

            var window = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
            window.SetReport(ReportType.Match, standing.Id);
        }

        private void CompetitionsContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var listView = CompetitionsListView;

            if (listView.SelectedIndex < 0)
            {
                return;
            }

            var competition = listView.SelectedItem as Competition;
            ReportType reportType = ReportType.Unknown;

            var menuItem = sender as MenuItem;
            // Each known Tag picks a report type. An unknown tag leaves the type Unknown, which
            // skips opening the report window.
            switch (menuItem.Tag as string)
            {
                case "Standings":
                    reportType = ReportType.Standings;
                    break;
                case "Matches":
                    reportType = ReportType.Matches;
                    break;
                case "TeamHallOfFame":
                    reportType = ReportType.TeamHallOfFame;
                    break;
                case "PlayerHallOfFame":
                    reportType = ReportType.PlayerHallOfFame;
                    break;
                default:
                    UiUtils.ErrorMessage(Logger, "Unexpected context menu tag " + menuItem.Tag);
                    break;
            }
            if (reportType != ReportType.Unknown)
            {
                var window = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
                window.SetReport(reportType, competition.Id.ToString());
            }
        }

        /// <summary>
        /// Works like MatchesListView_Clicked but always reads CompetitionsListView rather than the
        /// sender, and opens the competition's standings report.
        /// </summary>
        private void CompetitionsListView_Clicked(object sender, RoutedEventArgs e)
        {
            var listView = CompetitionsListView;

            if (listView.SelectedIndex < 0)
            {
                return;
            }

            // Find actual row, as DataGrid returns LineDoubleClick also in non-Row elements
            var keyEvent = e as KeyEventArgs;
            if (keyEvent != null && keyEvent.Key != Key.Return)
            {
                return;
            }

            var competition = listView.SelectedItem as Competition;

            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && !(dep is ListViewItem))
            {
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            }

            if (dep == null)
            {
                return;
            }

            var window = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
            window.SetReport(ReportType.Standings, competition.Id.ToString());
        }

        private void TeamInfoListView_Clicked(object sender, RoutedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Handles both SizeChanged and ScrollChanged events. Scrolls the user makes, which leave
        /// the extent unchanged, are ignored.
        /// </summary>
        private void Log_ScrollChanged(object sender, RoutedEventArgs e)
        {
            // Log window auto-scroll to bottom (or close enough)
            var scrollViewer = (ScrollViewer)sender;
            var sizeChange = e as SizeChangedEventArgs;
            var scrollChange = e as ScrollChangedEventArgs;

            if (sizeChange != null ||
                (scrollChange != null && scrollChange.ExtentHeightChange != 0))
            {
                // ScrollViewer clamps the offset to ScrollableHeight, so the 70 only matters when
                // the viewport is shorter than 70. For example, with an extent of 1000 and a
                // viewport of 60, the target is 930 instead of the maximum of 940.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.ExtentHeight - 70);
            }
        }

        /// <summary>
        /// Closing while busy asks the user for confirmation, and No keeps the window open.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!Logger.StatusReady)
            {
                var main = Application.Current as App;
                var res = UiUtils.YesNo("Application busy",
                    "Application is busy, and closing it now may cause loss of data. " +
                    "Are you sure you wish to proceed with closing the application?");
                if (res == MessageBoxResult.No)
                {
                    // Any answer other than No lets the close go ahead.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Used for heavy commands so that a second run cannot start while the Logger reports busy.
        /// </summary>
        private void StatusReady_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Normal UI events disabled while status busy, to prevent accidental
            // double-launch of heavy functions
            if (Logger.StatusReady)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Used for commands that stay enabled even while the application is busy.
        /// </summary>
        private void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
