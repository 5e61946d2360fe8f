/*
 * Holds a match's time-varying state (scores, turn counters, weather, and each team's rerolls,
 * wizards, bribes and apothecaries) as lists of entries tagged with the event id where they took
 * effect. Writers append entries as events are parsed. Every getter scans its list from the start
 * and stops at the first entry later than the requested event, so each list must be appended in
 * non-decreasing event id order or later entries are hidden. Scores and turn counts are sums over
 * the entries up to the event, while weather and team resources take the last entry at or before
 * it.
 */
using BB2Replayer.Replay.Types;
using BB2Replayer.Utils;
using System;
using System.Collections.Generic;

namespace BB2Replayer.Replay
{
    /// <summary>
    /// One touchdown: ScoringTeam is 0 for home and 1 for away, and GetScores throws on any other
    /// value.
    /// </summary>
    public class ScoreEntry
    {
        public ScoreEntry(int _eventId, int _scoringTeam)
        {
            EventId = _eventId;
            ScoringTeam = _scoringTeam;
        }

        public int EventId { get; set; }
        public int ScoringTeam { get; set; }
    }
    /// <summary>
    /// One change to a team's turn counter: GetTurns adds TurnChange to that team's count, and a
    /// PlayingTeam other than 0 or 1 marks a point with no active team.
    /// </summary>
    public class TurnEntry
    {
        public TurnEntry(int _eventId, int _playingTeam, int _turnChange, int _nextTurnType = (int)TurnType.STANDARD)
        {
            EventId = _eventId;
            PlayingTeam = _playingTeam;
            TurnChange = _turnChange;
            NextTurnType = _nextTurnType;
        }

        public int EventId { get; set; }
        public int PlayingTeam { get; set; }
        public int TurnChange { get; set; }
        public int NextTurnType { get; set; }
    }
    public class WeatherEntry
    {
        public WeatherEntry(int _eventId, WeatherType _weather)
        {
            EventId = _eventId;
            Type = _weather;
        }

        public int EventId { get; set; }
        public WeatherType Type { get; set; }
    }
    /// <summary>
    /// Per-team counts captured at an event; the getters read index 0 as home and index 1 as away,
    /// so the array needs at least two elements.
    /// </summary>
    class RerollEntry
    {
        public RerollEntry(int eventId, int[] rerolls)
        {
            EventId = eventId;
            Rerolls = rerolls;
        }

        public int EventId { get; set; }
        public int[] Rerolls { get; set; }
    }
    class WizardsEntry
    {
        public WizardsEntry(int eventId, int[] wizards)
        {
            EventId = eventId;
            Wizards = wizards;
        }

        public int EventId { get; set; }
        public int[] Wizards { get; set; }
    }

    class BribesEntry
    {
        public BribesEntry(int eventId, int[] bribes)
        {
            EventId = eventId;
            Bribes = bribes;
        }

        public int EventId { get; set; }
        public int[] Bribes { get; set; }
    }
    class ApothecariesEntry
    {
        public ApothecariesEntry(int eventId, int[] apothecaries)
        {
            EventId = eventId;
            Apothecaries = apothecaries;
        }

        public int EventId { get; set; }
        public int[] Apothecaries { get; set; }
    }

    public class MatchState
    {
        private List<ScoreEntry> ScoreList { get; set; } = new List<ScoreEntry>();
        private List<TurnEntry> TurnList { get; set; } = new List<TurnEntry>();
        private List<WeatherEntry> WeatherList { get; set; } = new List<WeatherEntry>();
        private List<RerollEntry> RerollsList { get; set; } = new List<RerollEntry>();
        private List<WizardsEntry> WizardsList { get; set; } = new List<WizardsEntry>();
        private List<BribesEntry> BribesList { get; set; } = new List<BribesEntry>();
        private List<ApothecariesEntry> ApothecariesList { get; set; } = new List<ApothecariesEntry>();

