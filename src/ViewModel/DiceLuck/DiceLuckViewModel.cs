/*
 * Shows the luck statistics of one parsed replay to a WPF view. Assigning Parser copies the team
 * names, short names, theme brushes and each team's final per-category totals into the shared
 * Properties object, then selects the first luck event. Properties raises its own change
 * notifications for each copy, and this class raises one for Parser only after all copying is
 * done. SetCurrentEvent keeps LuckEvent and LuckEventId in step, GetAggregate turns one (category,
 * team) series into plot points, and the two turn-stepping methods search LuckEvents by position,
 * starting from the current LuckEventId.
 */
using BB2Replayer.Database.Types;
using BB2Replayer.Replay;
using BB2Replayer.Replay.EventEntries;
using InteractiveDataDisplay.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using static System.Math;

namespace BB2Replayer.ViewModel.DiceLuck
{
    public class DiceLuckViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private ReplayParser _parser;

        public DiceLuckViewModelProperties Properties { get; set; } = new DiceLuckViewModelProperties();

        /// <summary>
        /// Assigning a parser runs the whole load. The value must be non-null and its LuckEvents
        /// non-empty, because the setter reads Last() and [0] without checks.
        /// </summary>
        public ReplayParser Parser
        {
            get => _parser;
            set
            {
                _parser = value;
                // Theme colours come from the running App's settings as strings, which
                // ColorConverter must be able to parse into a Color.
                App app = Application.Current as App;

                Properties.HomeTeamName = _parser.MatchParser.GetTeamParser(0).Team.Name;
                Properties.AwayTeamName = _parser.MatchParser.GetTeamParser(1).Team.Name;

                Properties.WindowTitle = "(Home) " + Properties.HomeTeamName + " vs " + Properties.AwayTeamName + " (Away)";

                _parser.MatchParser.GetShortTeamNames(out string homeShortName, out string awayShortName);
                Properties.HomeShortName = homeShortName;
                Properties.AwayShortName = awayShortName;

                Properties.HomeTeamBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(app.Settings.Theme.HomeTeam));
                Properties.AwayTeamBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(app.Settings.Theme.AwayTeam));

                // Final totals are read from the last luck event only. Team index 0 is home and 1
                // is away, and each lookup needs its key to be present in that event's
                // Aggregators.
                LuckEvent lastEvent = _parser.MatchParser.EventLog.LuckEvents.Last();
                Properties.HomeTotal = lastEvent.Aggregators[(LuckType.Total, 0)];
                Properties.AwayTotal = lastEvent.Aggregators[(LuckType.Total, 1)];

                Properties.HomeKickOff = lastEvent.Aggregators[(LuckType.KickOff, 0)];
                Properties.AwayKickOff = lastEvent.Aggregators[(LuckType.KickOff, 1)];

                Properties.HomeBlock = lastEvent.Aggregators[(LuckType.Block, 0)];
                Properties.AwayBlock = lastEvent.Aggregators[(LuckType.Block, 1)];

                Properties.HomeArmour = lastEvent.Aggregators[(LuckType.Armour, 0)];
                Properties.AwayArmour = lastEvent.Aggregators[(LuckType.Armour, 1)];

                Properties.HomeInjury = lastEvent.Aggregators[(LuckType.Injury, 0)];
                Properties.AwayInjury = lastEvent.Aggregators[(LuckType.Injury, 1)];

                Properties.HomeCasualty = lastEvent.Aggregators[(LuckType.Casualty, 0)];
                Properties.AwayCasualty = lastEvent.Aggregators[(LuckType.Casualty, 1)];

                Properties.HomeMove = lastEvent.Aggregators[(LuckType.Move, 0)];
                Properties.AwayMove = lastEvent.Aggregators[(LuckType.Move, 1)];

                Properties.HomeBallHandling = lastEvent.Aggregators[(LuckType.Ball, 0)];
                Properties.AwayBallHandling = lastEvent.Aggregators[(LuckType.Ball, 1)];

                Properties.HomeMisc = lastEvent.Aggregators[(LuckType.Misc, 0)];
                Properties.AwayMisc = lastEvent.Aggregators[(LuckType.Misc, 1)];

