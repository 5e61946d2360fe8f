/*
 * Shows a match's luck events as a filterable list beside a chart of per-team aggregates, and
 * keeps the list selection, a vertical current-event bar and the view model's current event in
 * step. The constructor adds one check box per luck type to TogglePanel. SetReplayParser rebuilds
 * the chart from the view model's aggregates and hooks LuckEventFilter, which reads those check
 * boxes, onto the list's default view. Chart clicks, the turn and event buttons, the id box and
 * playback all act by changing the list selection, and EventLogSelectionChanged then updates the
 * view model and moves the bar. Playback uses a one-shot timer that each step re-arms, gated by
 * the playing flag and a pair of step counters.
 */
using BB2Replayer.Database.Types;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Utils;
using InteractiveDataDisplay.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Interaction logic for DiceLuckWindow.xaml
    /// </summary>
    public partial class DiceLuckWindow : Window
    {
        /// <summary>
        /// Assigned only in SetReplayParser, so the chart-click handler and the log window receive
        /// whatever logger the last parser came with.
        /// </summary>
        private UI.Logger logger;
        /// <summary>
        /// Maps each legend check box to the line it shows or hides. Both are rebuilt on every new
        /// parser, so CheckBox_Checked can look up the sender directly.
        /// </summary>
        Dictionary<CheckBox, LineGraph> Graphs = new Dictionary<CheckBox, LineGraph>();

        /// <summary>
        /// One bar instance reused across parsers: SetReplayParser re-adds it after clearing the
        /// chart, and EventLogSelectionChanged replots it at the selected event's id.
        /// </summary>
        private LineGraph selectedEventLineGraph = new LineGraph();
        public ViewModel.DiceLuck.DiceLuckViewModel ViewModel { get; private set; }

        /// <summary>
        /// Raised on a thread-pool thread, so OnPlaybackTimer marshals each step to the UI through
        /// the Dispatcher.
        /// </summary>
        private Timer playbackTimer = new System.Timers.Timer();
        /// <summary>
        /// Incremented on the timer thread before a step is queued, and matched by
        /// playBackCompletions on the UI thread once the step ends. While they differ, a step is
        /// still in flight.
        /// </summary>
        private uint playBackCalls;
        private uint playBackCompletions;
        /// <summary>Set by Play and FF, cleared by Stop, navigation and closing.</summary>
        private bool playing;
        private int _playbackSpeedIndex;
        /// <summary>
        /// Setting this also updates the speed label to index + 1, so index 0 shows "1x" and the
        /// last index shows "7x".
        /// </summary>
        private int PlaybackSpeedIndex
        {
            get { return _playbackSpeedIndex; }
            set
            {
                _playbackSpeedIndex = value;
                ViewModel.Properties.PlayBackSpeedMultiplier = $"{(_playbackSpeedIndex + 1).ToString()}x";
            }
        }

        /// <summary>
        /// Milliseconds between playback steps, indexed by PlaybackSpeedIndex. Each entry halves
        /// the one before, from 320 ms down to 5 ms.
        /// </summary>
        private int[] playbackSpeeds = { 320, 160, 80, 40, 20, 10, 5 };
        /// <summary>
        /// Largest absolute y over all aggregate lines of the current parser. It sets the
        /// half-height of the current-event bar.
        /// </summary>
        private double maxAbsY;

        public DiceLuckWindow()
        {
            InitializeComponent();
            ViewModel = new ViewModel.DiceLuck.DiceLuckViewModel();
            // Every binding path in this window, such as "Properties.HomeTeamName", resolves
            // against this view model.
            DataContext = ViewModel;

            // The toggles must exist before SetReplayParser installs LuckEventFilter, because the
            // filter finds them by name.
            PopulateTogglePanel();
            PopulateMatchLuckControls();
            PopulateChartTitleControls();

            playbackTimer.Elapsed += OnPlaybackTimer;
            // Uses the getter only. The backing field is still 0, so the first interval is 320 ms
            // and the setter, which needs the view model, does not run here.
            playbackTimer.Interval = playbackSpeeds[PlaybackSpeedIndex];
            playbackTimer.Enabled = false;
            // One-shot: each step re-arms the timer itself, so no second tick can start while a
            // step is being handled.
            playbackTimer.AutoReset = false;
            // Clearing playing as well as the timer makes a step that is already queued select
            // nothing once the window has closed.
            Closed += (sender, e) => playbackTimer.Enabled = playing = false;
        }

        /// <summary>
        /// Looks up the toggle named "Toggle" plus the event's type. A null check state counts as
        /// unchecked. Items that are not LuckEvents, and types with no toggle (Total is skipped
        /// when the toggles are built), always pass.
        /// </summary>
        private bool LuckEventFilter(object item)
        {
            if (item is LuckEvent evt)
            {
                foreach (var child in TogglePanel.Children)
                {
                    if (child is CheckBox chkBox
                        && chkBox.Name == $"Toggle{evt.Type.ToString()}")
                    {
                        return true == chkBox.IsChecked;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Re-applies the filter after a toggle changes, then scrolls so that the selection, if it
        /// is still visible, stays in view.
        /// </summary>
        private void ToggleVisibleEvents(object sender, RoutedEventArgs e)
        {
            if (EventLogListView.ItemsSource != null)
            {
                CollectionViewSource.GetDefaultView(EventLogListView.ItemsSource).Refresh();
                EventLogListView.ScrollIntoView(EventLogListView.SelectedItem);
            }
        }

        /// <summary>
        /// Adds a check box and label pair for every luck type except Total. All start checked, so
        /// the list first shows every event.
        /// </summary>
        private void PopulateTogglePanel()
        {
            // Populate ToggleVisibleEvents and event counts
            foreach (LuckType type in Enum.GetValues(typeof(LuckType)))
            {
                if (type == LuckType.Total)
                    continue;

                var toggle = new CheckBox()
                {
                    Name = $"Toggle{type.ToString()}",
                    IsChecked = true,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                toggle.Checked += ToggleVisibleEvents;
                toggle.Unchecked += ToggleVisibleEvents;
                toggle.PreviewMouseRightButtonUp += ToggleBox_PreviewMouseRightButtonUp;
                toggle.Margin = new Thickness(10, 0, 0, 0);
                TogglePanel.Children.Add(toggle);

                var label = UiUtils.CreateTextBlock(type.GetLabel());
                label.VerticalAlignment = VerticalAlignment.Center;
                label.FontSize = 16;
                label.Margin = new Thickness(0, 0, 0, 1);
                TogglePanel.Children.Add(label);
            }
        }

        /// <summary>
        /// Right-click isolates or restores. If the clicked box is checked and at least one other
        /// box is checked, every other box is cleared. Otherwise, for example when the clicked box
        /// is already the only one shown, every box is checked again. The clicked box always ends
        /// checked.
        /// </summary>
        private void ToggleBox_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // If right clicking a toggle, set all to hidden except the selected one
            var clickedBox = sender as CheckBox;
            bool othersNotVisible = true;
            foreach (var child in TogglePanel.Children)
            {
                // The panel also holds labels. For those, `as` gives null and the pattern test
                // below skips them.
                var childBox = child as CheckBox;
                if (childBox != clickedBox
                    && childBox is CheckBox chkBox
                    && chkBox.IsChecked == true)
                {
                    othersNotVisible = false;
                }
            }
            // Example: clicked checked, another checked gives false (isolate). Clicked unchecked
            // gives true (show all).
            var boolToSet = !othersNotVisible && clickedBox.IsChecked == true ? false : true;
            foreach (var child in TogglePanel.Children)
            {
                var childBox = child as CheckBox;
                if (childBox != clickedBox && childBox is CheckBox chkBox)
                {
                    chkBox.IsChecked = boolToSet;
                }
            }
            clickedBox.IsChecked = true;
        }

        /// <summary>
        /// Each call adds one comparison row bound to a home and an away property. The first call's
        /// returned text blocks form the header, where indexes 0 and 2 are the home and away names
        /// and take the team colours.
        /// </summary>
        private void PopulateMatchLuckControls()
        {
            // Populate match luck grid controls
            var homeAwayTextBlocks = UiUtils.AddGridNumberComparisonControls(GridFinalLuck, false, "Properties.HomeShortName", "Luck", "Properties.AwayShortName", "");
            foreach (var control in homeAwayTextBlocks)
            {
                control.FontWeight = FontWeights.Bold;
            }
            homeAwayTextBlocks[0].SetBinding(TextBlock.ForegroundProperty, new Binding("Properties.HomeTeamBrush"));
            homeAwayTextBlocks[2].SetBinding(TextBlock.ForegroundProperty, new Binding("Properties.AwayTeamBrush"));

            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeTotal", "Total", "Properties.AwayTotal", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeMove", "Move", "Properties.AwayMove", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeBlock", "Block", "Properties.AwayBlock", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeArmour", "Armour", "Properties.AwayArmour", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeInjury", "Injury", "Properties.AwayInjury", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeCasualty", "Casualty", "Properties.AwayCasualty", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeBallHandling", "Ball", "Properties.AwayBallHandling", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeKickOff", "Kickoff", "Properties.AwayKickOff", "");
            UiUtils.AddGridNumberComparisonControls(GridFinalLuck, true, "Properties.HomeMisc", "Misc", "Properties.AwayMisc", "");

            UiUtils.AddGridHeader(GridSelectedLuck, "Selected Luck Event", "", true);
            // The selected-event row binds the two entries of the current event's Modifiers and
            // shows its Type as the row label.
            UiUtils.AddGridNumberComparisonControls(GridSelectedLuck, true, "Properties.LuckEvent.Modifiers[0]", "", "Properties.LuckEvent.Modifiers[1]", "Properties.LuckEvent.Type");
        }
        
        /// <summary>
        /// Builds "(Home) name vs name (Away)", where each name is bound to the team's name and
        /// colour.
        /// </summary>
        private void PopulateChartTitleControls()
        {
            // Set up the controls above the chart to display team names

            // Home
            ChartTitlePanel.Children.Add(UiUtils.CreateTextBlock("(Home) "));
            var homeText = UiUtils.CreateTextBlock("");
            homeText.Margin = new Thickness(0, 0, 0, 5);
            homeText.SetBinding(TextBlock.TextProperty, new Binding("Properties.HomeTeamName"));
            homeText.SetBinding(TextBlock.ForegroundProperty, new Binding("Properties.HomeTeamBrush"));
            ChartTitlePanel.Children.Add(homeText);

            ChartTitlePanel.Children.Add(UiUtils.CreateTextBlock(" vs "));

            // Away
            var awayText = UiUtils.CreateTextBlock("");
            awayText.Margin = new Thickness(0, 0, 0, 5);
            awayText.SetBinding(TextBlock.TextProperty, new Binding("Properties.AwayTeamName"));
            awayText.SetBinding(TextBlock.ForegroundProperty, new Binding("Properties.AwayTeamBrush"));
            ChartTitlePanel.Children.Add(awayText);
            ChartTitlePanel.Children.Add(UiUtils.CreateTextBlock(" (Away)"));
        }

        /// <summary>
        /// Walks the filtered view for the first visible event whose id is at least index, and
        /// selects whichever of it or the previous visible event is nearer. A tie goes to the
        /// previous one. If no visible event reaches index, the selection is left unchanged. This
        /// relies on the view listing ids in ascending order.
        /// </summary>
        public void SetNearestLuckEventIndex(int index)
        {
            LuckEvent prevEvent = null;
            foreach (var evt in CollectionViewSource.GetDefaultView(EventLogListView.ItemsSource))
            {
                LuckEvent thisEvent = evt as LuckEvent;
                if (index <= thisEvent.LuckEventId)
                {
                    if (prevEvent == null)
                    {
                        // First index is greater than target
                        EventLogListView.SelectedItem = evt;
                        return;
                    }
                    // Example: index 10 with neighbours 8 and 12 gives distances 2 and 2, which is
                    // not strictly greater, so event 8 is selected.
                    if (Math.Abs(index - prevEvent.LuckEventId) > Math.Abs(index - thisEvent.LuckEventId))
                    {
                        EventLogListView.SelectedItem = evt;
                        return;
                    }
                    else
                    {
                        // Target is closest to previous event
                        EventLogListView.SelectedItem = prevEvent;
                        return;
                    }
                }
                prevEvent = thisEvent;
            }
        }

        private void Chart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (ViewModel.Parser == null)
                    return;

                // Plot the mouse position on a range 0 to log length
                var position = e.GetPosition(ChartGrid);
                if (position.X < 0 || position.Y < 0 || position.X > ChartGrid.ActualWidth || position.Y > ChartGrid.ActualHeight)
                    return;
                // Maps the click's x across the grid width onto 0 to count - 1, rounding by adding
                // 0.5 before truncating. Example: width 400, 101 events, x 198 gives 198 * 100 /
                // 400 + 0.5 = 50.
                int index = (int)((position.X * (ViewModel.Parser.MatchParser.EventLog.LuckEvents.Count - 1)) / ChartGrid.ActualWidth + 0.5);
                // Hidden events cannot be selected, so the nearest visible one is chosen.
                SetNearestLuckEventIndex(index);
            }
            catch (Exception except)
            {
                logger.Error($"Mousefail: {except.Message}");
            }
        }

        /// <summary>
        /// Adds one aggregate line for a luck type and team, plus its legend entry, and returns
        /// that series' largest y through maxAbsY. Only Total lines start visible and thicker.
        /// </summary>
        private void DrawGraph(LuckType type, int team, out double maxAbsY)
        {
            string teamAndAggregation = $"{type.GetLabel()} - {ViewModel.Parser.MatchParser.GetTeamName(team)}";
            ViewModel.GetAggregate((type, team), out List<int> xData, out List<double> yData, out maxAbsY);

            // Generate color
            Color colour;
            double thickness = type == LuckType.Total ? 3 : 1.5;
            Visibility visibility = type == LuckType.Total ? Visibility.Visible : Visibility.Collapsed;
            if (team == 0)
            {
                // Team 0 takes the theme's home colour and every other team the away colour. The
                // colour strings are parsed from the app's settings.
                colour = (Color)ColorConverter.ConvertFromString((Application.Current as App).Settings.Theme.HomeTeam);
            }
            else
            {
                colour = (Color)ColorConverter.ConvertFromString((Application.Current as App).Settings.Theme.AwayTeam);
            }
            var hsv = colour.RgbToHsv();
            // Shifts hue by 0.04 per luck type so that the lines of one team differ slightly.
            // Example: a type whose value is 3 moves the hue up by 0.08, wrapping past 1.
            hsv.H = (hsv.H + ((int)type - 1) * 0.04) % 1.0;
            colour = hsv.HsvToRgb();

            // Create Graph
            var newGraph = new LineGraph();
            ChartGrid.Children.Add(newGraph);
            newGraph.Description = teamAndAggregation;
            newGraph.Stroke = new SolidColorBrush(colour);
            newGraph.StrokeThickness = thickness;
            newGraph.Visibility = visibility;
            newGraph.Plot(xData, yData);

            // Generate Panel and toggle controls
            var newChartPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
            };
            ChartLegend.Children.Add(newChartPanel);

            var graphBox = new CheckBox()
            {
                Margin = new Thickness(0, 3, 3, 0),
                IsChecked = newGraph.Visibility == Visibility.Visible
            };
            graphBox.Checked += CheckBox_Checked;
            graphBox.Unchecked += CheckBox_Checked;
            newChartPanel.Children.Add(graphBox);
            // Registered here so the shared Checked and Unchecked handler can find this line from
            // its box.
            Graphs[graphBox] = newGraph;

            // Display the graph name in the chart legend
            var graphTextBlock = UiUtils.CreateTextBlock(teamAndAggregation);
            graphTextBlock.Padding = new Thickness(0);
            graphTextBlock.Margin = new Thickness(0);
            graphTextBlock.Foreground = newGraph.Stroke;
            graphTextBlock.FontSize = 14;
            graphTextBlock.FontWeight = FontWeights.Bold;
            newChartPanel.Children.Add(graphTextBlock);
        }

        /// <summary>
        /// Handles both Checked and Unchecked, showing or collapsing the line mapped to the sender.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            var graph = Graphs[checkBox];
            graph.Visibility = checkBox.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds everything for a new parser. The same parser instance, compared by reference,
        /// leaves the window untouched, along with its current selection and toggles.
        /// </summary>
        public void SetReplayParser(UI.Logger loggerParam, Replay.ReplayParser parser)
        {
            // If the given parser is for the same replay, do nothing
            if (parser == ViewModel.Parser)
                return;

            logger = loggerParam;
            ViewModel.Parser = parser;

            // Clearing also detaches selectedEventLineGraph, which is added back below.
            ChartGrid.Children.Clear();
            ChartLegend.Children.Clear();
            Graphs.Clear();

            maxAbsY = 0;
            // Draws two lines per luck type, including Total, in reverse enum order. Grid children
            // added later are drawn on top, so earlier enum values end up above later ones.
            foreach (LuckType type in Enum.GetValues(typeof(LuckType)).Cast<LuckType>().Reverse())
            {
                for (int team = 0; team < 2; team++)
                {
                    DrawGraph(type, team, out double tempMaxAbsY);
                    // Keeps the absolute value, so a series whose extreme is negative still sizes
                    // the bar.
                    maxAbsY = Math.Max(maxAbsY, Math.Abs(tempMaxAbsY));
                }
            }

            // Add graph to show the current event
            ChartGrid.Children.Add(selectedEventLineGraph);
            selectedEventLineGraph.Description = "Current Event";
            selectedEventLineGraph.Stroke = new SolidColorBrush(Colors.White);
            // The bar starts at x 0 until a selection moves it.
            int[] xData = { 0, 0 };
            double[] yData = { -maxAbsY, maxAbsY };
            selectedEventLineGraph.Plot(xData, yData);
            selectedEventLineGraph.Visibility = Visibility.Visible;

            // Hookup the filter
            CollectionViewSource.GetDefaultView(EventLogListView.ItemsSource).Filter = LuckEventFilter;
        }

        /// <summary>
        /// Advances playback one visible event per tick. The step runs synchronously on the UI
        /// thread through Dispatcher.Invoke.
        /// </summary>
        private void OnPlaybackTimer(object source, ElapsedEventArgs e)
        {
            // If the previous playback step hasn't completed yet, wait for the next tick
            if (playBackCalls != playBackCompletions)
            {
                // Re-arms so that playback resumes on a later tick instead of stopping.
                playbackTimer.Start();
                return;
            }
            playBackCalls++;
            Dispatcher.Invoke(
                        new Action(() =>
                        {
                            // Items.Count counts only events that pass the filter, so playback
                            // steps through visible events and disables the timer at the last one.
                            // A step that Stop or a navigation button overtook moves nothing.
                            if (playing && EventLogListView.SelectedIndex < EventLogListView.Items.Count - 1)
                            {
                                EventLogListView.SelectedIndex++;
                                playbackTimer.Start();
                            }
                            else
                            {
                                playbackTimer.Enabled = false;
                            }
                            // Counted whether or not the step moved, so the next tick is never
                            // blocked forever.
                            playBackCompletions++;
                        }));
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Always_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
        private void ShowLogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = UiUtils.ActivateWindow<LogWindow>() as LogWindow;
            window.SetLogger(logger);
        }

        /// <summary>
        /// Runs for every selection change, including the ones made by playback, the buttons and
        /// SetNearestLuckEventIndex.
        /// </summary>
        private void EventLogSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listView = sender as ListView;
            LuckEvent evt = listView.SelectedItem as LuckEvent;
            if (evt == null && EventLogListView.Items.Count > 0)
            {
                // Setting the index raises this handler again for event 0, while this outer call
                // continues with evt still null.
                EventLogListView.SelectedIndex = 0;
            }

            // Passes the event, or null, to the view model, which holds the data bound to the
            // selected-event grid.
            ViewModel.SetCurrentEvent(evt);
            listView.ScrollIntoView(listView.SelectedItem);

            // Move the Selected Event bar
            if (evt != null)
            {
                int[] xData = { evt.LuckEventId, evt.LuckEventId };
                double[] yData = { -maxAbsY, maxAbsY };
                // Redraws the bar as a vertical line at the event's id spanning plus and minus
                // maxAbsY.
                selectedEventLineGraph.Plot(xData, yData);
            }

            // focus event for arrow key control
            (EventLogListView.ItemContainerGenerator.ContainerFromIndex(EventLogListView.SelectedIndex) as ListViewItem)?.Focus();
        }

        // Control Panel Events

        private void Button_PrevEvent(object sender, RoutedEventArgs e)
        {
            // Manual navigation always stops playback first, so a queued playback step does not
            // move the selection again.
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
            // The view model supplies an event id for the turn boundary, and the nearest visible
            // event is selected.
            SetNearestLuckEventIndex(ViewModel.GetPrevTurnEvent());
        }

        private void Button_NextTurn(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            SetNearestLuckEventIndex(ViewModel.GetNextTurnEvent());
        }

        private void EventIdBox_LostFocus(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            var box = sender as TextBox;
            int toIndex = 0;
            try
            {
                // Text that is not a whole number, including empty text, restores the box to the
                // current id and changes nothing.
                toIndex = int.Parse(box.Text);
            }
            catch
            {
                box.Text = ViewModel.Properties.LuckEventId.ToString();
                return;
            }
            // Re-entering the current id does nothing.
            if (toIndex != ViewModel.Properties.LuckEventId)
            {
                if (toIndex < 0) toIndex = 0;
                // Clamps to the event ids. Example: 500 with 120 events becomes 119. The visible
                // event nearest that id is selected, since toggles may hide some.
                if (toIndex > ViewModel.Parser.MatchParser.EventLog.LuckEvents.Count - 1) toIndex = ViewModel.Parser.MatchParser.EventLog.LuckEvents.Count - 1;
                SetNearestLuckEventIndex(toIndex);
                // Rewrites the box from the view model's id, so it shows the event that was
                // actually chosen.
                box.Text = ViewModel.Properties.LuckEventId.ToString();
            }
        }

        private void EventIdBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter applies the typed id through the same path as leaving the box.
                EventIdBox_LostFocus(sender, e);
            }
        }

        private void ButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            // Play always restarts at the slowest speed, 320 ms per step.
            PlaybackSpeedIndex = 0;
            playbackTimer.Interval = playbackSpeeds[PlaybackSpeedIndex];
            playbackTimer.Enabled = playing = true;
        }

        private void ButtonStop_Click(object sender, RoutedEventArgs e)
        {
            playbackTimer.Enabled = playing = false;
            // Re-applies the interval for the current speed index without changing it.
            playbackTimer.Interval = playbackSpeeds[PlaybackSpeedIndex];
        }

        /// <summary>
        /// Each press moves one speed step faster, up to the last entry of 5 ms, and starts
        /// playback if it was stopped.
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
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftCtrl || key == Key.RightCtrl
                || key == Key.LeftAlt || key == Key.RightAlt
                || key == Key.LWin || key == Key.RWin)
            {
                // A lone modifier key press is ignored.
                return;
            }
            // Ctrl+G moves focus to the id box with its text selected, ready to type an event id.
            // Marking the event handled stops it from going further.
            if (key == Key.G && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                e.Handled = true;
                Keyboard.Focus(EventIdBox);
                EventIdBox.SelectAll();
            }
        }

        /// <summary>
        /// Takes RoutedEventArgs so that it can also serve key events, where only Enter opens the
        /// replay.
        /// </summary>
        private void LuckEventListView_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView.SelectedIndex < 0)
                return;

            // Only open event on mouse or enter
            var keyEvent = e as KeyEventArgs;
            if (keyEvent != null)
            {
                if (keyEvent.Key != Key.Enter)
                    return;
            }

            // Confirm user clicked on an item rather than blank space
            DependencyObject listViewItem = (DependencyObject)e.OriginalSource;
            // Walks up the visual tree from the element that was hit. Reaching the root without
            // finding a ListViewItem means blank space was clicked.
            while (listViewItem != null && !(listViewItem is ListViewItem))
            {
                listViewItem = System.Windows.Media.VisualTreeHelper.GetParent(listViewItem);
            }
            if (listViewItem == null)
                return;

            var luckEvent = listView.SelectedItem as LuckEvent;

            var replayWindow = UiUtils.ActivateWindow<ReplayWindow>() as ReplayWindow;
            // Opens or activates the replay window for the same parser.
            replayWindow.SetReplayParser(logger, ViewModel.Parser);

            // Uses the parent event's EventId as the index in the replay window's list.
            replayWindow.EventLogListView.SelectedIndex = luckEvent.ParentEvent.EventId;

            e.Handled = true;
        }
    }
}
