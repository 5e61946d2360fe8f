/*
 * Turns the dice rolls of a parsed replay into luck scores for each team. The constructor passes
 * every replay event through AddEvent, which dispatches on event type and board-action type to
 * helpers that work out a roll's probability. Each helper appends a LuckEvent whose Modifiers hold
 * one value per team index (0 home, 1 guest): 1 minus the chance on a success, or minus the chance
 * on a failure, so a pass/fail roll scores zero on average. CalculateAggregates then runs once
 * over the appended events in order, storing running sums per luck type and in total on each
 * event, and copying the final sums onto both teams' last TeamMatch. Log and VerboseLog only read
 * these results, so their output means something only after construction has finished.
 */
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Replay.Types;
using BB2Replayer.Database.Types;
using BB2Replayer.Replay.EventEntries;
using System.Xml;
using BB2Replayer.UI;
using System.Text;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.Utils;

namespace BB2Replayer.Replay
{
    /// <summary>
    /// All results go into the luckEvents collection passed in by the caller and onto TeamMatch
    /// objects; the parser itself keeps only the four references set in the constructor.
    /// </summary>
    public class LuckParser
    {
        /// <summary>
        /// Receives every error report and the luck summary; the constructor rejects null.
        /// </summary>
        private Logger logger;
        /// <summary>
        /// Replay events to score; each is read once, in list order, during construction.
        /// </summary>
        private ObservableCollection<EventEntry> events;
        /// <summary>
        /// Output list owned by the caller. Every LuckEvent created here is appended to it, and its
        /// position in the list becomes the event's index, so the order of AddEvent calls fixes
        /// both the indexes and the order in which running totals build up.
        /// </summary>
        private ObservableCollection<LuckEvent> luckEvents;
        /// <summary>
        /// Supplies team names, team parsers (used for FAME and the last TeamMatch) and the lookup
        /// of a player by cell used for interceptions.
        /// </summary>
        private MatchParser match;

        /// <summary>
        /// Each of the four references is checked right after it is assigned, and a plain Exception
        /// is thrown on null before any event is scored. The three steps at the end must stay in
        /// this order: the aggregates need every luck event to be added already, and Log reads the
        /// aggregates of the last event.
        /// </summary>
        public LuckParser(XmlDocument doc, Logger _logger, ObservableCollection<EventEntry> _events, ObservableCollection<LuckEvent> _luckEvents, MatchParser _match)
        {
            logger = _logger;
            if (logger == null)
            {
                throw new Exception("No valid logger given!");
            }
            events = _events;
            if (events == null)
            {
                throw new Exception("No valid events given!");
            }
            luckEvents = _luckEvents;
            if (luckEvents == null)
            {
                throw new Exception("No valid luckEvents given!");
            }
            match = _match;
            if (match == null)
            {
                throw new Exception("No valid match given!");
            }

            // Events are scored one at a time. AddEvent catches its own exceptions, so one
            // malformed event is logged and the loop moves on instead of aborting the whole
            // replay.
            foreach (EventEntry eventEntry in events)
            {
                AddEvent(eventEntry);
            }

            CalculateAggregates();

            Log();
        }