                // The first event is selected after all values are copied, and Parser is notified
                // last, so listeners see a fully loaded Properties.
                SetCurrentEvent(Parser.MatchParser.EventLog.LuckEvents[0].LuckEventId);
                NotifyPropertyChanged("Parser");
            }
        }

        public void NotifyPropertyChanged(string PropertyText)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyText));
        }

        public void SetCurrentEvent(int EventId)
        {
            // An unknown id or a missing parser leaves the current event unchanged. Any failure is
            // rethrown as a plain Exception whose message has this method's name in front of the
            // original message.
            try
            {
                if (Parser != null && Parser.MatchParser != null && Parser.MatchParser.EventLog != null)
                {
                    LuckEvent _event = Parser.MatchParser.EventLog.GetLuckEvent(EventId);
                    if (_event != null)
                    {
                        SetCurrentEvent(_event);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Exception in DiceLuckViewModel.SetCurrentEvent: " + e.Message);
            }
        }

        public void SetCurrentEvent(LuckEvent _event)
        {
            // LuckEvent is set before LuckEventId, so its notification fires first. A null event
            // resets the id to 0.
            Properties.LuckEvent = _event;
            if (Properties.LuckEvent != null)
            {
                Properties.LuckEventId = Properties.LuckEvent.LuckEventId;
            }
            else
            {
                Properties.LuckEventId = 0;
            }
        }

        /// <summary>
        /// Builds a step series for one key: a (0, 0) origin, one point for each event that holds
        /// the key, and a closing point at the last event's id that repeats the final y. Example:
        /// events 1 to 5 with the key at 2 (0.5) and at 4 (-1.2) give x = 0, 2, 4, 5, y = 0, 0.5,
        /// -1.2, -1.2 and maxAbsY = 1.2. With no matches, x = 0 and the last id, and y = 0, 0.
        /// </summary>
        public void GetAggregate((LuckType, int) key, out List<int> x, out List<double> y, out double maxAbsY)
        {
            x = new List<int>();
            y = new List<double>();

            maxAbsY = 0;

            x.Add(0);
            y.Add(0);

            foreach (LuckEvent luckEvent in Parser.MatchParser.EventLog.LuckEvents)
            {
                if (luckEvent.Aggregators.ContainsKey(key))
                {
                    x.Add(luckEvent.LuckEventId);
                    y.Add(luckEvent.Aggregators[key]);

                    maxAbsY = Max(maxAbsY, Abs(luckEvent.Aggregators[key]));
                }
            }

            x.Add(Parser.MatchParser.EventLog.LuckEvents.Last().LuckEventId);
            y.Add(y.Last());
        }

        /// <summary>
        /// Walks backwards from the position before LuckEventId to the nearest event whose parent
        /// is EndTurn or GameFinished, so starting on a turn end moves to the previous one.
        /// Example: current 10 with an EndTurn at 7 returns 7. If none is found it returns 0, and
        /// at 0 it returns the current id.
        /// </summary>
        public int GetPrevTurnEvent()
        {
            int eventId = Properties.LuckEventId;

            for (int iEvent = Properties.LuckEventId - 1; iEvent >= 0; iEvent--)
            {
                LuckEvent _event = Parser.MatchParser.EventLog.LuckEvents[iEvent];

                eventId = iEvent;

                if (_event.ParentEvent.Type == EventType.EndTurn ||
                    _event.ParentEvent.Type == EventType.GameFinished)
                {
                    break;
                }
            }

            return eventId;
        }

        /// <summary>
        /// Mirrors GetPrevTurnEvent going forward. With no later turn end it returns Count - 1, and
        /// at the last position it returns the current id.
        /// </summary>
        public int GetNextTurnEvent()
        {
            int eventId = Properties.LuckEventId;

            for (int iEvent = Properties.LuckEventId + 1; iEvent < Parser.MatchParser.EventLog.LuckEvents.Count; iEvent++)
            {
                LuckEvent _event = Parser.MatchParser.EventLog.LuckEvents[iEvent];

                eventId = iEvent;

                if (_event.ParentEvent.Type == EventType.EndTurn ||
                    _event.ParentEvent.Type == EventType.GameFinished)
                {
                    break;
                }
            }

            return eventId;
        }
    }
}