        /// <summary>
        /// Number of EndTurn calls, counting the one that reports the new drive, that record no
        /// turn advance.
        /// </summary>
        private const int newDriveCountDown = 3;
        private int newDriveCounter = 0;
        /// <summary>
        /// Event id of the turn end that announced half time; it stays int.MaxValue until then, so
        /// GetCurrentHalf reports the first half.
        /// </summary>
        private int turnFromFirstToSecond = int.MaxValue;
        /// <summary>
        /// Records one turn end and returns the countdown as it stands after this call.
        /// </summary>
        public int EndTurn(int eventId, int playingTeam, int nextTurnType, int newDrive)
        {
            if (newDrive > 0)
            {
                newDriveCounter = newDriveCountDown;
            }

            int turnChange = 0;
            // The test reads the counter before the decrement. After a new drive sets it to 3,
            // calls see 3, 2 and 1 and record TurnChange 0, and the fourth sees 0 and records 1;
            // the returns are 2, 1, 0, -1, and the counter keeps going negative. At the start the
            // counter is 0, so the first call advances the turn.
            if (newDriveCounter-- <= 0)
            {
                turnChange = 1;
            }

            // A HALF turn end moves the half boundary to this event; if several come, the latest
            // wins.
            if ((int)TurnType.HALF == nextTurnType)
            {
                turnFromFirstToSecond = eventId;
            }
            else if ((int)TurnType.DROP == nextTurnType)
            {
                // A DROP entry advances neither team and names no playing team, so GetTurns
                // reports activeTeam -1 from this event; the countdown has still been decremented
                // above.
                turnChange = 0;
                playingTeam = -1;
            }

            TurnList.Add(new TurnEntry(eventId, playingTeam, turnChange, nextTurnType));
            return newDriveCounter;
        }

        /// <summary>
        /// Adjusts both teams' turn counters at once with two entries at the same event: HALF adds
        /// one to each, TURN_LOSS subtracts one from each, and any other type throws. The away
        /// entry is added last, so GetTurns reports team 1 as active right after a riot.
        /// </summary>
        public void Riot(int eventId, int riotType)
        {
            if ((int)RiotTypes.HALF == riotType)
            {
                TurnList.Add(new TurnEntry(eventId, 0, 1));
                TurnList.Add(new TurnEntry(eventId, 1, 1));
            }
            else if ((int)RiotTypes.TURN_LOSS == riotType)
            {
                TurnList.Add(new TurnEntry(eventId, 0, -1));
                TurnList.Add(new TurnEntry(eventId, 1, -1));
            }
            else
            {
                throw new Exception("Unknown riot type " + riotType);
            }
        }

        /// <summary>
        /// Counts touchdowns at or before eventId; for example, entries (4, home), (9, away) and
        /// (15, home) give 1-1 for eventId 12.
        /// </summary>
        public void GetScores(int eventId, out int homeScore, out int awayScore)
        {
            homeScore = 0;
            awayScore = 0;
            foreach (ScoreEntry scoreEntry in ScoreList)
            {
                if (scoreEntry.EventId > eventId)
                {
                    return;
                }
                else
                {
                    if (0 == scoreEntry.ScoringTeam)
                    {
                        homeScore++;
                    }
                    else if (1 == scoreEntry.ScoringTeam)
                    {
                        awayScore++;
                    }
                    else
                    {
                        throw new Exception("Got a bug, scoringTeam is neither 0 nor 1: " + scoreEntry.ScoringTeam);
                    }
                }
            }
        }
        /// <summary>
        /// Sums each team's TurnChange up to eventId and takes the active team from the last entry
        /// reached. Example: entries (5, team 0, +1), (9, team 1, +1) and (12, team -1, 0) give 1,
        /// 1 and active 1 for eventId 10, and active -1 for eventId 12; with no entries yet the
        /// result is 0, 0 and -1.
        /// </summary>
        public void GetTurns(int eventId, out int homeTurn, out int awayTurn, out int activeTeam)
        {
            homeTurn = 0;
            awayTurn = 0;
            activeTeam = -1;
            foreach (TurnEntry turnEntry in TurnList)
            {
                if (turnEntry.EventId > eventId)
                {
                    return;
                }
                else
                {
                    if (0 == turnEntry.PlayingTeam)
                    {
                        homeTurn += turnEntry.TurnChange;
                        activeTeam = 0;
                    }
                    else if (1 == turnEntry.PlayingTeam)
                    {
                        awayTurn += turnEntry.TurnChange;
                        activeTeam = 1;
                    }
                    else
                    {
                        activeTeam = -1;
                    }
                }
            }
        }
        public WeatherType GetWeather(int eventId)
        {
            // Nice7 is the answer until a weather change is recorded at or before the event.
            WeatherType currentWeather = WeatherType.Nice7;
            foreach (WeatherEntry weatherEntry in WeatherList)
            {
                if (weatherEntry.EventId > eventId)
                {
                    break;
                }
                currentWeather = weatherEntry.Type;
            }
            return currentWeather;
        }
        public void GetRerolls(int eventId, out int HomeRerolls, out int AwayRerolls)
        {
            // -1 in both outputs means no reroll numbers were recorded at or before the event;
            // otherwise the latest such entry's two values are returned.
            HomeRerolls = -1;
            AwayRerolls = -1;
            foreach (RerollEntry rerollEntry in RerollsList)
            {
                if (rerollEntry.EventId > eventId)
                {
                    break;
                }
                HomeRerolls = rerollEntry.Rerolls[0];
                AwayRerolls = rerollEntry.Rerolls[1];
            }
        }