        /// <summary>
        /// Prints one line per LuckType, with the home total on the left and the guest total on the
        /// right. Both come from the last luck event, whose Aggregators hold the sums for the whole
        /// match once CalculateAggregates has run. With no luck events nothing is printed, not even
        /// the header.
        /// </summary>
        public void Log()
        {
            string homeTeam = match.GetTeamName(0);
            string guestTeam = match.GetTeamName(1);

            try
            {

                if (luckEvents.Any())
                {
                    LuckEvent last = luckEvents.Last();
                    logger.Header("Match luck: " + homeTeam + " vs. " + guestTeam);
                    // Enum order sets the line order, so a new LuckType shows up here
                    // automatically as long as CalculateAggregates seeded it.
                    foreach (LuckType ltype in Enum.GetValues(typeof(LuckType)))
                    {
                        // The format string has positive, negative and zero sections, so values
                        // print as +0.42, -0.17 or " 0.00", the zero padded to the same width. The
                        // type name is left-aligned in twelve characters to keep both columns
                        // lined up. A missing (type, team) key would throw KeyNotFoundException,
                        // which the catch below turns into a logged error.
                        logger.Log(string.Format("   {0:+0.00;-0.00; 0.00} {1,-12} {2:+0.00;-0.00; 0.00}", last.Aggregators[(ltype, 0)], ltype, last.Aggregators[(ltype, 1)]), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Unexpected error logging luck: " + e.Message);
                return;
            }
        }


        /// <summary>
        /// Lists every luck event with both teams' modifiers, then each team's average and total.
        /// Every event adds one roll to both counters, even when only the other team's modifier was
        /// set, so both counts always equal the number of luck events. For example, 40 events with
        /// a home total of +2.00 give a home average of +0.05.
        /// </summary>
        public void VerboseLog()
        {
            int numberOfRollsHome = 0;
            int numberOfRollsGuest = 0;
            double totalluckHome = 0;
            double totalluckGuest = 0;

            string homeTeam = match.GetTeamName(0);
            string guestTeam = match.GetTeamName(1);

            logger.Log("Match luck:", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            foreach (LuckEvent l in luckEvents)
            {
                string text = " - " + l.Text + ": ";

                // With only two format sections, the first one also covers zero, so an untouched
                // modifier prints as +0.00.
                text += homeTeam + " " + string.Format("{0:+0.00;-0.00}", l.Modifiers[0]);
                numberOfRollsHome++;
                totalluckHome += l.Modifiers[0];

                text += "; ";

                text += guestTeam + " " + string.Format("{0:+0.00;-0.00}", l.Modifiers[1]);
                numberOfRollsGuest++;
                totalluckGuest += l.Modifiers[1];

                logger.Log(text, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }

            // With no luck events both divisions are 0/0, which in double arithmetic gives NaN and
            // is printed as such.
            logger.Log(" " + homeTeam + ": Average " + string.Format("{0:+0.00;-0.00}", totalluckHome / numberOfRollsHome) + ", total " + string.Format("{0:+0.00;-0.00}", totalluckHome) + " over " + numberOfRollsHome.ToString() + " rolls"
                , LogEntryType.Normal, "Normal", ThemeColour.Foreground);

            logger.Log(" " + guestTeam + ": Average " + string.Format("{0:+0.00;-0.00}", totalluckGuest / numberOfRollsGuest) + ", total " + string.Format("{0:+0.00;-0.00}", totalluckGuest) + " over " + numberOfRollsGuest.ToString() + " rolls"
                , LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }

        /// <summary>
        /// Walks luckEvents in list order and gives each event a snapshot of the running sums per
        /// (LuckType, team). For each team, the event first receives every type's sum from before
        /// it; then its own type's entry and the Total entry are advanced by its modifier. After
        /// event n, its Aggregators therefore describe the match up to and including n. The last
        /// event's snapshot carries the match totals, which are then copied onto each team's last
        /// TeamMatch.
        /// </summary>
        private void CalculateAggregates()
        {
            // Seeded with a zero for every LuckType and both team indexes, so every later lookup,
            // including the ones in Log, finds its key.
            Dictionary<(LuckType, int), double> cumulative = new Dictionary<(LuckType, int), double>();
            foreach (LuckType ltype in Enum.GetValues(typeof(LuckType)))
            {
                cumulative[(ltype, 0)] = 0;
                cumulative[(ltype, 1)] = 0;
            }

            // Example for one team: a Ball event worth +0.30, coming after earlier Ball -0.10 and
            // Total +0.50, gets Aggregators Ball +0.20 and Total +0.80. Every other type keeps the
            // value it had before this event.
            foreach (LuckEvent l in luckEvents)
            {
                // Referee foul checks carry no dice of their own, so they are not checked here
                if (l.Res == null || l.Res.RollType != RollType.RefereeFoulCheck)
                {
                    // These checks only report problems; the event is still aggregated with
                    // whatever modifiers it carries.
                    if (l.DiceType == DiceType.None)
                    {
                        logger.Error("Luckevent with dice type 0! Event " + l.ParentEvent.EventId.ToString());
                    }
                    if (!l.Dices.Any())
                    {
                        logger.Error("LuckEvent without dices! Event " + l.ParentEvent.EventId.ToString());
                    }
                }
                // first we populate the aggregators within the luckevent, as the totals before it was generated
                for (int i = 0; i < 2; i++)
                {
                    // Copying every type first keeps the types this event does not touch at their
                    // running values instead of leaving them unset.
                    foreach (LuckType ltype in Enum.GetValues(typeof(LuckType)))
                    {
                        l.Aggregators[(ltype, i)] = cumulative[(ltype, i)];
                    }

                    // then we add it in 
                    cumulative[(l.Type, i)] += l.Modifiers[i];
                    // Written after the copy above, so the event's own type shows the sum
                    // including this event.
                    l.Aggregators[(l.Type, i)] = cumulative[(l.Type, i)];

                    // and finally we add the total
                    cumulative[(LuckType.Total, i)] += l.Modifiers[i];
                    // Total is advanced by every event's modifier, whatever the event's type.
                    l.Aggregators[(LuckType.Total, i)] = cumulative[(LuckType.Total, i)];
                }

                // An event with a blank description is dumped in full through LuckEvent.Log, so
                // the event that produced it can be found.
                if (string.IsNullOrWhiteSpace(l.Description))
                {
                    logger.Error("Luck event lacks description:");
                    l.Log(logger);
                }
            }

            // Any exception in this block is logged and swallowed, so the constructor still goes
            // on to Log.
            try
            {
                // We set the calculated aggregate luck to the team match
                if (luckEvents.Any())
                {
                    LuckEvent last = luckEvents.Last();
                    // Both teams' most recent TeamMatch receive the totals. If either lookup
                    // returns null, an exception is raised and logged below; because the write
                    // loop runs only after both lookups succeed, no Luck entry is then written for
                    // either team.
                    TeamMatch homeTeam = match.GetTeamParser(0).Team.GetLastTeamMatch();
                    if (homeTeam == null) throw new Exception("Failed to get home TeamMatch in luckparser!");
                    TeamMatch guestTeam = match.GetTeamParser(1).Team.GetLastTeamMatch();
                    if (guestTeam == null) throw new Exception("Failed to get home TeamMatch in luckparser!");

                    // Every LuckType, Total included, is copied for both teams, replacing any
                    // values already stored under those keys.
                    foreach (LuckType ltype in Enum.GetValues(typeof(LuckType)))
                    {
                        homeTeam.Luck[ltype] = last.Aggregators[(ltype, 0)];
                        guestTeam.Luck[ltype] = last.Aggregators[(ltype, 1)];
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Unexpected exception calculating aggregate luck: " + ex.Message);
                return;
            }


        }

        /// <summary>
        /// Dispatches one replay event to the scorer for its type. Board actions, kick-off table
        /// results and penalty shots produce luck; the listed setup, turn, inducement and mercenary
        /// types add nothing; any other type is reported and skipped. An exception from a scorer is
        /// caught here and logged with the event id, plus the action type and each result's roll
        /// type for board actions. A LuckEvent appended before the failure stays in luckEvents with
        /// whatever fields were already set.
        /// </summary>
        private void AddEvent(EventEntry eventEntry)
        {
            EventType eventType;
            try
            {
                eventType = eventEntry.Type;

                switch (eventType)
                {
                    case EventType.BoardAction:
                        // An as-cast yields null on a type mismatch; the scorer then throws on its
                        // first member access, and the catch below reports it.
                        AddBoardAction(eventEntry as EventBoardAction);
                        break;
                    case EventType.KickOffTable:
                        AddKickOffEvent(eventEntry as EventKickOffTable);
                        break;
                    case EventType.PenaltyShots:
                        AddPenaltyShotsRoll(eventEntry as EventPenaltyShots);
                        break;
                    case EventType.KickOffChoice:
                        break;
                    case EventType.EndTurn:
                        break;
                    case EventType.Setup:
                        break;
                    case EventType.ApplyInducements:
                        break;
                    case EventType.AddInducement:
                        break;
                    case EventType.RemoveInducement:
                        break;
                    case EventType.GameFinished:
                        break;
                    case EventType.DumpOff:
                        break;
                    case EventType.KickOffEventCancelled:
                        break;
                    case EventType.AddMercenary:
                        break;
                    case EventType.RemoveMercenary:
                        break;
                    case EventType.AddInducementSkill:
                        break;
                    default:
                        // Event types not listed above end up here; they are reported with their
                        // id but add no luck.
                        logger.Error("TODO - Luck - Ignoring luck for event type " + eventEntry.Type.ToString() + " nr " + eventEntry.EventId.ToString());
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Failed to add luck event " + eventEntry.Type.ToString() + " for event " + eventEntry.EventId.ToString()+":\n"+ex.Message);
                if (eventEntry.Type == EventType.BoardAction)
                {
                    EventBoardAction eba = eventEntry as EventBoardAction;
                    logger.Error(" ActionType: " + eba.ActionType.ToString());
                    foreach (BoardActionResult bar in eba.results)
                    {
                        logger.Error("  Result RollType " + bar.RollType.ToString());
                    }
                }
            }
        }


        /// <summary>
        /// Scores each result of a board action according to the action type and, for some actions,
        /// the result's roll type and request type. Most cases call NewD6LuckEventResult with a
        /// LuckType bucket. Block dice go through AddBlockRoll, casualties through AddCasualtyRoll,
        /// and referee foul checks are scored inline from the foul that came before them. Cases
        /// that only break add nothing.
        /// </summary>
        private void AddBoardAction(EventBoardAction eventBoardAction)
        {
            // Number of Fans is scored once for the whole action from its first two results, so it
            // returns before the loop over results.
            if (eventBoardAction.ActionType == BoardActionType.NumberOfFans)
            {
                AddNumberOfFansRoll(eventBoardAction);
                return;
            }

            // One action can append several luck events, one for each scored result, in result
            // order.
            foreach (BoardActionResult res in eventBoardAction.results)
            {
                switch (eventBoardAction.ActionType)
                {
                    case BoardActionType.HypnoticGaze:
                        NewD6LuckEventResult(LuckType.Misc, res);
                        break;
                    case BoardActionType.BombAdjacentHit:
                        NewD6LuckEventResult(LuckType.Misc, res);
                        break;
                    case BoardActionType.KORecovery:
                        // KO recovery credits the team of the action's player
                        // (PlayerParser.TeamId) instead of the result's ConcernedTeam.
                        NewD6LuckEventResult(LuckType.Misc, res, false, true);
                        break;
                    case BoardActionType.NegaTrait:
                        NewD6LuckEventResult(LuckType.Misc, res);
                        break;
                    case BoardActionType.FireballHit:
                        // Fireball hits credit the team opposite the result's ConcernedTeam.
                        NewD6LuckEventResult(LuckType.Misc, res, true);
                        break;
                    case BoardActionType.LightningBolt:
                        NewD6LuckEventResult(LuckType.Misc, res);
                        break;
                    case BoardActionType.AlwaysHungrySquirmFree:
                        NewD6LuckEventResult(LuckType.Misc, res);
                        break;
                    // Pick-ups, catches, bomb catches and Right Stuff landings all count toward
                    // the Ball bucket.
                    case BoardActionType.PickUpBall:
                        NewD6LuckEventResult(LuckType.Ball, res);
                        break;
                    case BoardActionType.Catch:
                        NewD6LuckEventResult(LuckType.Ball, res);
                        break;
                    case BoardActionType.BombCatch:
                        NewD6LuckEventResult(LuckType.Ball, res);
                        break;
                    case BoardActionType.RightStuffLanding:
                        NewD6LuckEventResult(LuckType.Ball, res);
                        break;
                    case BoardActionType.SwelteringHeat:
                        NewD6LuckEventResult(LuckType.KickOff, res);
                        break;
                    // Dodges from Diving Tackle, Leap, Pass Block and Shadowing count toward the
                    // Move bucket, just like plain move rolls.
                    case BoardActionType.DodgeFromDivingTackle:
                        NewD6LuckEventResult(LuckType.Move, res);
                        break;
                    case BoardActionType.Leap:
                        NewD6LuckEventResult(LuckType.Move, res);
                        break;
                    case BoardActionType.PassBlock:
                        NewD6LuckEventResult(LuckType.Move, res);
                        break;
                    case BoardActionType.Shadowing:
                        NewD6LuckEventResult(LuckType.Move, res);
                        break;
                    case BoardActionType.HandOff:
                        // Sometimes neither player succeeds, so reqmt is 0 even tho both coaches get to react to it.
                        if (res.Requirement > 0)
                        {
                            // Only Animosity results with a positive requirement are scored; any
                            // other roll type with a requirement is reported and adds nothing.
                            if (res.RollType == RollType.Animosity)
                            {
                                // Animosity counts as a misc fuck
                                NewD6LuckEventResult(LuckType.Misc, res);
                            }
                            else
                            {
                                logger.Error("Luck - Unexpected " + res.Parent.ActionType.ToString() + " RollType " + res.RollType.ToString() + " nr " + res.Parent.EventId.ToString());
                            }
                        }
                        break;
                    case BoardActionType.Move:
                        // Sort these out first, because I don't know how to distinguish them from Always Hungry...
                        // Move actions, if they can be modified, have CoachChoices with CheckReroll and WithSkill, but they also have a request REROLLINJURY if Loner or Regeneration
                        // We can't be sure that comes first, but we can look in list modifiers
                        if (res.RollType == RollType.DivingTackleUsed)
                        {
                            break;
                        }
                        // Every other move result is passed on. NewD6LuckEventResult itself drops
                        // results without a requirement and rolls whose status is one of the
                        // NotReRolled values.
                        NewD6LuckEventResult(LuckType.Move, res);
                        break;

                    case BoardActionType.HalflingMasterChef:
                        // Each die in ListDices becomes its own KickOff luck event with a fixed 4+
                        // target, credited to ConcernedTeam. A 4+ on one D6 is 50%, so a success
                        // gives 1 - 0.5 = +0.5 and a failure -0.5, the same pass/fail rule used
                        // elsewhere. Example: dice [5][2] add one event worth +0.5 and one worth
                        // -0.5.
                        foreach (int dice in res.CoachChoices.ListDices)
                        {
                            LuckEvent luck = NewLuckEvent(res.Parent, LuckType.KickOff);
                            int team = res.CoachChoices.ConcernedTeam;

                            luck.Text += " - " + res.RollType.GetLabel() + " - [" + dice.ToString() + "]";
                            luck.Description = string.Format("{0}+ on {1}D6 ({2:0.0}%): ", 4, 1, 50d);

                            if (dice >= 4)
                            {
                                luck.Modifiers[team] = 0.5;
                                luck.Description += string.Format("{0:+0.00;-0.00;0.00} Success!", luck.Modifiers[team]);
                            }
                            else
                            {
                                luck.Modifiers[team] = -0.5;
                                luck.Description += string.Format("{0:+0.00;-0.00;0.00} Failure!", luck.Modifiers[team]);
                            }
                            luck.Res = res;
                            luck.DiceType = DiceType.D6;
                            luck.Dices.Add(dice);
                        }
                        break;

                    // Pass, bomb throw and bomb re-throw share this branch. throwItem is "ball"
                    // only for Pass, so both bomb actions are labelled "bomb" in the event text.
                    case BoardActionType.Pass:
                    case BoardActionType.ThrowABomb:
                    case BoardActionType.BombReThrow:

                        // For both passes and bombs there's no difference when aggregating the luck, so lets just:
                        string throwItem = res.Parent.ActionType == BoardActionType.Pass ? "ball" : "bomb";

                        // Within throws, scatter results add nothing; Animosity, Always Hungry,
                        // Loner and Pro go to Misc; Safe Throw, Hail Mary, the throw itself,
                        // team-mate throws and interceptions go to Ball.
                        switch (res.RollType)
                        {
                            case (RollType.ThrowTeamMateScatter):
                                break;
                            case RollType.Animosity:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.AlwaysHungry:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.Loner:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.Pro:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.SafeThrow:
                                NewD6LuckEventResult(LuckType.Ball, res);
                                break;
                            case RollType.HailMaryPass:
                                NewD6LuckEventResult(LuckType.Ball, res);
                                break;
                            case RollType.Throw:
                                // Throws without a positive requirement are dropped.
                                // NewD6LuckEventResult can still return null, which is why the
                                // label is only extended after a null check.
                                if (res.Requirement > 0)
                                {
                                    LuckEvent throwLuck = NewD6LuckEventResult(LuckType.Ball, res);
                                    if (throwLuck != null)
                                    {
                                        throwLuck.Text += " (" + throwItem + ")";
                                    }
                                }
                                break;
                            case RollType.ThrowTeamMate:
                                LuckEvent throwTeamMateLuck = NewD6LuckEventResult(LuckType.Ball, res);
                                if (throwTeamMateLuck != null)
                                {
                                    throwTeamMateLuck.Text += " (Team-Mate)";
                                }
                                break;
                            case RollType.Intercept:
                                switch (res.RequestType)
                                {
                                    case ResultRequestType.Outcome:
                                        LuckEvent interceptLuck;
                                        // The first chosen cell is looked up as a player at this
                                        // event id. If that player's team differs from
                                        // ConcernedTeam, the luck goes to the opposite team; with
                                        // no cell, or a player of ConcernedTeam, it goes to
                                        // ConcernedTeam itself.
                                        if (res.CoachChoices.ListCells.Count > 0)
                                        {
                                            // If the interception was successful
                                            if (match.GetPlayerFromPos(res.CoachChoices.ListCells[0], res.Parent.EventId).TeamId != res.CoachChoices.ConcernedTeam)
                                            {
                                                interceptLuck = NewD6LuckEventResult(LuckType.Ball, res, true); // Opposing coach rolled the dice
                                            }
                                            else
                                            {
                                                interceptLuck = NewD6LuckEventResult(LuckType.Ball, res);
                                            }
                                        }
                                        else
                                        {
                                            interceptLuck = NewD6LuckEventResult(LuckType.Ball, res);
                                        }
                                        if (interceptLuck != null)
                                        {
                                            interceptLuck.Text += " (" + throwItem + ")";
                                        }
                                        break;
                                    case ResultRequestType.ChooseCell:  // We ignore these, nice as they'd be they should always be perfect.

                                        break;
                                    default:
                                        logger.Error("Luck - Unexpected request type " + res.RequestType.ToString() + " in " + res.RollType.ToString() + " nr " + res.Parent.EventId.ToString());
                                        break;
                                }
                                break;
                            default:
                                logger.Error("Luck - Unexpected rolltype " + res.RollType.ToString() + " in action " + res.Parent.ActionType.ToString() + " nr " + res.Parent.EventId.ToString());
                                break;
                        }

                        break;

                    // All block-like actions share one roll-type switch. GFI, Jump Up, Loner,
                    // Dauntless, Chainsaw, Foul Appearance, Pro and Stab use the D6 scorer; push,
                    // follow-up, Stand Firm, Juggernaut and similar results add nothing.
                    case BoardActionType.Block:
                    case BoardActionType.Blitz:
                    case BoardActionType.Stab:
                    case BoardActionType.MultipleBlock:
                    case BoardActionType.MultipleBlockStab:

                        switch (res.RollType)
                        {
                            case RollType.GFI:
                                NewD6LuckEventResult(LuckType.Move, res);
                                break;
                            case RollType.JumpUpBlock:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.Loner:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.Dauntless:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.PushBack:
                                break;
                            case RollType.FollowUp:
                                break;
                            case RollType.Block:
                            case RollType.MultipleBlock:
                                // Block dice are scored only on the three request types that
                                // choose dice or a reroll; outcome and cell-choice requests add
                                // nothing.
                                switch (res.RequestType)
                                {
                                    case ResultRequestType.Outcome:
                                        break;
                                    case ResultRequestType.ChooseCell:
                                        break;
                                    case ResultRequestType.ChooseCell2:
                                        break;
                                    case ResultRequestType.ChooseWhetherToReroll:
                                        AddBlockRoll(res);
                                        break;
                                    case ResultRequestType.ChooseDiceNoRR:
                                        AddBlockRoll(res);
                                        break;
                                    case ResultRequestType.ChooseDiceOrRR:
                                        AddBlockRoll(res);
                                        break;
                                    case ResultRequestType.UseSkill:
                                        // Only sub-result types 35 and 57 pass silently; any other
                                        // one is recorded on the action through AddError, not
                                        // through the logger.
                                        switch (res.SubResultType)
                                        {
                                            case 35:    // Frenzy block; I don't know what that subtype means, but I've only seen it as such
                                            case 57:    // I don't know what 57 means either, but it shows up a lot.
                                                break;
                                            default:
                                                res.Parent.AddError("LUCK - Unexpected SubResult " + res.SubResultType.ToString() + " in block requesttype 4");
                                                break;
                                        }
                                        break;
                                    default:
                                        res.Parent.AddError(" LUCK - Unexpected RequestType " + res.RequestType.ToString() + " for RollType Block at");
                                        break;
                                }
                                break;
                            case RollType.Stab:
                                NewD6LuckEventResult(LuckType.Block, res);
                                break;
                            case RollType.StandFirm:
                            case RollType.Juggernaut:
                            case RollType.StandFirmChainPush:
                            case RollType.BallAndChain:
                            case RollType.BothDownBlock:
                            case RollType.StumbleDodge:
                                break;
                            case RollType.Chainsaw:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.FoulAppearance:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.Pro:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.Tentacles:
                            case RollType.TakeRoot:
                            case RollType.PilingOnArmour:
                            case RollType.PilingOnInjury:
                            case RollType.GentleGustOfWind:
                            // These five named roll types share the default branch and are
                            // recorded through AddError like any roll type not listed.
                            default:
                                res.Parent.AddError("Luck - UNEXPECTED BLOCK ROLLTYPE " + res.RollType.ToString());
                                break;
                        }
                        break;
                    case BoardActionType.Referee:

                        switch (res.RollType)
                        {
                            case RollType.RefereeFoulCheck:
                                {
                                    // hasRooted decides whether the foul check is scored at all;
                                    // unseen decides whether the fouling side got away with it.
                                    // ResultType 3 is scored as seen, 2 as seen only when dice
                                    // were listed, 1 is not scored, and 0 is scored as unseen. An
                                    // unknown value is logged and then scored as seen, because the
                                    // initial values true and false stay in place.
                                    bool hasRooted = true;
                                    bool unseen = false;
                                    switch (res.ResultType)
                                    {
                                        case 3:
                                            unseen = false;
                                            break;
                                        case 2:
                                            unseen = false;
                                            if (res.CoachChoices.ListDices.Count <= 0)
                                            {
                                                // Lucky enough not to be seen
                                                hasRooted = false;
                                            }
                                            break;
                                        case 1:
                                            unseen = false;
                                            hasRooted = false;
                                            break;
                                        case 0:
                                            unseen = true;
                                            break;
                                        default:
                                            logger.Error("Luckparser: Referee, unknown resulttype "+res.ResultType);
                                            break;
                                    }

                                    if (!hasRooted)
                                    {
                                        break;
                                    }

                                    EventBoardAction foulAction = null;

                                    try
                                    {
                                        // Walks back through PrevEntry to the nearest Foul action
                                        // that has an armour-break, injury or chainsaw
                                        // armour-break result. The loop stops only when it finds
                                        // one. If the chain reaches an entry that is not an
                                        // EventBoardAction, the cast gives null and the next
                                        // member access throws; the catch rewraps that as "Failed
                                        // to figure out foul", which AddEvent logs.
                                        EventBoardAction prev = eventBoardAction.PrevEntry as EventBoardAction;
                                        do
                                        {
                                            if (prev.ActionType == BoardActionType.Foul)
                                            {
                                                foreach (BoardActionResult result in prev.results)
                                                {
                                                    if (result.RollType == RollType.ArmourBreak || result.RollType == RollType.Injury || result.RollType == RollType.ChainsawArmourBreak)
                                                    {
                                                        foulAction = prev;
                                                        break;
                                                    }
                                                }
                                            }
                                            prev = prev.PrevEntry as EventBoardAction;
                                        }
                                        while (foulAction == null);
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new Exception("Failed to figure out foul at event " + eventBoardAction.EventId + ": " + ex.Message);
                                    }

                                    if (foulAction == null)
                                    {
                                        throw new Exception("Failed to figure out foul at event " + eventBoardAction.EventId + ": (prev == null)");
                                    }

                                    if (foulAction.ActionType != BoardActionType.Foul)
                                    {
                                        throw new Exception("Previous action to referee was not a foul? What gives!?");
                                    }

                                    // Only the foul's armour-break, injury and chainsaw
                                    // armour-break results count. Each one adds one 2D6 roll to
                                    // rollCount and its dice to the event text.
                                    int rollCount = 0;
                                    string dices = "";

                                    foreach (BoardActionResult result in foulAction.results)
                                    {
                                        if (result.RollType == RollType.ArmourBreak || result.RollType == RollType.Injury || result.RollType == RollType.ChainsawArmourBreak)
                                        {
                                            rollCount++;
                                            dices += " " + GetDiceString(result.CoachChoices.ListDices);
                                        }
                                    }

                                    if (rollCount == 0)
                                    {
                                        throw new Exception("There were 0 relevant rolls to referee action, that's a bug right there");
                                    }
                                    // chanceOfNoDoubles holds the chance of no doubles over rollCount
                                    // 2D6 rolls. One roll gives 0.833, and two give ≈ 0.694.
                                    double chanceOfNoDoubles = Get2D6ChanceOfNotRollingAnyDoubles(rollCount);
                                    // Luck is credited to the team of the referee action's player.
                                    // Unlike the other scorers, this event sets no DiceType and no
                                    // dice, which is why CalculateAggregates skips its dice checks
                                    // for RefereeFoulCheck.
                                    LuckEvent refLuck = NewLuckEvent(eventBoardAction, LuckType.Misc);
                                    int teamMisfortune = res.Parent.PlayerParser.TeamId;

                                    refLuck.Text += " - " + res.RollType.GetLabel() + " -" + dices;
                                    // Pass/fail rule with p as the chance of no doubles: getting
                                    // away unseen gives 1 - p, being seen gives -p. Example with
                                    // two rolls, p ≈ 0.694: unseen scores +0.31, seen scores
                                    // -0.69.
                                    if (unseen)
                                    {
                                        refLuck.Modifiers[teamMisfortune] = 1 - chanceOfNoDoubles;
                                    }
                                    else
                                    {
                                        refLuck.Modifiers[teamMisfortune] = -chanceOfNoDoubles;
                                    }
                                    refLuck.Description = string.Format("Avoid doubles on {0} 2D6 rolls: ({1:0.0}%): {2:+0.00;-0.00;0.00} {3}!", rollCount, chanceOfNoDoubles * 100, refLuck.Modifiers[teamMisfortune], unseen ? "Success" : "Failure");
                                    refLuck.Res = res;
                                }
                                break;
                            case RollType.Bribe:
                                // Bribe rolls credit the team of the action's player instead of
                                // ConcernedTeam.
                                NewD6LuckEventResult(LuckType.Misc, res, false, true);
                                break;
                            default:
                                logger.Error("Luck - UNEXPECTED Referee ROLLTYPE " + res.RollType.ToString() + " in event " + eventBoardAction.EventId.ToString());
                                break;
                        }

                        break;
                    // Foul and knock-down results: armour rolls go to Armour, injuries to Injury
                    // (credited to the team opposite ConcernedTeam), and casualties to
                    // AddCasualtyRoll. The None, Chainsaw and Raise the Dead roll types add
                    // nothing.
                    case BoardActionType.Foul:
                    case BoardActionType.KnockDown:

                        switch (res.RollType)
                        {
                            case RollType.None:
                                break;
                            case RollType.Chainsaw:
                                break;
                            case RollType.RaiseTheDead:
                                break;
                            case RollType.ArmourBreak:
                                NewD6LuckEventResult(LuckType.Armour, res);
                                break;
                            case RollType.Injury:
                                NewD6LuckEventResult(LuckType.Injury, res, true);
                                break;
                            case RollType.ChainsawArmourBreak:
                                NewD6LuckEventResult(LuckType.Armour, res);
                                break;
                            case RollType.Regeneration:
                                NewD6LuckEventResult(LuckType.Misc, res);
                                break;
                            case RollType.Casualty:
                                AddCasualtyRoll(res);
                                break;
                            case RollType.PilingOnArmour:
                                // The second roll is only used if the first fails, so this one is 1
                                if (res.CoachChoices.Reroll == 1)
                                {
                                    NewD6LuckEventResult(LuckType.Armour, res);
                                }
                                break;
                            case RollType.PilingOnInjury:
                                // The second roll is only used if the first fails, so this one is 1
                                if (res.CoachChoices.Reroll == 1)
                                {
                                    NewD6LuckEventResult(LuckType.Injury, res);
                                }
                                break;
                            default:
                                logger.Error("LUCK - " + res.Parent.ActionType.ToString() + " unexpected rolltype " + res.RollType.ToString() + " event " + res.Parent.EventId.ToString()+"/"+ eventBoardAction.EventId.ToString());
                                break;
                        }

                        break;
                    // The board action types listed from here down add no luck.
                    case BoardActionType.KickOff:

                        break;
                    case BoardActionType.Bounce:
                        break;
                    case BoardActionType.TouchDown:
                        break;
                    case BoardActionType.StunnedToProne:
                        break;
                    case BoardActionType.BallAndChain:
                        break;
                    case BoardActionType.Fireball:
                        break;
                    case BoardActionType.RightStuffLandingOnAnotherPlayer:
                        break;
                    case BoardActionType.MovePlayerUnderBall:
                        break;
                    case BoardActionType.ActivatePlayer:
                        break;
                    case BoardActionType.NumberOfFans:
                        break;
                    case BoardActionType.Weather:
                        break;
                    case BoardActionType.Feed:
                        break;
                    case BoardActionType.BombDirectHit:
                        break;
                    case BoardActionType.BombScatter:
                        break;

                    default:
                        logger.Error("TODO - Luck - Ignoring luck for board action type " + eventBoardAction.ActionType.ToString() + " nr " + eventBoardAction.EventId.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Scores a kick-off table result. Pitch Invasion makes one D6 luck event per invaded
        /// player. Every other result makes a single KickOff event carrying the kick-off dice, and
        /// the switch then sets its modifiers according to the result: neutral, a clash between
        /// both teams' own rolls, or a score from the 2D6 table roll for ActiveTeam and its
        /// opponent.
        /// </summary>
        private void AddKickOffEvent(EventKickOffTable eventKickOffTable)
        {
            if (eventKickOffTable.KickOffType == KickOffTableType.PitchInvasion)
            {
                foreach (EventPlayerInvaded pi in eventKickOffTable.PlayerInvadedEvents)
                {
                    // (TeamId + 1) % 2 maps 0 to 1 and 1 to 0. The roll is scored for the invaded
                    // player's opponent, whose FAME sets the target.
                    int opposingTeam = (pi.PlayerParser.TeamId + 1) % 2;
                    int fame = eventKickOffTable.MatchParser.GetTeamParser(opposingTeam).FAME;
                    LuckEvent luck = NewLuckEvent(eventKickOffTable, LuckType.KickOff);

                    luck.Text += " - " + eventKickOffTable.KickOffType.GetLabel() + " - [" + pi.Die.ToString() + "]";
                    // The target falls as FAME rises: FAME 0 needs 6+ (1/6), FAME 1 needs 5+
                    // (2/6), FAME 2 needs 4+ (3/6). With FAME 1, a roll of 5 gives the opposing
                    // team +0.67 and a 3 gives it -0.33.
                    int diceNeeded = 6 - fame;
                    double diceChance = Get1D6ChanceOfAtLeast(diceNeeded);
                    if (pi.Die >= diceNeeded)
                    {
                        luck.Modifiers[opposingTeam] = 1 - diceChance;
                        luck.Description = "D6 roll of " + diceNeeded + "+: " + string.Format("{0:+0.00;-0.00; 0.00} (Success!)", luck.Modifiers[opposingTeam]);
                    }
                    else
                    {
                        luck.Modifiers[opposingTeam] = -diceChance;
                        luck.Description = "D6 roll of " + diceNeeded + "+: " + string.Format("{0:+0.00;-0.00; 0.00} (Failure!)", luck.Modifiers[opposingTeam]);
                    }
                    luck.DiceType = DiceType.D6;
                    luck.Dices.Add(pi.Die);

                }
            }
            else
            {
                // The event is created before the switch, so even results that reach the default
                // branch appear as an event. Its Dices is the kick-off event's own ListDice list,
                // not a copy.
                LuckEvent luck = NewLuckEvent(eventKickOffTable, LuckType.KickOff);
                luck.Text += " - " + eventKickOffTable.KickOffType.GetLabel() + " - " + GetDiceString(eventKickOffTable.ListDice);
                luck.Description = eventKickOffTable.KickOffType.GetDescription();
                luck.DiceType = DiceType.D6;
                luck.Dices = eventKickOffTable.ListDice;
                // In the non-clash, non-neutral cases below, ActiveTeam gets one sign of the
                // normalised value and the other index, (team + 1) % 2, always gets the opposite
                // sign.
                int team = eventKickOffTable.ActiveTeam;

                switch (eventKickOffTable.KickOffType)
                {
                    // Neutral events:
                    case KickOffTableType.GetTheRef:
                        // Neutral results set no modifier and replace the table description.
                        luck.Description = "Neutral event";
                        break;
                    case KickOffTableType.Riot:
                        luck.Description = "Neutral event";
                        break;
                    case KickOffTableType.ChangingWeather:
                        luck.Description = "Neutral event";
                        break;

                    // Clash events:
                    case KickOffTableType.BrilliantCoaching:
                        // Clash results score both teams' own rolls through AddKickOffClash, which
                        // also replaces the description and sets the dice type.
                        AddKickOffClash(eventKickOffTable, luck, DiceType.D3);
                        break;
                    case KickOffTableType.CheeringFans:
                        AddKickOffClash(eventKickOffTable, luck, DiceType.D3);
                        break;
                    case KickOffTableType.ThrowARock:
                        AddKickOffClash(eventKickOffTable, luck, DiceType.D6);
                        break;

                    // Get2D6NormalizedChance is positive for table sums above 7 and negative
                    // below, so here a high table roll counts against ActiveTeam and for its
                    // opponent. QuickSnap uses the same signs; HighKick and Blitz use the opposite
                    // ones. Example: a sum of 9 is worth 0.44 either way.
                    case KickOffTableType.PerfectDefence:
                        luck.Modifiers[team] = -Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Modifiers[(team + 1) % 2] = Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Description = "Event favours kicking team";
                        break;

                    case KickOffTableType.HighKick:
                        luck.Modifiers[team] = Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Modifiers[(team + 1) % 2] = -Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Description = "Event favours receiving team";
                        break;

                    case KickOffTableType.QuickSnap:
                        luck.Modifiers[team] = -Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Modifiers[(team + 1) % 2] = Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Description = "Event favours receiving team";
                        break;

                    case KickOffTableType.Blitz:
                        luck.Modifiers[team] = Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Modifiers[(team + 1) % 2] = -Get2D6NormalizedChance(eventKickOffTable.ListDice);
                        luck.Description = "Event favours kicking team";
                        break;

                    default:
                        luck.Description += "TODO: Kickoff event " + eventKickOffTable.KickOffType.ToString() + " not yet parsed!";
                        logger.Error("TODO - Luck - Kickoff event " + eventKickOffTable.KickOffType.ToString() + " not parsed!");
                        break;
                }
            }
        }

        /// <summary>
        /// Sets each team's modifier from its own clash roll, centred on the die's average. A D3
        /// maps 1, 2, 3 to -0.5, 0, +0.5; a D6 maps 1 to 6 onto -1.0 to +1.0 in steps of 0.4. The
        /// two modifiers are independent, so both teams can score positive in the same event. Any
        /// other dice type throws before anything is written.
        /// </summary>
        private void AddKickOffClash(EventKickOffTable entry, LuckEvent luckEvent, DiceType diceType)
        {
            string homeTeam = match.GetTeamName(0);
            string guestTeam = match.GetTeamName(1);

            switch (diceType)
            {
                case DiceType.D3:
                    luckEvent.Modifiers[0] = GetD3NormalizedChance(entry.HostTeamResult);
                    luckEvent.Modifiers[1] = GetD3NormalizedChance(entry.GuestTeamResult);
                    break;
                case DiceType.D6:
                    luckEvent.Modifiers[0] = Get1D6NormalizedChance(entry.HostTeamResult);
                    luckEvent.Modifiers[1] = Get1D6NormalizedChance(entry.GuestTeamResult);
                    break;
                default:
                    throw new Exception("Unexpected Dice type " + diceType.ToString() + " in AddKickOffClash()");
            }

            // The description gets one line per team, each giving the dice type, that team's
            // result, the modifier and the team name.
            StringBuilder luckStringBuilder = new StringBuilder();
            luckStringBuilder.Append(diceType.ToString() + " normalized chance roll [" + entry.HostTeamResult.ToString() + "]: ");
            luckStringBuilder.Append(string.Format("{0:+0.00;-0.00; 0.00} ({1})", luckEvent.Modifiers[0], homeTeam));
            luckStringBuilder.Append(Environment.NewLine);
            luckStringBuilder.Append(diceType.ToString() + " normalized chance roll [" + entry.GuestTeamResult.ToString() + "]: ");
            luckStringBuilder.Append(string.Format("{0:+0.00;-0.00; 0.00} ({1})", luckEvent.Modifiers[1], guestTeam));
            luckEvent.Description = luckStringBuilder.ToString();
            luckEvent.DiceType = diceType;
            luckEvent.Dices.Add(entry.HostTeamResult);
            luckEvent.Dices.Add(entry.GuestTeamResult);
        }

        /// <summary>
        /// Scores Number of Fans as a 2D6 roll for each team, home from results[0] and guest from
        /// results[1]. Only the first two dice of each list are summed, so each list needs at least
        /// two. Fewer than two results, or fewer than two dice, throws after the event has already
        /// been appended. Both teams' dice go into Dices, home first.
        /// </summary>
        private void AddNumberOfFansRoll(EventBoardAction eventEntry)
        {
            LuckEvent luckEvent = NewLuckEvent(eventEntry, LuckType.KickOff);

            string homeTeam = match.GetTeamName(0);
            string guestTeam = match.GetTeamName(1);

            List<int> homeFansRolls = eventEntry.results[0].CoachChoices.ListDices;
            List<int> guestFansRolls = eventEntry.results[1].CoachChoices.ListDices;

            luckEvent.Text += " - Number of Fans - " + GetDiceString(homeFansRolls) + " vs " + GetDiceString(guestFansRolls);
            // Example: home rolls [5][6] = 11 and scores +0.83; guest rolls [1][2] = 3 and scores
            // -0.83.
            luckEvent.Modifiers[0] = Get2D6NormalizedChance(homeFansRolls);
            luckEvent.Modifiers[1] = Get2D6NormalizedChance(guestFansRolls);

            StringBuilder luckStringBuilder = new StringBuilder();
            luckStringBuilder.Append("2D6 normalized chance roll " + GetDiceString(homeFansRolls) + ": ");
            luckStringBuilder.Append(string.Format("{0:+0.00;-0.00; 0.00} ({1})", luckEvent.Modifiers[0], homeTeam));
            luckStringBuilder.Append(Environment.NewLine);
            luckStringBuilder.Append("2D6 normalized chance roll " + GetDiceString(guestFansRolls) + ": ");
            luckStringBuilder.Append(string.Format("{0:+0.00;-0.00; 0.00} ({1})", luckEvent.Modifiers[1], guestTeam));
            luckEvent.Description = luckStringBuilder.ToString();

            luckEvent.DiceType = DiceType.D6;
            foreach (int roll in homeFansRolls)
            {
                luckEvent.Dices.Add(roll);
            }
            foreach (int roll in guestFansRolls)
            {
                luckEvent.Dices.Add(roll);
            }
        }

        /// <summary>
        /// Scores a penalty shoot-out as one D6 per team, using the same centred mapping as a D6
        /// clash: a 6 is +1.0, a 4 is +0.2 and a 1 is -1.0. Any failure is rethrown with a prefix,
        /// and AddEvent logs it.
        /// </summary>
        private void AddPenaltyShotsRoll(EventPenaltyShots entry)
        {
            try
            {
                string homeTeam = match.GetTeamName(0);
                string guestTeam = match.GetTeamName(1);

                LuckEvent luckEvent = NewLuckEvent(entry, LuckType.KickOff);

                luckEvent.Text += " - Penalty Shoot-out! - [" + entry.HostTeamResult.ToString() + "] vs [" + entry.GuestTeamResult.ToString() + "]";
                luckEvent.Modifiers[0] = Get1D6NormalizedChance(entry.HostTeamResult);
                luckEvent.Modifiers[1] = Get1D6NormalizedChance(entry.GuestTeamResult);
                StringBuilder luckStringBuilder = new StringBuilder();
                luckStringBuilder.Append("1D6 normalized chance roll [" + entry.HostTeamResult.ToString() + "]: ");
                luckStringBuilder.Append(string.Format("{0:+0.00;-0.00; 0.00} ({1})", luckEvent.Modifiers[0], homeTeam));
                luckStringBuilder.Append(Environment.NewLine);
                luckStringBuilder.Append("1D6 normalized chance roll [" + entry.GuestTeamResult.ToString() + "]: ");
                luckStringBuilder.Append(string.Format("{0:+0.00;-0.00; 0.00} ({1})", luckEvent.Modifiers[1], guestTeam));
                luckEvent.Description = luckStringBuilder.ToString();
                luckEvent.DiceType = DiceType.D6;
                luckEvent.Dices.Add(entry.HostTeamResult);
                luckEvent.Dices.Add(entry.GuestTeamResult);
            }
            catch (Exception ex)
            {
                throw new Exception("Invalid Penalty shots roll event: " + ex.Message);
            }
        }


        /// <summary>
        /// Scores a block-dice roll for ConcernedTeam as the mean of two pass/fail measures:
        /// whether the result knocks the defender down, and whether it avoids a turnover. Both
        /// players' skills decide which faces count. Who picks the die decides whether one good
        /// face among the dice is enough or every die must be good.
        /// </summary>
        private void AddBlockRoll(BoardActionResult res)
        {
            // NotReRolled returns before any event is made. Unknown statuses are recorded on the
            // action but still scored.
            switch (res.RollStatus)
            {
                case RollStatusType.NotReRolled:
                    return;
                case RollStatusType.NoReRollUsed:
                case RollStatusType.Final:
                case RollStatusType.TeamReRolled:
                case RollStatusType.ReRolledWithSkill:
                    break;
                default:
                    res.Parent.AddError("Unexpected block roll RollStatus " + res.RollStatus.ToString());
                    break;
            }

            bool hasStumble = true;
            bool defenderFallsOnBothDown = true;
            bool attackerFallsOnBothDown = true;

            // Skills are read from each player's last PlayerMatch.
            PlayerMatch attacker = res.Parent.PlayerFromParser.Player.GetLastPlayerMatch();
            PlayerMatch defender = res.Parent.PlayerToParser.Player.GetLastPlayerMatch();

            // The opponent picks the block dice when the attacking coach doesn't
            bool opponentChooses = res.RequestType == ResultRequestType.ChooseWhetherToReroll || res.Parent.PlayerFromParser.TeamId != res.CoachChoices.ConcernedTeam;

            // If defender uses dodge and attacker doesn't use tackle, then block loses its Stumble
            if (defender.HasSkill(SkillType.Dodge) && !attacker.HasSkill(SkillType.Tackle))
            {
                hasStumble = false;
            }

            // Block or Wrestle change what a Both Down means for the player having them
            if (defender.HasSkill(SkillType.Block) || defender.HasSkill(SkillType.Wrestle))
            {
                defenderFallsOnBothDown = false;
            }
            if (attacker.HasSkill(SkillType.Block) || attacker.HasSkill(SkillType.Wrestle))
            {
                attackerFallsOnBothDown = false;
            }

            // Number of faces that score a knockdown and that avoid a turnover
            int diceSize = 5;
            // Both sizes work as thresholds: the chance helpers treat 7 minus the size as the
            // number of good faces out of six. diceSize 5 gives 2 knockdown faces, 6 (without
            // Stumble) gives 1, and the Both Down decrement adds one face. noTurnoverSize 3 gives
            // 4 safe faces, and 2 gives 5 when a Both Down does not fell the attacker.
            int noTurnoverSize = 3;
            if (!hasStumble)
            {
                diceSize++;
            }
            if (defenderFallsOnBothDown && !attackerFallsOnBothDown)
            {
                diceSize--;
            }
            if (!attackerFallsOnBothDown)
            {
                noTurnoverSize--;
            }

            double luckKnockdown = 0;
            double luckNoTurnover = 0;
            List<int> dice = res.CoachChoices.ListDices;
            // Only the first half of ListDices is read as block dice, so a list of four entries
            // means two block dice. ValidateBlockDice throws on any value outside BlockDiceType.
            int numberOfBlockDice = ValidateBlockDice(dice);

            double chanceKnockdown;
            double chanceNoTurnover;
            bool knockdown;
            bool noTurnover;

            // When the opponent picks, every die must be good: chance = (good faces / 6) ^ dice.
            // With two dice and diceSize 5 that gives (2/6)^2 ≈ 0.11 for a knockdown and (4/6)^2 ≈
            // 0.44 for no turnover. The outcome flags start true, and any unfavourable face clears
            // them.
            if (opponentChooses)
            {
                chanceKnockdown = GetD6ChanceOfNotRollingAnyDiceBelowSum(numberOfBlockDice, diceSize);
                knockdown = true;
                if (BlockDiceContains(dice, BlockDiceType.Skull))
                {
                    knockdown = false;
                }
                if (BlockDiceContains(dice, BlockDiceType.Push))
                {
                    knockdown = false;
                }
                if (BlockDiceContains(dice, BlockDiceType.BD) && (!defenderFallsOnBothDown || attackerFallsOnBothDown))
                {
                    knockdown = false;
                }
                if (BlockDiceContains(dice, BlockDiceType.Stumble) && !hasStumble)
                {
                    knockdown = false;
                }

                chanceNoTurnover = GetD6ChanceOfNotRollingAnyDiceBelowSum(numberOfBlockDice, noTurnoverSize);
                noTurnover = true;
                if (BlockDiceContains(dice, BlockDiceType.Skull))
                {
                    noTurnover = false;
                }
                if (BlockDiceContains(dice, BlockDiceType.BD) && attackerFallsOnBothDown)
                {
                    noTurnover = false;
                }
            }
            else
            {
                // When the attacking side picks, one good die is enough: chance = 1 - ((6 - good
                // faces) / 6) ^ dice. With two dice and diceSize 5 that gives 1 - (4/6)^2 ≈ 0.56
                // for a knockdown and 1 - (2/6)^2 ≈ 0.89 for no turnover. The flags start false,
                // and any favourable face sets them.
                chanceKnockdown = GetD6ChanceOfAtLeastOneRollingAtLeastSum(numberOfBlockDice, diceSize);
                knockdown = false;
                if (BlockDiceContains(dice, BlockDiceType.Pow))
                {
                    knockdown = true;
                }
                if (BlockDiceContains(dice, BlockDiceType.Stumble) && hasStumble)
                {
                    knockdown = true;
                }
                if (BlockDiceContains(dice, BlockDiceType.BD) && defenderFallsOnBothDown && !attackerFallsOnBothDown)
                {
                    knockdown = true;
                }

                chanceNoTurnover = GetD6ChanceOfAtLeastOneRollingAtLeastSum(numberOfBlockDice, noTurnoverSize);
                noTurnover = false;
                if (BlockDiceContains(dice, BlockDiceType.Pow))
                {
                    noTurnover = true;
                }
                if (BlockDiceContains(dice, BlockDiceType.Push))
                {
                    noTurnover = true;
                }
                if (BlockDiceContains(dice, BlockDiceType.Stumble))
                {
                    noTurnover = true;
                }
                if (BlockDiceContains(dice, BlockDiceType.BD) && !attackerFallsOnBothDown)
                {
                    noTurnover = true;
                }
            }

            // Same pass/fail rule as single rolls: a success earns 1 - chance, a failure loses
            // chance.
            if (knockdown)
            {
                luckKnockdown = 1 - chanceKnockdown;
            }
            else
            {
                luckKnockdown = -chanceKnockdown;
            }

            if (noTurnover)
            {
                luckNoTurnover = 1 - chanceNoTurnover;
            }
            else
            {
                luckNoTurnover = -chanceNoTurnover;
            }

            LuckEvent luckEvent = NewLuckEvent(res.Parent, LuckType.Block);
            int targetTeam = res.CoachChoices.ConcernedTeam;
            // Each measure lies between -1 and +1 and the sum is halved, so a block stays in that
            // range too. Example: the attacker picks from two dice with diceSize 5 and gets a Pow:
            // (0.44 + 0.11) / 2 ≈ +0.28.
            luckEvent.Modifiers[targetTeam] = (luckKnockdown + luckNoTurnover) * 0.5;

            // The outcome word is Knockdown if there was a knockdown, otherwise Push if there was
            // no turnover, otherwise Turnover. The second placeholder puts " AGAINST" after the
            // "D" when the opponent picked.
            luckEvent.Text = string.Format("{0}D{1} Block - {2} - {3}{4}", numberOfBlockDice, opponentChooses ? " AGAINST" : "", knockdown ? "Knockdown" : noTurnover ? "Push" : "Turnover", GetBlockDiceString(dice)
                , opponentChooses ? " (Opponent chooses block dice)" : "");
            // The bracketed tails list the faces that counted: Stumble only while it knocks down,
            // and BD only when it fells the defender alone; the turnover line adds BD whenever the
            // attacker falls on it.
            luckEvent.Description = string.Format("Knockdown   ({0:0.0}%): {2:+0.00;-0.00;0.00} {1}! (Knockdown on Pow{3}{4})",
                chanceKnockdown * 100, knockdown ? "Success" : "Failure", luckKnockdown, hasStumble ? ", Stumble" : "", (defenderFallsOnBothDown && !attackerFallsOnBothDown) ? ", BD" : "");
            luckEvent.Description += string.Format("\nNo turnover ({0:0.0}%): {2:+0.00;-0.00;0.00} {1}! (Turnover on Skull{3})", chanceNoTurnover * 100, noTurnover ? "Success" : "Failure", luckNoTurnover, attackerFallsOnBothDown ? ", BD" : "");
            luckEvent.Res = res;
            luckEvent.DiceType = DiceType.Block;
            // Only the block dice, the first half of the list, are copied into Dices.
            for (int index = 0; index < numberOfBlockDice; index++)
            {
                luckEvent.Dices.Add(dice[index]);
            }
        }


        /// <summary>
        /// Scores a casualty roll for the team opposite ConcernedTeam from the first die, in bands:
        /// 60 and above +0.75, 50 to 59 +0.5, 40 to 49 +0.25, below 40 -0.5. Rolls with a
        /// NotReRolled status and four-dice results return null without an event. Any other count
        /// besides 2 is recorded as an error but still scored from the first die; an empty list
        /// then throws on that read.
        /// </summary>
        private LuckEvent AddCasualtyRoll(BoardActionResult res)
        {
            List<int> dice = res.CoachChoices.ListDices;

            switch (res.RollStatus)
            {
                case RollStatusType.NotReRolled:
                    return null;
                case RollStatusType.NotReRolledWithSkill:
                    return null;
                case RollStatusType.NoReRollUsed:
                case RollStatusType.Final:
                case RollStatusType.TeamReRolled:
                case RollStatusType.ReRolledWithSkill:
                case RollStatusType.ReRolledWithSkill2:
                    break;
                default:
                    res.Parent.AddError("NewD6LuckEventResult: Unexpected rollstatus " + res.RollStatus.ToString());
                    break;
            }

            if (dice.Count == 4)
            {
                return null;
            }


            if (dice.Count != 2)
            {
                res.Parent.AddError("Casualty roll got unexpected number of dice: " + GetDiceString(dice));
            }

            int rawDice = dice[0];

            LuckEvent luckEvent;

            luckEvent = NewLuckEvent(res.Parent, LuckType.Casualty);
            int target = (res.CoachChoices.ConcernedTeam + 1) % 2;

            luckEvent.Text += " - " + res.RollType.GetLabel() + " - [" + rawDice.ToString() + "] - "+EventBoardAction.GetCasualtyRollString(res);


            // Example: a first die of 55 lands in the second band and scores +0.5; 39 falls
            // through to -0.5.
            if (rawDice >= 60)
            {
                luckEvent.Modifiers[target] = 0.75;
            }
            else if (rawDice >= 50)
            {
                luckEvent.Modifiers[target] = 0.5;
            }
            else if (rawDice >= 40)
            {
                luckEvent.Modifiers[target] = 0.25;
            }
            else
            {
                luckEvent.Modifiers[target] = -0.5;
            }

            luckEvent.Description = string.Format(EventBoardAction.GetCasualtyRollString(res) + ": {0:+0.00;-0.00;0.00}\n", luckEvent.Modifiers[target]);

            luckEvent.Res = res;
            luckEvent.DiceType = DiceType.D68;
            // Dices is the result's own ListDices list, not a copy.
            luckEvent.Dices = dice;


            return luckEvent;
        }

        /// <summary>
        /// Central scorer for single pass/fail rolls on one or two D6. It returns null, adding
        /// nothing, for rolls with a NotReRolled status, for non-injury results without a positive
        /// requirement, and for results with a requirement but no dice. Otherwise it appends one
        /// event whose modifier, from GetD6RollCheckLuck, goes to ConcernedTeam, or to the action
        /// player's team when usePlayerParserTeam is set. The modifier is then moved to the other
        /// team when opposingCoach is set.
        /// </summary>
        private LuckEvent NewD6LuckEventResult(LuckType type, BoardActionResult res, bool opposingCoach = false, bool usePlayerParserTeam = false)
        {
            List<int> dice = res.CoachChoices.ListDices;

            // The two NotReRolled statuses return null at once. Unknown statuses are recorded on
            // the action and still scored.
            switch (res.RollStatus)
            {
                case RollStatusType.NotReRolled:
                    return null;
                case RollStatusType.NotReRolledWithSkill:
                    return null;
                case RollStatusType.NoReRollUsed:
                case RollStatusType.Final:
                case RollStatusType.TeamReRolled:
                case RollStatusType.ReRolledWithSkill:
                case RollStatusType.ReRolledWithSkill2:
                    break;
                default:
                    res.Parent.AddError("NewD6LuckEventResult: Unexpected rollstatus " + res.RollStatus.ToString());
                    break;
            }

            // Injury and Piling On injury rolls get through with a requirement of 0 because
            // GetD6RollCheckLuck derives their target from skills; every other roll needs a
            // positive requirement.
            if (res.Requirement <= 0 && res.RollType != RollType.Injury && res.RollType != RollType.PilingOnInjury)
            {
                if (res.RollType == RollType.BallAndChain)
                {
                    return null;
                }
                if (dice.Any())
                {
                    // An error is recorded only when dice exist and PlayerUsesSkill does not
                    // report a skill use without a reroll. Ball and Chain results and results
                    // without dice return silently.
                    if (EventBoardAction.PlayerUsesSkill(res, out _, out _, out bool canReproll) && !canReproll)
                    {
                        // This is "OK" in lots of cases. No reroll available (like failed ReallyStupid roll)
                        // Anyway this way we don't have to compute the luck of any partially rolls that can't be rerolled
                        return null;
                    }
                    else
                    {
                        res.Parent.AddError("Got luck result without requirement but with dices (" + GetDiceString(dice) + "), Action " + res.Parent.ActionType.ToString() + ", rolltype " + res.RollType.ToString());
                    }
                }
                return null;
            }
            else if (res.Requirement > 0 && !dice.Any())
            {
                res.Parent.AddError("Got luck result with requirement " + res.Requirement.ToString() + " but no dice! Action " + res.Parent.ActionType.ToString() + ", rolltype " + res.RollType.ToString());
                return null;
            }

            LuckEvent luckEvent;

            luckEvent = NewLuckEvent(res.Parent, type);
            // usePlayerParserTeam is set only by the KO recovery and Bribe cases; opposingCoach
            // only by fireball hits, injuries and interceptions where the cell's player is not on
            // ConcernedTeam.
            int coach = usePlayerParserTeam ? res.Parent.PlayerParser.TeamId : res.CoachChoices.ConcernedTeam;
            if (opposingCoach)
            {
                coach = (coach + 1) % 2;        // Set this to false if the opponent needs something specific to happen to him
            }
            luckEvent.Modifiers[coach] = GetD6RollCheckLuck(res, out string chanceString);

            luckEvent.Text += " - " + res.RollType.GetLabel() + " - " + GetDiceString(res.CoachChoices.ListDices);
            luckEvent.Description = chanceString + " (" + res.Parent.MatchParser.GetTeamName(coach) + ")";
            luckEvent.Res = res;
            luckEvent.DiceType = DiceType.D6;
            // Dices shares the result's ListDices list.
            luckEvent.Dices = dice;

            return luckEvent;
        }

        /// <summary>
        /// Creates the event with its position in luckEvents as its index (0 for the first) and
        /// appends it at once, so a caller's event is in the list even if the caller throws before
        /// filling it.
        /// </summary>
        private LuckEvent NewLuckEvent(EventEntry entry, LuckType type)
        {
            LuckEvent luckEvent = new LuckEvent(entry, luckEvents.Count, type);
            luckEvents.Add(luckEvent);
            return luckEvent;
        }

        /// <summary>
        /// Wraps each value in brackets, e.g. [3][5]; an empty list gives an empty string.
        /// </summary>
        public static string GetDiceString(List<int> dices)
        {
            string s = "";
            foreach (int dice in dices)
            {
                s += "[" + dice.ToString() + "]";
            }
            return s;
        }


        /// <summary>
        /// Names the block dice in the first half of the list, joined by "+", for example
        /// [Pow]+[Skull] from a four-entry list. An undefined value throws.
        /// </summary>
        public static string GetBlockDiceString(List<int> dice)
        {
            string s = "";
            for (int i = 0; i < dice.Count / 2; i++)
            {
                if (!Enum.IsDefined(typeof(BlockDiceType), dice[i]))
                {
                    throw new Exception("Unexpected block dice number: " + dice[i].ToString());
                }

                if (i > 0)
                {
                    s += "+";
                }
                s += "[" + ((BlockDiceType)dice[i]).ToString() + "]";
            }
            return s;
        }

        /// <summary>
        /// Checks the first half of the list against BlockDiceType and returns that half's length
        /// as the number of block dice; integer division means 5 entries give 2.
        /// </summary>
        public static int ValidateBlockDice(List<int> dices)
        {
            for (int i = 0; i < dices.Count / 2; i++)
            {
                BlockDiceType bdice = (BlockDiceType)dices[i];
                if (!Enum.IsDefined(typeof(BlockDiceType), bdice))
                {
                    throw new Exception("Undefined dice type: " + bdice.ToString());
                }
            }
            return dices.Count / 2;
        }

        /// <summary>
        /// Throws on any value outside 1 to 6, otherwise returns the number of dice; an empty list
        /// returns 0.
        /// </summary>
        public static int ValidateD6(List<int> dices)
        {
            foreach (int dice in dices)
            {
                if (dice < 1 || dice > 6)
                {
                    throw new Exception("Invalid D6 result: " + dice.ToString());
                }
            }
            return dices.Count;
        }

        /// <summary>
        /// Plain sum of the values; 0 for an empty list.
        /// </summary>
        public static int GetDiceSum(List<int> dices)
        {
            int sum = 0;
            foreach (int dice in dices)
            {
                sum += dice;
            }
            return sum;
        }



        /// <summary>
        /// Works out the effective target for a D6 or 2D6 check and returns its luck: 1 - chance on
        /// a success, -chance on a failure. Injury rolls without a requirement get a 2D6 target
        /// based on skills, Mighty Blow lowers armour and injury targets, and each other listed
        /// modifier is subtracted from the target. summary receives text such as "8+ on 2D6
        /// (41.7%): +0.58 Success!".
        /// </summary>
        private double GetD6RollCheckLuck(BoardActionResult res, out string summary)
        {
            BlockPlayerInstance blockInstance = res.Parent.BlockPlayerInstance;
            int req = res.Requirement;
            if (res.Requirement <= 0)
            {
                if (res.RollType == RollType.Injury || res.RollType == RollType.PilingOnInjury)
                {
                    // The base injury target is 8, or 7 with Stunty, or 9 with Thick Skull; having
                    // both skills is recorded as an error, and Stunty wins. Mighty Blow takes one
                    // off only when it was not already flagged as used on the armour roll.
                    req = 8;
                    PlayerMatch target = res.Parent.PlayerParser.Player.GetLastPlayerMatch();
                    if (target.HasSkill(SkillType.Stunty) && target.HasSkill(SkillType.ThickSkull))
                    {
                        res.Parent.AddError("Player " + target.GetPlayer().Name + " has both Thick Skull and Stunty!");
                    }
                    if (target.HasSkill(SkillType.Stunty))
                    {
                        req = 7;
                    }
                    else if (target.HasSkill(SkillType.ThickSkull))
                    {
                        req = 9;
                    }
                    // MightyBlowUsedArmour is set by the modifier loop below while the armour roll
                    // is scored, so this check depends on the armour result of the same
                    // BlockPlayerInstance being scored before the injury result.
                    if (blockInstance != null && blockInstance.MightyBlowSkill && !blockInstance.MightyBlowUsedArmour)
                    {
                        req--;
                    }
                }
                else
                {
                    throw new Exception("GetD6RollCheckLuck doesn't know what to do if requirement is " + res.Requirement.ToString()+ " (and it's not an injury roll)");
                }
            }
            else if (res.RollType == RollType.ArmourBreak || res.RollType == RollType.PilingOnArmour)
            {
                // Armour targets drop by one whenever the blocker has Mighty Blow, whether or not
                // the modifier list shows it being used.
                if (blockInstance != null && blockInstance.MightyBlowSkill)
                {
                    req--;
                }
            }

            int diceCount = ValidateD6(res.CoachChoices.ListDices);
            int diceSum = GetDiceSum(res.CoachChoices.ListDices);

            // Matching modifiers only set the used flag for the kind of roll being scored and
            // never change req. Every other modifier's Value is subtracted, so a Value of 1 turns
            // a 4+ into a 3+.
            foreach (DiceModifier mod in res.ListModifiers)
            {
                // These modifiers are already accounted for in the BlockPlayerInstance
                if (mod.Type == DiceModifierType.MightyBlowInjury || (mod.Type == DiceModifierType.SkillModifier && (mod.Skill == (int)SkillType.MightyBlow || mod.Skill == (int)SkillType.DirtyPlayer)))
                {
                    if (res.RollType == RollType.Injury || res.RollType == RollType.PilingOnInjury)
                    {
                        if (blockInstance == null)
                        {
                            throw new Exception("No valid blocker set, but he did apparently use MB for Injury. So that's a logic error.");
                        }
                        blockInstance.MightyBlowUsedInjury = true;
                    }
                    else if (res.RollType == RollType.ArmourBreak || res.RollType == RollType.PilingOnArmour)
                    {
                        if (blockInstance == null)
                        {
                            throw new Exception("No valid blocker set, but he did apparently use MB for Armour. So that's a logic error.");
                        }
                        blockInstance.MightyBlowUsedArmour = true;
                    }
                }
                else
                {
                    req -= mod.Value;
                }
            }

            double chance = 0;

            // Single-die targets are clamped to 2 to 6, so a 1 always fails and a 6 always
            // succeeds: req 1 becomes 2 (5/6), req 7 becomes 6 (1/6). Two-dice targets are not
            // clamped; below 2 the chance is 1, and above 12 it is 0.
            if (diceCount == 1)
            {
                // Auto-sucks are diceroll of 1, automatic success is req <= 1 (can't happen naturally)
                if (diceCount == 1 && req <= 2)
                {
                    req = 2;
                }
                if (diceCount == 1 && req >= 6)
                {
                    req = 6;
                }
                chance = Get1D6ChanceOfAtLeast(req);
            }
            else if (diceCount == 2)
            {
                // Example: an injury target of 8 has chance 15/36 ≈ 0.42, so a roll of 9 scores
                // +0.58 and a roll of 5 scores -0.42.
                chance = Get2D6ChanceOfAtLeastSum(req);
            }
            else
            {
                throw new Exception("Unexpected dice count " + diceCount.ToString() + "!");
            }

            summary = string.Format("{0}+ on {1}D6 ({2:0.0}%): ", req, diceCount, chance * 100);

            // Success compares the dice sum with the clamped target, so after 7 is clamped to 6, a
            // roll of 6 counts as a success worth +0.83.
            if (diceSum >= req)
            {
                summary += string.Format("{0:+0.00;-0.00;0.00} Success!", 1 - chance);
                return 1 - chance;
            }
            else
            {
                summary += string.Format("{0:+0.00;-0.00;0.00} Failure!", -chance);
                return -chance;
            }
        }

        /// <summary>
        /// Looks only at the first half of the list, matching ValidateBlockDice, and throws on an
        /// undefined value.
        /// </summary>
        private bool BlockDiceContains(List<int> dices, BlockDiceType type)
        {
            for (int i = 0; i < dices.Count / 2; i++)
            {
                BlockDiceType blockdice = (BlockDiceType)dices[i];
                if (!Enum.IsDefined(typeof(BlockDiceType), blockdice))
                {
                    throw new Exception("Undefined dice type: " + blockdice.ToString());
                }

                if (blockdice == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// (faces at or above sum / 6) ^ rolls: the chance that every die shows sum or more. For
        /// example, 2 dice with sum 5 give (2/6)^2 ≈ 0.11.
        /// </summary>
        private double GetD6ChanceOfNotRollingAnyDiceBelowSum(int numberOfRolls, int sum)
        {
            return Math.Pow(Get1D6ChanceOfAtLeast(sum), numberOfRolls);
        }

        /// <summary>
        /// Passing 8 - sum to the one-die helper yields 1 - ((sum - 1) / 6) ^ rolls: the chance
        /// that at least one die lands on one of 7 - sum faces. For example, 2 dice with sum 3 give
        /// 1 - (2/6)^2 ≈ 0.89.
        /// </summary>
        private double GetD6ChanceOfAtLeastOneRollingAtLeastSum(int numberOfRolls, int sum)
        {
            double chance = Math.Pow(Get1D6ChanceOfAtLeast(8 - sum), numberOfRolls);
            return 1 - chance;
        }

        /// <summary>
        /// One 2D6 roll avoids doubles with chance 5/6, obtained here as the one-die chance of at
        /// least 2, raised to the number of rolls; three rolls give ≈ 0.579.
        /// </summary>
        private double Get2D6ChanceOfNotRollingAnyDoubles(int numberOfRolls)
        {
            return Math.Pow(GetD6ChanceOfNotRollingAnyDiceBelowSum(1, 2), numberOfRolls);

        }

        /// <summary>
        /// (7 - sum) / 6 with no clamping: 1 gives 1.0, 4 gives 0.5, 6 gives 1/6. Inputs outside 1
        /// to 7 give values outside 0 to 1; GetD6RollCheckLuck clamps its target before calling.
        /// </summary>
        private double Get1D6ChanceOfAtLeast(int sum)
        {
            int numberOfResults = 7 - sum;
            return numberOfResults / 6d;
        }

        /// <summary>
        /// Counts the ways two dice make the sum, out of 36: rising by one from 1/36 at 2 to 6/36
        /// at 7, then falling back to 1/36 at 12. Throws outside 2 to 12.
        /// </summary>
        private double Get2D6ChanceOfSum(int sum)
        {
            if (sum < 2 || sum > 12)
            {
                throw new Exception("Invalid 2D sum " + sum.ToString());
            }
            if (sum <= 7)
            {
                return (sum - 1) / 36d;
            }
            else
            {
                return (13 - sum) / 36d;
            }
        }

        /// <summary>
        /// Adds the exact-sum chances from sum up to 12, e.g. 8 gives 15/36 ≈ 0.417. Below 2 it
        /// returns 1 and above 12 it returns 0 instead of throwing.
        /// </summary>
        private double Get2D6ChanceOfAtLeastSum(int sum)
        {
            if (sum < 2)
            {
                return 1;
            }
            else if (sum > 12)
            {
                return 0;
            }
            double chance = 0;
            for (int i = sum; i <= 12; i++)
            {
                chance += Get2D6ChanceOfSum(i);
            }
            return chance;
        }

        /// <summary>
        /// Mirror of the at-least version, adding from sum down to 2, e.g. 6 gives 15/36. Below 2
        /// it returns 0 and above 12 it returns 1.
        /// </summary>
        private double Get2D6ChanceOfAtMostSum(int sum)
        {
            if (sum < 2)
            {
                return 0;
            }
            else if (sum > 12)
            {
                return 1;
            }
            double chance = 0;
            for (int i = sum; i >= 2; i--)
            {
                chance += Get2D6ChanceOfSum(i);
            }
            return chance;
        }

        /// <summary>
        /// Maps a 2D6 roll into -1 to +1 around the average of 7, using the tail probability on the
        /// roll's side: the further into the tail, the nearer to ±1. Sum 7 gives 0, sum 8 gives 2 ×
        /// (0.5 - 15/36) ≈ +0.17, sum 12 ≈ +0.94 and sum 2 ≈ -0.94. Sums equally far from 7 cancel.
        /// Only the first two entries are read.
        /// </summary>
        private double Get2D6NormalizedChance(List<int> dice)
        {
            int diceSum = dice[0] + dice[1];
            if (diceSum == 7)
            {
                return 0;
            }
            else if (diceSum < 7)
            {
                double averageChance = Get2D6ChanceOfAtMostSum(diceSum);
                return -2 * (0.5 - averageChance);
            }
            else
            {
                double averageChance = Get2D6ChanceOfAtLeastSum(diceSum);
                return 2 * (0.5 - averageChance);
            }
        }

        /// <summary>
        /// (die - 3.5) × 0.4, centred on the D6 average: from -1.0 for a 1 to +1.0 for a 6.
        /// </summary>
        private double Get1D6NormalizedChance(int dice)
        {
            return (dice - 3.5) * 0.4;
        }

        /// <summary>
        /// (die - 2) × 0.5, centred on the D3 average: -0.5, 0 and +0.5 for 1, 2 and 3.
        /// </summary>
        private double GetD3NormalizedChance(int dice)
        {
            return (dice - 2) * 0.5;
        }
    }
}
