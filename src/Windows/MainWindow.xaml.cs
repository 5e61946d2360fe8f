/*
 * Code-behind for the main browser window: it shows leagues, competitions, standings, matches,
 * team info and graveyard lists bound to collections owned by the DatabaseManager, and starts
 * imports, conversions, database rebuilds, server syncs and the replay and luck viewers. Picking a
 * row in one list makes ListView_SelectionChanged ask the DatabaseManager to fill the next level,
 * and GridListView_CollectionChanged selects the first row of a freshly filled list, so one change
 * can run down league, competition and standings in turn. Long jobs run on worker threads and
 * marshal UI work back through the Dispatcher. The shared Logger's busy/ready status gates
 * commands and shutdown. A timer coalesces log-driven scrolling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;
using System.IO;
using System.IO.Compression;
using BB2Replayer.Database;
using BB2Replayer.Database.Reports;
using BB2Replayer.Database.Types;
using BB2Replayer.Replay;
using BB2Replayer.Utils;
using BB2Replayer.UI;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Collections.Specialized;
using TeamStanding = BB2Replayer.Database.Reports.TeamStanding;
using PlayerStatus = BB2Replayer.Database.Reports.PlayerStatus;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Member variables
        /// <summary>
        /// Handed on to the child windows through SetLogger; its StatusReady flag decides whether
        /// StatusReady_CanExecute enables commands and whether Window_Closing asks about a graceful
        /// shutdown.
        /// </summary>
        public Logger Logger { get; private set; }
        /// <summary>
        /// These six collections are the DatabaseManager's own instances, assigned in the
        /// constructor, so every Populate call on the manager changes what the bound lists show
        /// without any copying here.
        /// </summary>
        public ObservableCollection<League> Leagues { get; set; }
        public ObservableCollection<BB2Replayer.Database.ContentLeague.Competition> Competitions { get; set; }
        public ObservableCollection<TeamStanding> Standings { get; set; }
        public ObservableCollection<MatchStanding> Matches { get; set; }
        public ObservableCollection<PlayerStatus> TeamInfo { get; set; }
        public ObservableCollection<PlayerStatus> Graveyard { get; set; }
        /// <summary>
        /// Header currently sorting each list, at most one per ListView; ColumnHeader_Click reads
        /// it to remove the old arrow and to detect a repeat click on the same header.
        /// </summary>
        private Dictionary<ListView, GridViewColumnHeader> sortColumns = new Dictionary<ListView, GridViewColumnHeader>();
        /// <summary>
        /// Sort arrow currently drawn for each list, kept in step with sortColumns so the arrow can
        /// be removed from the old header and its Direction read to flip the order.
        /// </summary>
        private Dictionary<ListView, SortAdorner> sortAdorners = new Dictionary<ListView, SortAdorner>();

        /// <summary>
        /// Collapsed and expanded heights of the log list in device-independent pixels; Log_Toggle
        /// switches between them and Log_ScrollChanged uses the small one as its scroll offset
        /// margin.
        /// </summary>
        public int LogSizeSmall { get; } = 70;
        public int LogSizeBig { get; } = 510;
        /// <summary>
        /// Throttles log scrolling: LogListView_CollectionChanged enables it, OnLogTimer scrolls
        /// once and disables it, so a burst of log lines causes at most an immediate scroll plus
        /// one trailing scroll per tick.
        /// </summary>
        private System.Timers.Timer logRefreshTimer = new System.Timers.Timer();

        /// <summary>
        /// True while the user is at the bottom of a scroll viewer that _scrollViewer_ScrollChanged
        /// watches; growing content is only followed while it stays true.
        /// </summary>
        private bool AutoScroll = true;
        #endregion Member variables

        #region Constructor
        /// <summary>
        /// Builds the title, stores the logger, binds the window to itself and adopts the
        /// DatabaseManager's collections before starting the log timer.
        /// </summary>
        public MainWindow(Logger _logger)
        {
            InitializeComponent();

            // Line breaks are stripped so the resource text fits on the single title line.
            string date = Properties.Resources.BuildDate.Replace(Environment.NewLine, "");
            var version = FileUtils.GetBB2ReplayerVersionString();
            version = version.Substring(0, version.LastIndexOf('.'));
            Title = $"BB2 Replayer {version} [Build: {date}] ";
            
            Logger = _logger;
            Logger.Log("MainWindow created...", LogEntryType.Normal);

            // XAML bindings to Leagues, Standings, LogSizeSmall and the other properties resolve
            // against this window.
            this.DataContext = this;

            // The collections must be assigned before the lists are shown; since they are plain
            // auto-properties without change notification, the bindings pick them up only if
            // already set when first evaluated.
            var app = Application.Current as App;
            Leagues = app.DatabaseManager.ObservableLeagues;
            Competitions = app.DatabaseManager.ObservableCompetitions;
            Standings = app.DatabaseManager.ObservableStandings;
            Matches = app.DatabaseManager.ObservableMatches;
            TeamInfo = app.DatabaseManager.ObservableTeamInfo;
            Graveyard = app.DatabaseManager.ObservableGraveyard;

            // Elapsed fires on a thread-pool thread every 300 ms while enabled; the timer starts
            // enabled, so the first tick after construction already scrolls the log once and
            // switches it off.
            logRefreshTimer.Elapsed += new ElapsedEventHandler(OnLogTimer);
            logRefreshTimer.Interval = 300;
            logRefreshTimer.Enabled = true;
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Runs once the visual tree exists, so GetVisualChildren can find the lists; it subscribes
        /// to item changes to drive auto-selection, column fitting and log scrolling.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Forcing auto-width on GridViewColumn based listviews
            foreach (ListView listView in UiUtils.GetVisualChildren<ListView>(this))
            {
                // Only GridView lists have columns to fit and rows worth auto-selecting; other
                // list views are left alone.
                if (listView.View is GridView)
                {
                    (listView.Items as INotifyCollectionChanged).CollectionChanged += GridListView_CollectionChanged;
                }
            }

            (LogViewer.Items as INotifyCollectionChanged).CollectionChanged += LogListView_CollectionChanged;
        }

        /// <summary>
        /// Asks every active sort arrow to redraw itself, e.g. after layout changes that move the
        /// headers.
        /// </summary>
        public void Redraw()
        {
            foreach (KeyValuePair<ListView, SortAdorner> pair in sortAdorners)
            {
                pair.Value.Redraw();
            }
        }

        /// <summary>
        /// Re-fits every GridView column to its current content; lists with other views are
        /// ignored.
        /// </summary>
        private void ResizeColumns(ListView listView)
        {
            if (listView.View is GridView gridView)
            {
                foreach (var column in gridView.Columns)
                {
                    // Setting NaN alone does nothing when the width is already NaN, since an
                    // unchanged dependency property value triggers no re-measure; passing through
                    // 0 forces WPF to recompute the automatic width.
                    column.Width = 0;
                    column.Width = Double.NaN;
                }
            }
        }

        /// <summary>
        /// Trailing half of the log throttle: scrolls to the newest entry and disables the timer so
        /// the next collection change scrolls at once again.
        /// </summary>
        private void OnLogTimer(object source, ElapsedEventArgs e)
        {
            // Elapsed runs off the UI thread, so touching LogViewer and the timer has to go
            // through the dispatcher; Invoke blocks the timer thread until done.
            this.Dispatcher.Invoke((Action)(() =>
            {
                LogViewer.Items.MoveCurrentToLast();
                LogViewer.ScrollIntoView(LogViewer.Items.CurrentItem);
                // Disabling here, on the UI thread, keeps the check in
                // LogListView_CollectionChanged consistent with this tick.
                logRefreshTimer.Enabled = false;
            }));
        }

        /// <summary>
        /// Leading half of the log throttle: when no tick is pending the new entry is scrolled into
        /// view immediately, otherwise it waits for OnLogTimer; either way the timer is armed
        /// afterwards.
        /// </summary>
        private void LogListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Trigger scroll to bottom - since we cannot really buffer log outputs, we cannot do color codings
            // or move scrolling in an async manner
            if (!logRefreshTimer.Enabled)
            {
                // Making the last item current and scrolling to CurrentItem brings the newest log
                // line into view.
                LogViewer.Items.MoveCurrentToLast();
                LogViewer.ScrollIntoView(LogViewer.Items.CurrentItem);
            }
            // Enabling an already running timer leaves it running, so lines arriving inside a 300
            // ms window share one trailing scroll.
            logRefreshTimer.Enabled = true;
        }

        /// <summary>
        /// Shared handler for every GridView list's item changes; it maps the changed collection
        /// back to its ListView, selects the first row if nothing is selected and re-fits the
        /// columns.
        /// </summary>
        private void GridListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Trigger autoselect first entry in list and also auto-fit to column size - this is a bit expensive and triggers repeatedly
            // in larger lists, also when filtering/sorting happen
            ListView sendingListview = null;
            ItemCollection sendingItems = sender as ItemCollection;
            // The event only gives the ItemCollection, so the owning ListView is found by
            // comparing it with each visual child's Items.
            foreach (ListView listView in UiUtils.GetVisualChildren<ListView>(this))
            {
                if (sendingItems == listView.Items)
                {
                    sendingListview = listView;
                    break;
                }
            }

            // A collection with no matching list on screen cannot be handled; an error is reported
            // and nothing is selected or resized.
            if (sendingListview == null)
            {
                UiUtils.ErrorMessage(Logger, "Failed to find parent listView of collection changed event");
                return;
            }

            // Removals are skipped so clearing a list does not immediately select into it; adding
            // to an empty or unselected list picks row 0, which raises SelectionChanged and,
            // through ListView_SelectionChanged, fills the next level of lists.
            if (e.Action != NotifyCollectionChangedAction.Remove
                && sendingItems.Count > 0
                && sendingListview.SelectedIndex < 0)
            {
                sendingListview.SelectedIndex = 0;
            }

            // Runs on every change, including removals, sorting and filtering, so columns track
            // the widest content.
            ResizeColumns(sendingListview);
        }

        /// <summary>
        /// The handler sits on the ListView, so sender is the list and e.OriginalSource is the
        /// clicked header; it sorts the list's items by that column and flips direction on repeated
        /// clicks.
        /// </summary>
        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            // Any sender other than a ListView, or a click whose source is not a header with
            // content, is ignored.
            var listView = sender as ListView;
            if (listView == null) return;
            var column = e.OriginalSource as GridViewColumnHeader;
            if (column == null || column.Content == null) return;
            // The header text is used as the sort property name; the chain below maps headers
            // whose text differs from the property, e.g. "TD diff" sorts by TDiff and "H" by
            // HomeScore.
            string sortBy = column.Content.ToString();
            if (sortBy.Length == 0) return;

            GridViewColumnHeader oldColumn = null;
            // Hack: fixing wrong naming
            if (sortBy == "TD diff") sortBy = "TDiff";
            else if (sortBy == "TDs F") sortBy = "TDF";
            else if (sortBy == "TDs A") sortBy = "TDA";
            else if (sortBy == "Home team") sortBy = "HomeTeam";
            else if (sortBy == "Away team") sortBy = "AwayTeam";
            else if (sortBy == "H") sortBy = "HomeScore";
            else if (sortBy == "A") sortBy = "AwayScore";
            else if (sortBy == "Shirt#") sortBy = "ShirtNr";

            // A list sorted before has an entry in both dictionaries; a first click leaves
            // oldColumn null.
            if (sortColumns.ContainsKey(listView))
            {
                oldColumn = sortColumns[listView];
            }

            // Only one sort is active per list: the previous arrow is removed and its
            // SortDescription cleared before the new one is added.
            if (oldColumn != null)
            {
                // There is a previous value
                AdornerLayer.GetAdornerLayer(oldColumn).Remove(sortAdorners[listView]);
                listView.Items.SortDescriptions.Clear();
            }

            // Example: first click on "Home team" gives HomeTeam ascending; a second click on the
            // same header sees Ascending and gives Descending; a third sees Descending and returns
            // to Ascending; clicking another header always starts Ascending.
            ListSortDirection newDir = ListSortDirection.Ascending;
            if (oldColumn == column && sortAdorners[listView].Direction == newDir)
            {
                newDir = ListSortDirection.Descending;
            }

            // Both dictionaries are overwritten together so they keep pointing at the same header
            // and arrow.
            sortColumns[listView] = column;
            sortAdorners[listView] = new SortAdorner(column, newDir);
            AdornerLayer.GetAdornerLayer(column).Add(sortAdorners[listView]);
            // The view sorts by the mapped property through reflection; a name that matches no
            // property on the row type leaves the order unchanged rather than failing here.
            listView.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
        }

        /// <summary>
        /// Passed to Connection.Synchronize by the import and sync commands; it refreshes the
        /// competitions of the selected league after the server sync.
        /// </summary>
        public void Synchronize_Callback()
        {
            // The callback can arrive from a non-UI thread, so all list access is marshalled onto
            // the dispatcher and waited for.
            Dispatcher.Invoke((Action)(() =>
            {
                var app = Application.Current as App;

                // Leagues have been updated on server, ensure we're fully up to date leagues
                if (LeaguesListView.Items.Count == 0)
                {
                    return;
                }

                // With no selection the first league is chosen; that may itself trigger
                // ListView_SelectionChanged, and competitions are repopulated explicitly below
                // either way.
                if (LeaguesListView.SelectedIndex < 0)
                {
                    LeaguesListView.SelectedIndex = 0;
                }

                var league = LeaguesListView.SelectedItem as League;
                // Competitions are reloaded even when the selected league did not change, so data
                // pulled in by the sync becomes visible.
                app.DatabaseManager.PopulateObservableCompetitions(league.Id);
            }));
        }

        /// <summary>
        /// Common SelectionChanged handler for the data lists; the runtime type of the selected row
        /// decides which next-level collection the DatabaseManager fills.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var app = Application.Current as App;

            var listview = sender as ListView;
            // Deselection (index -1) happens when a list is cleared or refilled and needs no
            // action.
            if (listview.SelectedIndex < 0) return;

            // Each as-cast yields null unless the row has that type, so at most one of these
            // variables is non-null per call.
            var league = listview.SelectedItem as League;
            var standing = listview.SelectedItem as TeamStanding;
            var match = listview.SelectedItem as MatchStanding;
            var player = listview.SelectedItem as PlayerStatus;
            var competition = listview.SelectedItem as BB2Replayer.Database.ContentLeague.Competition;
            // Competition is tested before League; a competition row loads standings, a league row
            // loads competitions, a standing loads the team's player info.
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
                // Standings without a team instance have no player data to load and are silently
                // skipped.
                if (standing.TeamInstance != null)
                {
                    app.DatabaseManager.PopulateObservableTeamInfo(standing.TeamInstance);
                }
            }
            else if (match == null && player == null)
            {
                // Null value on deselect in competitions is ok, we don't need action upon deselect
                UiUtils.ErrorMessage(Logger, "What? Unknown ListView SelectionChanged event. Selected index is " + listview.SelectedIndex);
            }
        }

        /// <summary>
        /// Keeps a scroll viewer pinned to the bottom while content grows, but only if the user
        /// left it at the bottom; scrolling up switches following off until the user returns to the
        /// end.
        /// </summary>
        private void _scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The cast assumes the handler is only attached to ScrollViewer instances.
            ScrollViewer scrollviewer = (ScrollViewer)sender;

            // Scrollchanged will happen on collection events, also, and we don't want that
            if (e.ExtentHeightChange == 0)
            {
                // We're at the end, auto-scroll
                if (scrollviewer.VerticalOffset == scrollviewer.ScrollableHeight)
                {
                    AutoScroll = true;
                }
                // We're not at the end, disable auto-scroll
                else
                {
                    AutoScroll = false;
                }

            }

            // Only scroll if it's on auto-scroll and if a vertical change happened
            if (AutoScroll && (e.ExtentHeightChange != 0))
            {
                // Because TextBox's ScrollToEnd() function is not efficient. It drops
                //  pefrormance. So we need to workaround it by calling ScrollToVerticalOffset
                //  with ExtentHeight, which is far faster
                scrollviewer.ScrollToVerticalOffset(scrollviewer.ExtentHeight);
            }
        }

        /// <summary>
        /// Brings up the log window and gives it the shared logger so it shows the same entries.
        /// </summary>
        private void ShowLogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = UiUtils.ActivateWindow<LogWindow>() as LogWindow;
            window.SetLogger(Logger);
        }

        /// <summary>
        /// Only activates the report-URL window; no report is preset, unlike the context-menu paths
        /// that call SetReport.
        /// </summary>
        private void GetReportUrlCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
        }

        /// <summary>
        /// Brings up the settings window with the shared logger.
        /// </summary>
        private void ShowSettingsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = UiUtils.ActivateWindow<SettingsWindow>() as SettingsWindow;
            window.SetLogger(Logger);
        }

        /// <summary>
        /// Rebuilds the database on a background thread so the window stays responsive, then
        /// reselects the first league on the UI thread to refill the dependent lists.
        /// </summary>
        private void RebuildDatabaseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The status is set busy inside the thread, so StatusReady_CanExecute disables
            // busy-sensitive commands for the duration of the rebuild.
            Thread workerThread = new Thread(new ParameterizedThreadStart((_) =>
            {
                Logger.SetStatusBusy("Rebuilding database...", true, true);
                try
                {
                    App app = Application.Current as App;
                    app.DatabaseManager.RebuildDatabase();

                    Logger.SetStatusReady("");

                    // Queued at ApplicationIdle so it runs after the UI has processed the
                    // collection changes produced by the rebuild.
                    Application.Current.Dispatcher.BeginInvoke(
                        DispatcherPriority.ApplicationIdle,
                        new Action(() => {
                            // Selecting row 0 can raise SelectionChanged as well; the explicit
                            // PopulateObservableCompetitions below still covers the case where
                            // index 0 was already selected.
                            if (LeaguesListView.Items.Count > 0)
                            {
                                LeaguesListView.SelectedIndex = 0;
                            }

                            var league = LeaguesListView.SelectedItem as League;
                            if (league != null)
                            {
                                app.DatabaseManager.PopulateObservableCompetitions(league.Id);
                            }
                        })
                        );
                }
                catch (Exception ex)
                {
                    // Failures are only logged; the status is reset so commands become available
                    // again.
                    Logger.Error("Exception while rebuilding database: " + ex.Message);
                    Logger.SetStatusReady("");
                }
            }));
            workerThread.Start();
        }

        /// <summary>
        /// Brings up the league management window with the shared logger.
        /// </summary>
        private void ManageLeagues_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = UiUtils.ActivateWindow<ManageLeaguesWindow>() as ManageLeaguesWindow;
            window.SetLogger(Logger);
        }

        /// <summary>
        /// Shuts down the whole application rather than only closing this window.
        /// </summary>
        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Imports one replay or XML file into the database, parses it and shows it in the replay
        /// window.
        /// </summary>
        private void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            App app = Application.Current as App;

            // FileName is preset to the wildcard pattern so the dialog initially lists only
            // matching files.
            OpenFileDialog dlgOpen = new OpenFileDialog()
            {
                Title = "Please select your .bbrz file",
                FileName = "*.bbrz;*.xml",
                Filter = "All supported formats (*.bbrz;*.xml)|*.bbrz;*.xml|BB2 replay files (*.bbrz)|*.bbrz|BB2 XML (*.xml)|*.xml"
            };

            if (dlgOpen.ShowDialog() == true)
            {
                Logger.SetStatusBusy("Importing " + dlgOpen.FileName + "...", true, true);

                // The import runs on the UI thread, queued at ApplicationIdle so the busy status
                // can be drawn before the work starts.
                Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() => {
                    try
                    {
                        DatabaseManager databaseManager = app.DatabaseManager;
                        // ImportFile's result is what the parser reads; the trailing false is
                        // passed through unchanged to ReplayParser.
                        var parser = new ReplayParser(databaseManager.ImportFile(dlgOpen.FileName), Logger, false);

                        // The database is saved before the viewer opens, so the import persists
                        // even if the window fails.
                        databaseManager.SaveDatabase();
                        var window = UiUtils.ActivateWindow<ReplayWindow>() as ReplayWindow;
                        window.SetReplayParser(Logger, parser);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Failed to open match: " + ex.Message, LogEntryType.Normal);
                        // Besides the log line, a full exception log including a dump of all log
                        // entries is written to disk.
                        FileUtils.SaveExceptionLog(Logger, ex, Logger.GetEntriesStringDump());
                    }
                    Logger.SetStatusReady("");
                })
                );
            }
        }

        /// <summary>
        /// Converts a .bbrz replay into a formatted XML file chosen by the user, entirely on the UI
        /// thread.
        /// </summary>
        private void ConvertCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog dlgOpen = new OpenFileDialog()
            {
                Title = "Please select your .bbrz file",
                FileName = "*.bbrz"
            };

            if (dlgOpen.ShowDialog() == true)
            {
                Logger.SetStatusBusy("Converting " + dlgOpen.FileName + "...", true, true);
                try
                {
                    // The replay is read before the save dialog appears, so an unreadable file
                    // fails without ever asking for a target.
                    XmlDocument xmldoc = XmlUtils.GetXmlDocFromFile(dlgOpen.FileName);
                    SaveFileDialog dlgSave = new SaveFileDialog()
                    {
                        Title = "Please choose a file to write formatted XML output to",
                        FileName = Path.GetFileNameWithoutExtension(dlgOpen.FileName) + ".xml"
                    };
                    if (dlgSave.ShowDialog() == true)
                    {
                        XmlUtils.ExportXmlDoc(xmldoc, dlgSave.FileName);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Failed to convert match: " + ex.Message, LogEntryType.Normal);
                    FileUtils.SaveExceptionLog(Logger, ex, Logger.GetEntriesStringDump());
                }
            }
            // Status is reset on every path, including when either dialog is cancelled.
            Logger.SetStatusReady("");
        }

        /// <summary>
        /// Imports every replay in a chosen folder on a worker thread, saves the database and then
        /// synchronises with the server, which calls Synchronize_Callback.
        /// </summary>
        private void ImportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // WinForms dialog rooted at My Computer and starting in the user's documents folder.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog()
            {
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
            {
                // The thread parameter is unused; the folder path is captured from dlg in the
                // closure.
                Thread workerThread = new Thread(new ParameterizedThreadStart(unused =>
                {
                    Logger.SetStatusBusy("Importing replay files from folder " + dlg.SelectedPath + "...", true, true);
                    try
                    {
                        App app = Application.Current as App;
                        app.DatabaseManager.ImportDirectoryAndParseMatches(dlg.SelectedPath);
                        app.DatabaseManager.SaveDatabase();
                        // Synchronize receives the callback so the competition lists refresh once
                        // the server round-trip finishes; only the failure path below resets the
                        // status here.
                        app.Connection.Synchronize(Synchronize_Callback);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Exception while importing folder: " + ex.Message);
                        Logger.SetStatusReady("");
                    }
                }));
                workerThread.Start();
            }
        }

        /// <summary>
        /// Starts a server sync directly from the UI thread; only exceptions thrown by the
        /// Synchronize call itself are caught here.
        /// </summary>
        private void SyncCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                App app = Application.Current as App;
                app.Connection.Synchronize(Synchronize_Callback);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception while synchronizing with server: " + ex.Message);
                Logger.SetStatusReady("");
            }
        }

        /// <summary>
        /// Brings up the About window.
        /// </summary>
        private void AboutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = UiUtils.ActivateWindow<AboutWindow>();
        }

        /// <summary>
        /// Shows or hides the leagues list and flips the label's +/- marker; the other section
        /// toggles below follow the same pattern for their own lists.
        /// </summary>
        private void Leagues_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;
            if (LeaguesListView.Visibility == Visibility.Collapsed)
            {
                LeaguesListView.Visibility = Visibility.Visible;
                label.Content = "- Leagues";
                // Columns are re-fitted on showing because rows added while the list was collapsed
                // may need wider columns.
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

        private void Graveyard_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;
            if (GraveyardListView.Visibility == Visibility.Collapsed)
            {
                GraveyardListView.Visibility = Visibility.Visible;
                label.Content = "- Dead & Retired";
                ResizeColumns(GraveyardListView);
            }
            else
            {
                GraveyardListView.Visibility = Visibility.Collapsed;
                label.Content = "+ Dead & Retired";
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
        /// Switches the log between its small and large height; both Height and MaxHeight change so
        /// the layout cannot stretch it past the chosen size.
        /// </summary>
        private void Log_Toggle(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;
            // Any height above the small size counts as expanded, so the first click after an
            // enlargement collapses it.
            if (LogViewer.Height > LogSizeSmall)
            {
                LogViewer.Height = LogSizeSmall;
                LogViewer.MaxHeight = LogSizeSmall;
                label.Content = "+ Log";
            }
            else
            {
                LogViewer.Height = LogSizeBig;
                LogViewer.MaxHeight = LogSizeBig;
                label.Content = "- Log";
            }

            // Keeps the current, i.e. newest, entry visible after the resize.
            LogViewer.ScrollIntoView(LogViewer.Items.CurrentItem);
        }

        /// <summary>
        /// Looks up a match's replay file, parses it and opens it in either the replay or the
        /// dice-luck window; any other T ends in the error path.
        /// </summary>
        private void OpenMatchInWindow<T>(MatchStanding standing)
            where T : Window
        {
            App app = Application.Current as App;
            // Set busy before the thread starts so busy-sensitive commands are disabled at once.
            Logger.SetStatusBusy("Opening match...", true, true);

            // The worker thread only queues the work onto the UI thread at ApplicationIdle and
            // waits; lookup, parsing and window creation all run on the UI thread, where WPF
            // windows must be created.
            Thread workerThread = new Thread(new ParameterizedThreadStart(unused => {
                Application.Current.Dispatcher.Invoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() => {
                    DatabaseManager databaseManager = app.DatabaseManager;

                    FileEntry entry;
                    try
                    {
                        // Throws when the database has no file for this match id, e.g. a match
                        // known from the server whose replay was never downloaded.
                        entry = databaseManager.GetFileEntryFromMatchId(standing.Id);
                        Logger.SetStatusBusy("Opening match " + entry.FileName + "...", true, true);
                    }
                    catch
                    {
                        // Any lookup failure is reported as a missing file, and the method returns
                        // before parsing.
                        Logger.Error("File for match does not exist, try re-syncing with server to get it");
                        Logger.SetStatusReady("");
                        return;
                    }
                    try
                    {
                        Logger.SetStatusBusy("Opening match - parsing data...", false, false);
                        var parser = new ReplayParser(entry, Logger, false);

                        databaseManager.SaveDatabase();

                        Logger.SetStatusBusy("Opening match - activating window...", false, false);
                        // T only selects which window is activated; both windows receive the same
                        // logger and parser.
                        if (typeof(T) == typeof(BB2Replayer.Windows.ReplayWindow))
                        {
                            var window = UiUtils.ActivateWindow<ReplayWindow>() as ReplayWindow;
                            window.SetReplayParser(Logger, parser);
                        }
                        else if (typeof(T) == typeof(BB2Replayer.Windows.DiceLuckWindow))
                        {
                            var window = UiUtils.ActivateWindow<DiceLuckWindow>() as DiceLuckWindow;
                            window.SetReplayParser(Logger, parser);
                        }
                        else
                        {
                            // Reaches the catch below, which logs it and resets the status.
                            throw new Exception("Invalid window type " + typeof(T)?.ToString());
                        }

                        Logger.SetStatusBusy("Match opened...", false, false);
                        Logger.SetStatusReady("");
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Failed to open match: " + ex.Message);
                        Logger.SetStatusReady("");
                    }
                })
                );
            }));
            workerThread.Start();
        }

        /// <summary>
        /// Handles the match list's context menu; the MenuItem's Tag selects the action for the
        /// selected match.
        /// </summary>
        private void MatchesContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var listview = MatchesListView;
            if (listview.SelectedIndex < 0) return;

            var standing = listview.SelectedItem as MatchStanding;
            var senderMenu = sender as MenuItem;
            // Tags that are not one of the cases below fall to default and report an error.
            switch (senderMenu.Tag as string)
            {
                case "MatchReport":
                    // Admin results have no replay behind them, so every action except deletion
                    // refuses them first.
                    if (standing.CompletionStatus == CompletionStatus.AdminResult)
                    {
                        UiUtils.ErrorMessage(Logger, "Match reports not available for Admin Results");
                        return;
                    }
                    var urlWindow = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
                    urlWindow.SetReport(ReportType.Match, standing.Id);
                    break;
                case "OpenMatch":
                    if (standing.CompletionStatus == CompletionStatus.AdminResult)
                    {
                        UiUtils.ErrorMessage(Logger, "Cannot open Admin Result in replay viewer");
                        return;
                    }

                    OpenMatchInWindow<ReplayWindow>(standing);
                    break;
                case "OpenMatchLuck":
                    if (standing.CompletionStatus == CompletionStatus.AdminResult)
                    {
                        UiUtils.ErrorMessage(Logger, "Cannot open Admin Result in luck viewer");
                        return;
                    }

                    OpenMatchInWindow<DiceLuckWindow>(standing);
                    break;
                case "SaveReplayAs":
                    if (standing.CompletionStatus == CompletionStatus.AdminResult)
                    {
                        UiUtils.ErrorMessage(Logger, "Cannot save replay of Admin Result");
                        return;
                    }

                    try
                    {
                        Logger.SetStatusBusy("Saving replay...", true, true);
                        var app = Application.Current as App;
                        // Throws if the match has no stored file; the catch below then reports it
                        // as a missing replay.
                        FileEntry entry = app.DatabaseManager.GetFileEntryFromMatchId(standing.Id);

                        // The default name ends in .xml to match the first filter, which is
                        // preselected.
                        SaveFileDialog saveFileDialog = new SaveFileDialog()
                        {
                            Title = "Save replay as...",
                            FileName = Path.GetFileNameWithoutExtension(entry.FileName) + ".xml",
                            Filter = "XML dump (*.xml)|*.xml|Blood Bowl 2 replay (*.bbrz)|*.bbrz"
                        };

                        if (saveFileDialog.ShowDialog() == true)
                        {
                            // FilterIndex is 1-based and follows the Filter string: 1 exports
                            // formatted XML, 2 copies the raw .bbrz.
                            switch (saveFileDialog.FilterIndex)
                            {
                                // XML
                                case 1:
                                    Logger.SetStatusBusy("Exporting XML from " + entry.Path + " to " + saveFileDialog.FileName + "...", true, true);
                                    XmlUtils.ExportXmlDoc(
                                        XmlUtils.GetXmlDocFromFile(entry.Path), 
                                        saveFileDialog.FileName);
                                    break;

                                // BBRZ
                                case 2:
                                    Logger.SetStatusBusy("Copying " + entry.Path + " to " + saveFileDialog.FileName + "...", true, true);
                                    // The third argument allows overwriting an existing file,
                                    // which the save dialog has already confirmed.
                                    File.Copy(entry.Path, saveFileDialog.FileName, true);
                                    break;

                                default:
                                    throw new Exception("Unexpected filter index: " + saveFileDialog.FilterIndex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Export and copy errors land here too, though the message mentions only
                        // finding the file.
                        string msg = "Oops, failed to find match replay file: " + ex.Message;
                        UiUtils.ErrorMessage(Logger, msg);
                    }
                    // Status is reset whether the save succeeded, failed or was cancelled.
                    Logger.SetStatusReady("");
                    break;

                case "DeleteAdminResult":
                    // Deletion is the one action reserved for admin results; real matches are
                    // refused.
                    if (standing.CompletionStatus != CompletionStatus.AdminResult)
                    {
                        UiUtils.ErrorMessage(Logger, "This is not an admin result");
                        return;
                    }
                    try
                    {
                        Logger.SetStatusBusy("Deleting admin result", true, true);
                        var app = Application.Current as App;
                        app.DatabaseManager.DeleteAdminResult(standing.Id);
                        Logger.SetStatusReady("Admin result deleted");
                    }
                    catch (Exception ex)
                    {
                        // A failure is shown in the status line only, not in an error dialog.
                        Logger.SetStatusReady("Failed to delete admin result: " + ex.Message);
                    }
                    break;

                default:
                    UiUtils.ErrorMessage(Logger, "Unexpected context menu tag " + senderMenu.Tag);
                    break;
            }
        }

        /// <summary>
        /// Handles the standings context menu; only the "Team" tag produces a report.
        /// </summary>
        private void StandingsContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var listview = StandingsListView;
            if (listview.SelectedIndex < 0) return;

            var standing = listview.SelectedItem as TeamStanding;
            var reportType = ReportType.Unknown;
            var senderMenu = sender as MenuItem;
            // An unknown tag leaves reportType as Unknown, so the report window is not opened.
            switch (senderMenu.Tag as string)
            {
                case "Team":
                    reportType = ReportType.Team;
                    break;

                default:
                    UiUtils.ErrorMessage(Logger, "Unexpected context menu tag " + senderMenu.Tag);
                    break;
            }
            // A standing without a team instance has no team report to show.
            if (reportType != ReportType.Unknown && standing.TeamInstance != null)
            {
                var urlWindow = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
                // The team report is keyed by the team instance's LobbyId.
                urlWindow.SetReport(reportType, standing.TeamInstance.LobbyId.ToString());
            }
        }

        /// <summary>
        /// Opens the selected match in the replay viewer on a click or on the Return key; other
        /// keys are ignored.
        /// </summary>
        private void MatchesListView_Clicked(object sender, RoutedEventArgs e)
        {
            var listview = sender as ListView;
            if (listview.SelectedIndex < 0) return;

            // Filter only Return key
            if ((e as KeyEventArgs) != null)
            {
                // Mouse events pass this filter; a key event goes on only for Return.
                if ((e as KeyEventArgs).Key != Key.Return)
                {
                    return;
                }
            }

            // Read before the hit test below, so it is the selected match even when the click
            // target is another row being selected.
            var standing = listview.SelectedItem as MatchStanding;

            // Only act if an actual list view item was clicked, not any whitespace
            var originalSource = (DependencyObject)e.OriginalSource;
            // Walks up from the clicked element until a ListViewItem is found; reaching the root
            // (null) means the click hit whitespace, a header or a scrollbar, and nothing opens.
            while ((originalSource != null) && !(originalSource is ListViewItem))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }

            if (originalSource == null)
            {
                return;
            }

            OpenMatchInWindow<ReplayWindow>(standing);
        }

        /// <summary>
        /// Handles the competitions context menu; most tags map to a report type for the selected
        /// competition, while "AdminResult" opens an entry dialog instead.
        /// </summary>
        private void CompetitionsContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var listview = CompetitionsListView;
            if (listview.SelectedIndex < 0) return;

            var competition = listview.SelectedItem as BB2Replayer.Database.ContentLeague.Competition;
            var reportType = ReportType.Unknown;
            var senderMenu = sender as MenuItem;
            switch (senderMenu.Tag as string)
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

                case "Graveyard":
                    reportType = ReportType.Graveyard;
                    break;

                case "AdminResult":
                    // Shown modally and owned by this window, and the method returns so no report
                    // window follows.
                    var adminWindow = new AdminResultWindow(Logger, competition) { Owner = this };
                    adminWindow.ShowDialog();
                    return;

                default:
                    UiUtils.ErrorMessage(Logger, "Unexpected context menu tag " + senderMenu.Tag);
                    break;
            }
            // Unknown tags leave reportType as Unknown, so no report window opens after the error
            // message.
            if (reportType != ReportType.Unknown)
            {
                var urlWindow = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
                urlWindow.SetReport(reportType, competition.Id.ToString());
            }
        }

        /// <summary>
        /// Opens the standings report for the selected competition on a click or on Return, using
        /// the same item hit test as MatchesListView_Clicked.
        /// </summary>
        private void CompetitionsListView_Clicked(object sender, RoutedEventArgs e)
        {
            // Always reads CompetitionsListView rather than sender.
            var listview = CompetitionsListView;
            if (listview.SelectedIndex < 0) return;

            // Filter only Return key
            if ((e as KeyEventArgs) != null)
            {
                if ((e as KeyEventArgs).Key != Key.Return)
                {
                    return;
                }
            }

            var competition = listview.SelectedItem as BB2Replayer.Database.ContentLeague.Competition;

            // Only act if an actual list view item was clicked, not any whitespace
            var originalSource = (DependencyObject)e.OriginalSource;
            while ((originalSource != null) && !(originalSource is ListViewItem))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }

            if (originalSource == null)
            {
                return;
            }

            var urlWindow = UiUtils.ActivateWindow<GetReportUrlWindow>() as GetReportUrlWindow;
            // Reports are keyed by the competition's Id.
            urlWindow.SetReport(ReportType.Standings, competition.Id.ToString());
        }

        private void TeamInfoListView_Clicked(object sender, RoutedEventArgs e)
        {
        }

        private void GraveyardListView_Clicked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the log scrolled toward its end when the viewer is resized or its content grows;
        /// plain user scrolling leaves the offset alone.
        /// </summary>
        private void Log_ScrollChanged(object sender, RoutedEventArgs e)
        {
            // ExtentHeightChange is non-zero only when items were added or removed, so this
            // ignores scrolls caused by the user.
            if ((e is SizeChangedEventArgs || (e is ScrollChangedEventArgs && (e as ScrollChangedEventArgs).ExtentHeightChange != 0)))
            {
                ScrollViewer scrollViewer = (ScrollViewer)sender;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.ExtentHeight - LogSizeSmall);
            }

        }

        /// <summary>
        /// Closing while the status is busy asks whether to wait: Yes flags the app as shutting
        /// down and cancels the close, No shuts down at once; any other answer leaves the close
        /// event untouched.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!Logger.StatusReady)
            {
                App app = Application.Current as App;

                // Allow for graceful shutdown if app is busy
                MessageBoxResult answer = UiUtils.YesNo(
                    "Shutdown gracefully?",
                    "Application is busy (probably processing matches), click \"Yes\" to wait for current processing to "
                    + "finish (no new matches will be started), this may take a few minutes for large leagues. Once the "
                    + "status bar says ready you can close the app. Click \"No\" to shutdown immediately, work in progress will be lost"
                    );
                switch (answer)
                {
                    case MessageBoxResult.Yes:
                        // ShuttingDown is set on the app and the close is cancelled, so the window
                        // stays open while the work already running finishes.
                        app.ShuttingDown = true;
                        e.Cancel = true;
                        break;

                    case MessageBoxResult.No:
                        // Ends the process regardless of running work; anything in progress is
                        // lost.
                        Application.Current.Shutdown();
                        break;
                }
            }
            else
            {
                Application.Current.Shutdown();
            }
        }
        #endregion Methods

        #region Command events
        /// <summary>
        /// Enables a command only while the logger reports ready, so imports, rebuilds and similar
        /// commands cannot start on top of a busy job.
        /// </summary>
        private void StatusReady_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Logger is still null while InitializeComponent runs in the constructor, and a
            // CanExecute query at that point must not throw.
            if (Logger != null && Logger.StatusReady)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// For commands that may run even while a job is busy.
        /// </summary>
        private void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion Command events

        /// <summary>
        /// Swallows the mouse wheel on a nested control and re-raises it as MouseWheel on the
        /// control's logical parent, so the outer container scrolls instead of the inner list.
        /// </summary>
        private void MouseWheelPreview(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Marking the original handled stops the inner control from scrolling; the copy
                // keeps the device, timestamp and delta.
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                // Assumes the sender is a Control whose Parent is a UIElement; a null parent would
                // throw on RaiseEvent.
                var parent = (sender as Control).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