        public void GetWizards(int eventId, out int HomeWizards, out int AwayWizards)
        {
            HomeWizards = -1;
            AwayWizards = -1;
            foreach (WizardsEntry wizardsEntry in WizardsList)
            {
                if (wizardsEntry.EventId > eventId)
                {
                    break;
                }
                HomeWizards = wizardsEntry.Wizards[0];
                AwayWizards = wizardsEntry.Wizards[1];
            }
        }

        public void GetBribes(int eventId, out int HomeBribes, out int AwayBribes)
        {
            HomeBribes = -1;
            AwayBribes = -1;
            foreach (BribesEntry bribesEntry in BribesList)
            {
                if (bribesEntry.EventId > eventId)
                {
                    break;
                }
                HomeBribes = bribesEntry.Bribes[0];
                AwayBribes = bribesEntry.Bribes[1];
            }
        }
        public void GetApothecaries(int eventId, out int HomeApothecaries, out int AwayApothecaries)
        {
            HomeApothecaries = -1;
            AwayApothecaries = -1;
            foreach (ApothecariesEntry apothecariesEntry in ApothecariesList)
            {
                if (apothecariesEntry.EventId > eventId)
                {
                    break;
                }
                HomeApothecaries = apothecariesEntry.Apothecaries[0];
                AwayApothecaries = apothecariesEntry.Apothecaries[1];
            }
        }

        public void AddScore(int eventId, int teamId)
        {
            ScoreList.Add(new ScoreEntry(eventId, teamId));
        }
        public void AddWeatherChange(int eventId, WeatherType weather)
        {
            WeatherList.Add(new WeatherEntry(eventId, weather));
        }
        /// <summary>
        /// The array is stored as given, so changing it afterwards changes what the getter returns
        /// for every event.
        /// </summary>
        internal void AddRerollNumbers(int eventId, int[] rerolls)
        {
            RerollsList.Add(new RerollEntry(eventId, rerolls));
        }
        internal void AddWizards(int eventId, int[] wizards)
        {
            WizardsList.Add(new WizardsEntry(eventId, wizards));
        }
        internal void AddBribes(int eventId, int[] bribes)
        {
            BribesList.Add(new BribesEntry(eventId, bribes));
        }
        internal void AddApothecaryNumbers(int eventId, int[] apothecaryNumbers)
        {
            ApothecariesList.Add(new ApothecariesEntry(eventId, apothecaryNumbers));
        }

        /// <summary>
        /// Returns 0 for the first half and 1 from the half-time turn end onward, including that
        /// event itself.
        /// </summary>
        internal int GetCurrentHalf(int eventId)
        {
            if (eventId >= turnFromFirstToSecond)
            {
                return 1;
            }
            return 0;
        }
    }
}
