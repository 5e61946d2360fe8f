/*
 * Connects a parsed replay to the window: it publishes team and match information into
 * ReplayViewModelProperties and drives the pitch through PitchModel. Assigning Parser fills in the
 * team details and jumps to the first event, after which SetCurrentEvent, by id or by entry,
 * redraws the pitch and copies the per-event match state, such as turns, scores, weather, rerolls
 * and inducements, into Properties. GetPrevTurnEvent and GetNextTurnEvent only compute an event
 * index for navigation and leave showing it to the caller. SetSelectedPlayer reads the player at a
 * board square for the current event and moves the single selection highlight on the pitch.
 */
using BB2Replayer.Database;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.Types;
using BB2Replayer.Replay;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace BB2Replayer.ViewModel
{
    public class ReplayViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string PropertyText)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyText));
        }

        /// <summary>
        /// Created in the constructor; SetCurrentEvent and SetSelectedPlayer both assume it is set.
        /// </summary>
        public PitchModel Pitch { get; set; }
        public ReplayViewModelProperties Properties { get; set; } = new ReplayViewModelProperties();

        public Logger Logger
        {
            get => logger;
            set
            {
                logger = value;
                NotifyPropertyChanged("Logger");
            }
        }

        private Logger logger = new Logger();

        /// <summary>
        /// _parser is stored first because the calls below, including SetCurrentEvent, read it
        /// through both Parser and _parser. The event log must hold at least one event, since
        /// Events[0] is shown immediately.
        /// </summary>
        public ReplayParser Parser
        {
            get => _parser;
            set
            {
                _parser = value;

                teams[0] = _parser.MatchParser.GetTeamParser(0).Team;
                teams[1] = _parser.MatchParser.GetTeamParser(1).Team;
                // The status bar and the window title get the same "Name (Race) vs Name (Race)"
                // text, with team 0 first.
                Properties.StatusBarText = teams[0].Name + " (" + teams[0].Race.GetLabel() + ") vs " + teams[1].Name + " (" + teams[1].Race.GetLabel() + ")";
                Properties.WindowTitle = teams[0].Name + " (" + teams[0].Race.GetLabel() + ") vs " + teams[1].Name + " (" + teams[1].Race.GetLabel() + ")";

                _parser.MatchParser.GetShortTeamNames(out string home, out string away);

                Properties.HomeShortName = home;
                Properties.AwayShortName = away;

                SetCurrentEvent(Parser.MatchParser.EventLog.Events[0]);
                NotifyPropertyChanged("Parser");
            }
        }
        private ReplayParser _parser;

        /// <summary>
        /// Index 0 is the home team and 1 the away team, cached from the parser's team parsers when
        /// Parser is set.
        /// </summary>
        private Database.Team[] teams = new Database.Team[2];

        /// <summary>
        /// Scans backward from the event before the current one and returns the first EndTurn or
        /// GameFinished found. For example, at event 10 with an EndTurn at 4, it returns 4; with no
        /// such event it returns 0, and at event 0 the loop does not run, so it returns 0.
        /// </summary>
        public int GetPrevTurnEvent()
        {
            int index = Properties.EventId;

            for (int i = Properties.EventId - 1; i >= 0; i--)
            {
                EventEntry e = Parser.MatchParser.EventLog.Events[i];
                index = i;
                if (e.Type == EventType.EndTurn ||
                    e.Type == EventType.GameFinished)
                {
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Scans forward from the next event and returns the first EndTurn or GameFinished. If
        /// there is none, it returns the last index, Count - 1; at the last event it returns the
        /// current id.
        /// </summary>
        public int GetNextTurnEvent()
        {
            int index = Properties.EventId;

            for (int i = Properties.EventId + 1; i < Parser.MatchParser.EventLog.Events.Count; i++)
            {
                EventEntry e = Parser.MatchParser.EventLog.Events[i];
                index = i;
                if (e.Type == EventType.EndTurn ||
                    e.Type == EventType.GameFinished)
                {
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Requires Application.Current to be the App, since the theme colors are read from its
        /// Settings.
        /// </summary>
        public ReplayViewModel()
        {
            App app = (Application.Current as App);
            Color HomeColor = (Color)ColorConverter.ConvertFromString(app.Settings.Theme.HomeTeam);
            Color AwayColor = (Color)ColorConverter.ConvertFromString(app.Settings.Theme.AwayTeam);
            // These team brushes use the theme colors at full opacity, unlike the pitch labels,
            // which lower alpha to 47.
            Properties.HomeTeamBrush = new SolidColorBrush(HomeColor); 
            Properties.AwayTeamBrush = new SolidColorBrush(AwayColor); 
            Properties.SelectedTeamBrush = (Brush)Application.Current.FindResource("BorderBrush");

            Pitch = new PitchModel();
        }

        /// <summary>
        /// The one cell currently highlighted, so that the next selection can collapse it; a later
        /// UpdatePitch also collapses it without clearing this reference.
        /// </summary>
        PitchCell lastSelectedCell = null;

        /// <summary>
        /// Takes board coordinates, the same x and y that GetPitchCellFromBBPos uses, and reads the
        /// player as of currentEvent, so an event must already have been set. An empty square
        /// resets every field to "-" and the team brush to BorderBrush.
        /// </summary>
        public void SetSelectedPlayer(int x, int y)
        {
            Vec2i pos = new Vec2i(x, y);

            PlayerParser playerParser = Parser.MatchParser.GetPlayerFromPos(pos, currentEvent.EventId);
            if (playerParser == null)
            {
                Properties.PlayerName = "-";
                Properties.PlayerType = "-";
                Properties.PlayerMA = "-";
                Properties.PlayerST = "-";
                Properties.PlayerAG = "-";
                Properties.PlayerAV = "-";
                Properties.PlayerSkills = "-";
                Properties.PlayerInjuries = "-";

                Properties.SelectedTeamBrush = (Brush)Application.Current.FindResource("BorderBrush");
            }
            else
            {
                Player player = playerParser.Player;
                // The stats below come from the single PlayerMatch entry, so any other count stops
                // the method with an exception before anything is displayed.
                if (player.PlayerMatches.Count != 1)
                {
                    throw new Exception("Panic, player in playerParser in MatchParser does not have exactly one playerMatch, it has " + player.PlayerMatches.Count);
                }
                PlayerMatch currentMatch = player.PlayerMatches.Values.First();

                Properties.PlayerName = player.Name + " [" + playerParser.MatchPlayerId + "]";
                Properties.PlayerType = player.Type.GetLabel();
                // The attributes and casualties come from StatsStart, so they stay the same
                // whichever event is current.
                Properties.PlayerMA = currentMatch.StatsStart.MA.ToString();
                Properties.PlayerST = currentMatch.StatsStart.ST.ToString();
                Properties.PlayerAG = currentMatch.StatsStart.AG.ToString();
                Properties.PlayerAV = currentMatch.StatsStart.AV.ToString();
                // Skill labels are joined with newlines, with a newline added only before the
                // second and later labels; a player with no skills shows "-".
                if (currentMatch.Skills.Count > 0)
                {
                    Properties.PlayerSkills = "";
                    foreach (SkillType skill in currentMatch.Skills)
                    {
                        if (Properties.PlayerSkills.Length > 0)
                        {
                            Properties.PlayerSkills += '\n';
                        }
                        Properties.PlayerSkills += skill.GetLabel();
                    }
                }
                else
                {
                    Properties.PlayerSkills = "-";
                }
                if (currentMatch.StatsStart.Casualties.Count > 0)
                {
                    Properties.PlayerInjuries = "";
                    foreach (CasualtyType casualty in currentMatch.StatsStart.Casualties)
                    {
                        if (Properties.PlayerInjuries.Length > 0)
                        {
                            Properties.PlayerInjuries += '\n';
                        }
                        Properties.PlayerInjuries += casualty.GetShortLabel();
                    }
                }
                else
                {
                    Properties.PlayerInjuries = "-";
                }
                // TeamId 0 uses the home brush and any other value the away brush.
                if (playerParser.TeamId == 0)
                {
                    Properties.SelectedTeamBrush = (Brush)Application.Current.FindResource("HomeTeamColorBrush");
                }
                else
                {
                    Properties.SelectedTeamBrush = (Brush)Application.Current.FindResource("AwayTeamColorBrush");
                }
            }
            Properties.ClickedCell = "Position: " + x + "x" + y;

            // Collapsing the previous cell before lighting the new one keeps at most one highlight
            // set through this method.
            if (!ReferenceEquals(lastSelectedCell, null))
            {
                lastSelectedCell.HighlightEnabled = System.Windows.Visibility.Collapsed;
            }
            PitchCell cell = Pitch.GetPitchCellFromBBPos(x, y);
            cell.HighlightEnabled = System.Windows.Visibility.Visible;
            lastSelectedCell = cell;
        }

        /// <summary>
        /// Does nothing when the parser, match parser or event log is missing, or when GetEvent
        /// returns null for the id.
        /// </summary>
        public void SetCurrentEvent(int EventId)
        {
            try
            {
                if (!ReferenceEquals(Parser, null) &&
                    !ReferenceEquals(Parser.MatchParser, null) &&
                    !ReferenceEquals(Parser.MatchParser.EventLog, null))
                {
                    EventEntry e = Parser.MatchParser.EventLog.GetEvent(EventId);
                    if (e != null)
                    {
                        SetCurrentEvent(e);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception that carries only the original
                // message text, prefixed with this method's name.
                throw new Exception("Exception in ReplayViewModel.SetCurrentEvent: " + e.Message);
            }
        }

        EventEntry currentEvent = null;

        /// <summary>
        /// Storing before the null check means a null entry clears currentEvent and leaves the
        /// display unchanged, after which SetSelectedPlayer cannot look up players.
        /// </summary>
        public void SetCurrentEvent(EventEntry _event)
        {
            currentEvent = _event;
            if (_event == null)
            {
                return;
            }
            Properties.EventId = currentEvent.EventId;
            // The pitch is redrawn with the parser passed in explicitly, before the match-state
            // fields are updated.
            Pitch.UpdatePitch(currentEvent, Parser);
            EventLog eventLog = Parser.MatchParser.EventLog;

            // Each MatchState query is made for this event id, so turns, scores, weather, rerolls,
            // wizards, bribes and apothecaries reflect that moment of the match.
            eventLog.MatchState.GetTurns(currentEvent.EventId, out int homeTurn, out int awayTurn, out int activeTeamIndex);
            Properties.HomeTurn = homeTurn;
            Properties.AwayTurn = awayTurn;

            eventLog.MatchState.GetScores(currentEvent.EventId, out int homeScore, out int awayScore);
            Properties.HomeScore = homeScore;
            Properties.AwayScore = awayScore;
            Properties.CurrentWeather = "Weather: " + eventLog.MatchState.GetWeather(currentEvent.EventId).GetLabel();
            eventLog.MatchState.GetRerolls(currentEvent.EventId, out int homeRerolls, out int awayRerolls);
            Properties.HomeRerolls = homeRerolls;
            Properties.AwayRerolls = awayRerolls;

            eventLog.MatchState.GetWizards(currentEvent.EventId, out int homeWizard, out int awayWizard);
            Properties.HomeWizard = homeWizard;
            Properties.AwayWizard = awayWizard;

            eventLog.MatchState.GetBribes(currentEvent.EventId, out int homeBribes, out int awayBribes);
            Properties.HomeBribes = homeBribes;
            Properties.AwayBribes = awayBribes;

            eventLog.MatchState.GetApothecaries(currentEvent.EventId, out int homeApo, out int awayApo);
            Properties.HomeApothecaries = homeApo;
            Properties.AwayApothecaries = awayApo;

            // FAME and Babes come straight from the team parsers with no event id, so they do not
            // change as events change.
            Properties.HomeFame = _parser.MatchParser.GetTeamParser(0).FAME;
            Properties.AwayFame = _parser.MatchParser.GetTeamParser(1).FAME;
            Properties.HomeBabes = _parser.MatchParser.GetTeamParser(0).Babes;
            Properties.AwayBabes = _parser.MatchParser.GetTeamParser(1).Babes;

           
            // Half 0 shows "First half" and any other value shows "Second half".
            Properties.CurrentHalf = eventLog.MatchState.GetCurrentHalf(currentEvent.EventId) == 0 ? "First half" : "Second half";
            // -1 shows the neutral BorderBrush, 0 home and 1 away; any other value leaves the
            // previous brush in place.
            switch (activeTeamIndex)
            {
                case -1:
                    Properties.ActiveTeamBrush = (Brush)Application.Current.FindResource("BorderBrush");
                    break;
                case 0:
                    Properties.ActiveTeamBrush = (Brush)Application.Current.FindResource("HomeTeamColorBrush");
                    break;
                case 1:
                    Properties.ActiveTeamBrush = (Brush)Application.Current.FindResource("AwayTeamColorBrush");
                    break;
            }
        }
    }
}
