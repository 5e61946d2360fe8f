/*
 * Runs a replay viewer in which the event log's selected index is the one point of control. Every
 * navigation path (previous or next event, previous or next turn, a typed event id, timed
 * playback) only moves that index, and the SelectionChanged handler passes the chosen EventEntry
 * on to the ReplayViewModel. Playback uses a one-shot System.Timers.Timer that fires on a pool
 * thread and runs each step on the UI dispatcher. The timer restarts only after a step has moved
 * the selection, and the playing flag plus two counters stop overlapping or overtaken ticks. Pitch
 * cell size follows window height, clicks on a pitch cell select a player, and double-clicks open
 * the dice luck window at the nearest event that has luck data.
 */
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using BB2Replayer.ViewModel;
using System;
using System.Timers;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BB2Replayer.Windows
{
    public partial class ReplayWindow : Window
    {
        /// <summary>
        /// Created in the constructor and set as DataContext, so every "Properties.*" and "Pitch.*"
        /// binding path resolves against it.
        /// </summary>
        public ReplayViewModel ViewModel { get; private set; }

        /// <summary>
        /// Used until SetReplayParser swaps in the caller's logger.
        /// </summary>
        private Logger Logger { get; set; } = new Logger();

        /// <summary>
        /// AutoReset is turned off in the constructor, so each tick fires once and must be
        /// restarted by the step it triggers.
        /// </summary>
        Timer playbackTimer = new Timer();

        /// <summary>
        /// Incremented on the timer thread before dispatching, while playBackCompletions is
        /// incremented at the end of the dispatched step. They differ only while a step is still in
        /// flight.
        /// </summary>
        uint playBackCalls = 0;
        uint playBackCompletions = 0;
        /// <summary>Set by Play and FF, cleared by Stop, navigation and closing.</summary>
        bool playing = false;

        /// <summary>
        /// Timer intervals in milliseconds, slowest first: index 0 is normal play, and each
        /// fast-forward step halves the interval down to 5 ms at index 6.
        /// </summary>
        int[] playbackSpeeds = new int[] { 320, 160, 80, 40, 20, 10, 5 };
        private int _playbackSpeedIndex = 0;

        /// <summary>
        /// The setter also updates the displayed multiplier as index + 1, so index 0 shows "1x" and
        /// index 3 shows "4x". It needs ViewModel to exist already.
        /// </summary>
        private int PlaybackSpeedIndex
        {
            get
            {
                return _playbackSpeedIndex;
            }

            set
            {
                _playbackSpeedIndex = value;
                ViewModel.Properties.PlayBackSpeedMultiplier = (_playbackSpeedIndex + 1) + "x";
            }
        }

        public ReplayWindow()
        {
            InitializeComponent();

            ViewModel = new ReplayViewModel();
            // PopulateGlobalInfoControls below builds its bindings as paths relative to this
            // DataContext.
            DataContext = ViewModel;

            PopulateGlobalInfoControls();

            // The timer starts disabled and runs only after Play or FF enables it.
            playbackTimer.Elapsed += OnPlaybackTimer;
            playbackTimer.Interval = playbackSpeeds[PlaybackSpeedIndex];
            playbackTimer.Enabled = false;
            playbackTimer.AutoReset = false;
            // Clearing playing on close makes a tick already queued on the dispatcher fall into
            // the branch that disables the timer.
            Closed += (sender, e) => playbackTimer.Enabled = playing = false;
        }

        private void PopulateGlobalInfoControls()
        {
            UiUtils.AddGridHeader(GridGlobal, "Match Info", "", true);
            UiUtils.AddGridHeader(GridGlobal, "ERROR", "Properties.CurrentHalf", false);
            UiUtils.AddGridHeader(GridGlobal, "ERROR", "Properties.CurrentWeather", false);

            // The returned TextBlocks follow the argument order: index 0 is home, index 1 is the
            // middle label, and index 2 is away. The outer two are bolded and coloured with their
            // team brush.
            List<TextBlock> teams = UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeShortName", "teams", "Properties.AwayShortName", "");
            teams[0].FontWeight = FontWeights.Bold;
            teams[0].SetBinding(TextBlock.ForegroundProperty, new Binding("Properties.HomeTeamBrush"));
            teams[2].FontWeight = FontWeights.Bold;
            teams[2].SetBinding(TextBlock.ForegroundProperty, new Binding("Properties.AwayTeamBrush"));

            // Only the middle "turn" label is kept; it is coloured with whichever team is active.
            TextBlock turns = UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeTurn", "turn", "Properties.AwayTurn", "")[1];
            turns.SetBinding(TextBlock.ForegroundProperty, new Binding("Properties.ActiveTeamBrush"));

            UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeScore", "score", "Properties.AwayScore", "");
            UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeRerolls", "rerolls", "Properties.AwayRerolls", "");
            UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeFame", "fame", "Properties.AwayFame", "");
            UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeBabes", "babes", "Properties.AwayBabes", "");
            UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeApothecaries", "apos", "Properties.AwayApothecaries", "");
            UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeWizard", "wizard", "Properties.AwayWizard", "");
            UiUtils.AddGridNumberComparisonControls(GridGlobal, false,
                "Properties.HomeBribes", "bribes", "Properties.AwayBribes", "");
        }

        /// <summary>
        /// Subscribes to item changes so the first event gets selected once events arrive in an
        /// empty list. It then sizes the pitch once, from the heights that are now laid out.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((INotifyCollectionChanged)EventLogListView.Items).CollectionChanged += ListView_CollectionChanged;
            Window_SizeChanged(sender, e);
        }

        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread, so all control access goes through the
        /// dispatcher.
        /// </summary>
        private void OnPlaybackTimer(Object source, ElapsedEventArgs e)
        {
            if (playBackCalls != playBackCompletions)
            {
                // The dispatcher has not finished processing the last tick
                // Skip this one and start the timer again
                playbackTimer.Start();
                return;
            }

            ++playBackCalls;
            // Invoke blocks this timer thread until the step has run on the UI thread.
            Dispatcher.Invoke(delegate
            {
                // A step that Stop or a navigation button overtook moves nothing.
                if (playing && EventLogListView.SelectedIndex < EventLogListView.Items.Count - 1)
                {
                    EventLogListView.SelectedIndex++;
                    // Restarting after the selection change means the next interval is measured
                    // from the end of this step.
                    playbackTimer.Start();
                }
                else
                {
                    playbackTimer.Enabled = false;
                }

                // Counted inside the dispatched delegate, so the next tick is accepted only once
                // this step is fully done.
                ++playBackCompletions;
            });
        }

        /// <summary>
        /// The sender is an ItemCollection, so the owning ListView is found by scanning this
        /// window's visual children for the one whose Items match.
        /// </summary>
        private void ListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ListView parentListView = null;
            ItemCollection collection = sender as ItemCollection;
            foreach (ListView lv in UiUtils.GetVisualChildren<ListView>(this))
            {
                if (collection == lv.Items)
                {
                    parentListView = lv;
                    break;
                }
            }
            if (parentListView is null)
            {
                UiUtils.ErrorMessage(Logger, "Failed to find parent listView of collection changed event");
                return;
            }

            // Selects item 0 when items are added or reset while nothing is selected, so a freshly
            // loaded log shows its first event. Removals never force a selection.
            if (e.Action != NotifyCollectionChangedAction.Remove &&
                collection.Count > 0 &&
                parentListView.SelectedIndex < 0)
            {
                parentListView.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Passing the parser that is already set returns early, leaving the logger and view model
        /// untouched.
        /// </summary>
        public void SetReplayParser(Logger loggerParam, ReplayParser parser)
        {
            if (parser == ViewModel.Parser)
            {
                return;
            }
            // The logger is given to the window and view model before the parser is assigned.
            Logger = loggerParam;
            ViewModel.Logger = loggerParam;
            ViewModel.Parser = parser;
        }

        #region Window Event Handlers

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void ShowLogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // ActivateWindow supplies the log window, which is then pointed at this window's
            // logger.
            LogWindow logWin = UiUtils.ActivateWindow<LogWindow>() as LogWindow;
            logWin.SetLogger(Logger);
        }

        private void ShowDiceLuckCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiceLuckWindow luckWin = UiUtils.ActivateWindow<DiceLuckWindow>() as DiceLuckWindow;
            // Hands the dice luck window the parser of the replay currently shown.
            luckWin.SetReplayParser(Logger, ViewModel.Parser);
        }

        void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Controls Event Handlers
        /// <summary>
        /// Cell size is the free height divided by the pitch rows. For example, a dock height of
        /// 800, a menu height of 20 and an offset of 30 leave 750, which gives 50 with 15 rows.
        /// Font size is 70% of the cell, truncated, and the paddings are 8% and 23% of the cell.
        /// Window_Loaded also calls this method, which is why it takes RoutedEventArgs.
        /// </summary>
        private void Window_SizeChanged(object sender, RoutedEventArgs e)
        {
            double offset = PitchItemsControl.Margin.Top + PitchItemsControl.Margin.Bottom +
                            PitchItemsControl.Padding.Top + PitchItemsControl.Padding.Bottom;
            ViewModel.Pitch.PitchCellSize = (int)(MainDockPanel.ActualHeight - MainMenu.ActualHeight - offset) / ViewModel.Pitch.PitchRows;
            ViewModel.Pitch.PitchTeamFontSize = (int)(ViewModel.Pitch.PitchCellSize * 0.7f);
            ViewModel.Pitch.TopTeamPadding = new Thickness(0, ViewModel.Pitch.PitchCellSize * 0.08f, 0, 0);
            ViewModel.Pitch.BottomTeamPadding = new Thickness(0, 0, 0, ViewModel.Pitch.PitchCellSize * 0.23f);
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the clicked element to the nearest Border, because the
            // click may land on a child inside the cell.
            DependencyObject parent = ((e.OriginalSource) as DependencyObject);

            while (!((parent == null) || (parent is Border)))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent == null)
            {
                return;
            }
            Border border = parent as Border;

            if (border.Name != "PitchCellBorder")
            {
                return;
            }
            string tagString = border.Tag.ToString();
            // The tag must be two integers joined by 'x'. Any other token count throws, and
            // int.Parse throws on non-numeric parts. The second token is passed as the first
            // argument.
            string[] tokens = tagString.Split(new char[] { 'x' });
            if (tokens.Length != 2)
            {
                throw new Exception("Invalid border tag: " + tagString);
            }

            ViewModel.SetSelectedPlayer(int.Parse(tokens[1]), int.Parse(tokens[0]));
        }

        private void EventLogSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            // A cleared selection passes null to SetCurrentEvent.
            EventEntry ee = lv.SelectedItem as EventEntry;
            ViewModel.SetCurrentEvent(ee);
            lv.ScrollIntoView(lv.SelectedItem);

            // Focusing the item container lets keyboard navigation continue from the new
            // selection. The container can be null when no container exists yet, hence the
            // null-conditional call.
            ListViewItem lvi = EventLogListView.ItemContainerGenerator.ContainerFromIndex(EventLogListView.SelectedIndex) as ListViewItem;
            lvi?.Focus();
        }

        private void Button_PrevEvent(object sender, RoutedEventArgs e)
        {
            // Every manual navigation ends playback first, so a pending tick moves nothing.
            playbackTimer.Enabled = playing = false;
            if (EventLogListView.SelectedIndex > 0)
            {
                EventLogListView.SelectedIndex--;
            }
        }

        private void Button_NextEvent(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            if (EventLogListView.SelectedIndex < EventLogListView.Items.Count - 1)
            {
                EventLogListView.SelectedIndex++;
            }
        }

        private void Button_PrevTurn(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            // The view model picks the target index; the selection change then updates the current
            // event.
            EventLogListView.SelectedIndex = ViewModel.GetPrevTurnEvent();
        }

        private void Button_NextTurn(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            EventLogListView.SelectedIndex = ViewModel.GetNextTurnEvent();
        }

        /// <summary>
        /// Text that does not parse is replaced with the current event id. A value that differs is
        /// clamped into the list: with 12 items, 40 becomes 11 and -3 becomes 0. If the list is
        /// empty, the clamp gives -1, which clears the selection.
        /// </summary>
        private void EventIdBox_LostFocus(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            TextBox box = sender as TextBox;
            int id = 0;
            try
            {
                id = int.Parse(box.Text);
            }
            catch
            {
                box.Text = ViewModel.Properties.EventId.ToString();
                return;
            }
            if (id != ViewModel.Properties.EventId)
            {
                if (id < 0) id = 0;
                if (id > EventLogListView.Items.Count - 1) id = EventLogListView.Items.Count - 1;
                EventLogListView.SelectedIndex = id;
                box.Text = id.ToString();
            }
        }

        /// <summary>
        /// Return reuses the lost-focus logic, so pressing Enter jumps without leaving the box.
        /// </summary>
        private void EventIdBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                EventIdBox_LostFocus(sender, e);
            }
        }

        /// <summary>
        /// Play always resets to the slowest speed: index 0, 320 ms, shown as "1x".
        /// </summary>
        private void ButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            PlaybackSpeedIndex = 0;
            playbackTimer.Interval = playbackSpeeds[PlaybackSpeedIndex];
            playbackTimer.Enabled = playing = true;
        }

        /// <summary>
        /// Stop keeps the current speed index and only reapplies its interval.
        /// </summary>
        private void ButtonStop_Click(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            playbackTimer.Interval = playbackSpeeds[PlaybackSpeedIndex];
        }

        /// <summary>
        /// Each press goes one step faster, for example from index 0 to 1 (160 ms, "2x"). At 5 ms
        /// it stays clamped at the last index.
        /// </summary>
        private void ButtonFF_Click(object sender, RoutedEventArgs e)
        {
            PlaybackSpeedIndex++;
            if (PlaybackSpeedIndex >= playbackSpeeds.Length)
            {
                PlaybackSpeedIndex = playbackSpeeds.Length - 1;
            }
            playbackTimer.Interval = playbackSpeeds[PlaybackSpeedIndex];
            playbackTimer.Enabled = playing = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed with Alt arrive as Key.System, with the real key in SystemKey.
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);
            if (key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftCtrl || key == Key.RightCtrl
                || key == Key.LeftAlt || key == Key.RightAlt
                || key == Key.LWin || key == Key.RWin)
            {
                // Modifer keypress - don't reset other stuff
            }
            else if (key == Key.G && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // Ctrl+G focuses the event-id box and selects its text, so typing replaces the
                // number.
                e.Handled = true;
                Keyboard.Focus(EventIdBox);
                EventIdBox.SelectAll();
            }
        }

        /// <summary>
        /// Also handles key events, but only Return counts. The event source must lie inside a
        /// ListViewItem, so clicks on headers or scrollbars are ignored.
        /// </summary>
        private void EventLogListView_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            ListView lv = sender as ListView;
            if (lv.SelectedIndex < 0) return;

            if (e is KeyEventArgs)
            {
                if ((e as KeyEventArgs).Key != Key.Return) return;
            }

            DependencyObject parent = ((e.OriginalSource) as DependencyObject);
            while (!((parent == null) || (parent is ListViewItem)))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent == null) return;

            EventEntry entry = lv.SelectedItem as EventEntry;
            // With no luck data on the selected entry, it searches outward from its EventId, used
            // as an index into Events, checking the lower index before the upper at each distance.
            // For example, from entry 10 with luck data at 7 and 13, offset 3 finds 7 first. If
            // nothing is found, no window opens.
            if (entry.LuckEvent == null)
            {
                ObservableCollection<EventEntry> events = ViewModel.Parser.MatchParser.EventLog.Events;
                for(int offset = 0; offset < events.Count; ++offset)
                {
                    int indexLower = (entry.EventId - offset);
                    if (indexLower >= 0 && events[indexLower].LuckEvent != null)
                    {
                        entry = events[indexLower];
                        break;
                    }

                    int indexUpper = (entry.EventId + offset);
                    if (indexUpper < events.Count && events[indexUpper].LuckEvent != null)
                    {
                        entry = events[indexUpper];
                        break;
                    }
                }
            }
            if (entry.LuckEvent != null)
            {
                DiceLuckWindow luckWin = UiUtils.ActivateWindow<DiceLuckWindow>() as DiceLuckWindow;
                luckWin.SetReplayParser(Logger, ViewModel.Parser);
                luckWin.SetNearestLuckEventIndex(entry.LuckEvent.LuckEventId);
                e.Handled = true;
            }
        }

        #endregion
    }
}
