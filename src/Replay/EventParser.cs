/*
 * Turns the ReplayStep elements of a replay XML document into EventEntry objects in a shared list.
 * While doing so it records ball positions, player positions and statuses, team resource counts,
 * score, weather, riots and turn phases into the Ball, player parser and MatchState timelines,
 * each keyed by events.Count at that moment. All parsing runs in the constructor. It walks every
 * child of every ReplayStep and sends it by element name to a private handler or to
 * EventBoardActionParser, which shares the same list and state objects; several names are
 * deliberately ignored. After each child, the newest entry is given an id, the active team and a
 * border colour taken from the last end turn. Once every step is read, each entry's text is built.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;

using BB2Replayer.Database.Types;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay.Types;
using BB2Replayer.UI;
using BB2Replayer.Utils;

namespace BB2Replayer.Replay
{
    /// <summary> This class is responsible for reading all zlibed ReplayStep XmlElements to EventEntry objects. </summary>
    public class EventParser
    {
        /// <summary>
        /// Output list owned by the caller. This class and its EventBoardActionParser both append
        /// to it, and its Count is used throughout as the index the next appended entry will
        /// receive, so state changes line up with entries.
        /// </summary>
        ObservableCollection<EventEntry> events;
        Logger logger;
        /// <summary>
        /// Supplies the logger and the team and player lookups by slot or match id; the parsers it
        /// returns are stored on entries or used to record per-player state.
        /// </summary>
        MatchParser match;
        /// <summary>
        /// Match-wide timeline (rerolls, bribes, apothecaries, wizards, score, weather, riots, turn
        /// phases). Every change made here is recorded against the current event count.
        /// </summary>
        MatchState matchState;
        /// <summary>
        /// Ball position timeline, fed here from BoardState elements and also handed to the board
        /// action parser.
        /// </summary>
        Ball ball;

        /// <summary>
        /// Handles RulesEventBoardAction elements. It is built with the same list and state
        /// objects, so the entries it appends are stamped by the same loop as the ones appended
        /// here.
        /// </summary>
        EventBoardActionParser eventBoardActionParser;

        /// <summary>
        /// Everything happens in the constructor, so the passed collection and state objects are
        /// fully populated when it returns. Handler exceptions are logged per element and parsing
        /// carries on, so one malformed element does not stop the rest of the replay.
        /// </summary>
        public EventParser(XmlDocument doc, ObservableCollection<EventEntry> _events, MatchParser _match, MatchState _matchState, Ball _ball)
        {
            events = _events;
            match = _match;
            matchState = _matchState;
            logger = match.Logger;
            ball = _ball;

            eventBoardActionParser = new EventBoardActionParser(events, match, matchState, ball);

            // GetElementsByTagName searches the whole document, so ReplayStep elements are found
            // at any depth, in document order.
            XmlNodeList replayStepNodes = doc.GetElementsByTagName("ReplayStep");
            logger.Log("Got " + replayStepNodes.Count.ToString() + " replaySteps");
            App app = Application.Current as App;
            // Index 0 is the neutral border colour, 1 the home colour and 2 the away colour, so a
            // team marker of -1, 0 or 1 maps to its colour by adding one.
            string[] StatusBarTeams = new string[] { app.Settings.Theme.Border, app.Settings.Theme.HomeTeam, app.Settings.Theme.AwayTeam };
            // Holds the PlayingTeam of the most recent end turn. It starts at -1 (no team yet) and
            // goes back to -1 when an end turn carries an out-of-range NextTurnType.
            int activeTeamMarker = -1;
            // Id for the next stamped entry. It rises by one for each child after which the list
            // is longer than this counter, so it tracks how many stamps have been made.
            int e_id = 0;
            foreach (var replayStep in replayStepNodes) {
                foreach (XmlNode child in ((XmlElement)replayStep).ChildNodes)
                {
                    // Catches per child element, so an exception from any handler skips only that
                    // element and the remaining children of this and later steps are still parsed.
                    try
                    {
                        switch (child.Name)
                        {
                            // BoardState is a snapshot, not an event. It records positions and
                            // team counts against the current event count and appends nothing, so
                            // the stamping step below leaves the counter unchanged for it.
                            case "BoardState":
                                BoardState(child);
                                break;
                            case "RulesEventAddInducement":
                                RulesEventAddInducement(child);
                                break;
                            case "RulesEventRemoveInducement":
                                RulesEventRemoveInducement(child);
                                break;
                            case "RulesEventAddMercenary":
                                RulesEventAddMercenary(child);
                                break;
                            case "RulesEventAddInducementSkill":
                                RulesEventAddInducementSkill(child);
                                break;
                            case "RulesEventBoardAction":
                                // Board actions are delegated, and that parser appends to the same
                                // events list, so its entries are stamped just like local ones.
                                eventBoardActionParser.RulesEventBoardAction(child);
                                break;
                            case "RulesEventCoachChoice":
                                RulesEventCoachChoice(child);
                                break;
                            case "RulesEventEndTurn":
                                // Only end turns change the active team marker. Every entry after
                                // it is coloured for that team until the next end turn, and an
                                // invalid end turn returns -1, which gives the neutral colour.
                                activeTeamMarker = RulesEventEndTurn(child);
                                break;
                            case "RulesEventGameFinished":
                                RulesEventGameFinished(child);
                                break;
                            case "RulesEventKickOffChoice":
                                RulesEventKickOffChoice(child);
                                break;
                            case "RulesEventKickOffTable":
                                RulesEventKickOffTable(child);
                                break;
                            case "RulesEventKickOffEventCancelled":
                                RulesEventKickOffEventCancelled(child);
                                break;
                            case "RulesEventDumpOff":
                                RulesEventDumpOff(child);
                                break;
                            case "RulesEventPenaltyShots":
                                RulesEventPenaltyShots(child);
                                break;
                            // The names from here down to the default branch are recognised but
                            // produce no entry. Anything not listed reaches the default branch and
                            // is only logged.
                            case "GameInfos":
                                break;
                            // Unknown
                            case "RulesEventWaitingRequest":
                                break;
                            // These are too detailed to be worth displaying
                            case "RulesEventApplyInducements":
                                break;
                            case "RulesEventRemoveMercenary":
                                break;
                            case "RulesEventInducementsInfos":
                                break;
                            case "RulesEventSetUpAction":
                                break;
                            case "RulesEventSpecialAction":
                                break;
                            // Not that interesting
                            case "RulesEventForcedDices":
                                break;
                            case "RulesEventSetGeneratedPersonnalities":
                                break;
                            case "RulesEventSetUpConfiguration":
                                break;
                            case "RulesEventLoadGame":
                                break;
                            case "RulesEventPassBlock":
                                break;
                            default:
                                // Unrecognised element names are logged with the current event
                                // count and skipped without throwing.
                                logger.Error("UNKNOWN replayStepNode at step at event " + events.Count.ToString() + ": " + child.Name);
                                break;
                        }
                        try
                        {
                            // True only when this child appended at least one entry since the last
                            // stamp. Elements that append nothing, such as BoardState or the
                            // ignored names, leave the counter where it is.
                            if (events.Count > e_id)
                            {
                                events.Last().EventId = e_id;
                                // Kick-off recovery board actions take the colour of the team that
                                // is not active. Worked: marker 0 gives ((0+1)%2)+1 = 2, the away
                                // colour; marker 1 gives (2%2)+1 = 1, the home colour; marker -1
                                // gives (0%2)+1 = 1, the home colour.
                                if (events.Last().Type == EventType.BoardAction && (events.Last() as EventBoardAction).ActionType == BoardActionType.KORecovery)
                                {
                                    events.Last().BorderColor = StatusBarTeams[((activeTeamMarker + 1) % 2) + 1]; // all kornas are for away team; home team lost this kickofff
                                }
                                else
                                {
                                    // Every other entry takes the active team's colour: a marker
                                    // of -1, 0 or 1 selects the border, home or away colour.
                                    events.Last().BorderColor = StatusBarTeams[activeTeamMarker + 1];
                                }
                                events.Last().ActiveTeam = activeTeamMarker;
                                e_id++;
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while stamping is logged on its own, and the entry stays
                            // in the list even if its id, colour or team could not be set.
                            logger.Error("Could not update last event (" + events.Count.ToString() + "), type " + events.Last().Type.ToString() + ": " + e.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error("Unexpected exception parsing event " + events.Count.ToString() + ", " + child.Name + ": " + e.Message);
                    }
                }
            }
            // Text is built only after every step has been parsed, so anything UpdateText reads
            // from the shared parsers and state reflects the whole replay rather than only the
            // part before the entry.
            foreach (var entry in events)
            {
                try
                {
                    entry.UpdateText();
                }
                catch (Exception e)
                {
                    // A failing entry is logged and skipped, and the rest still get their text.
                    // For board actions the action type, text, description and each result's index
                    // and roll type are logged too, to show which part of the action broke.
                    logger.Error("Failed event UpdateText for event " + e_id.ToString() + " type " + entry.Type.ToString() + ": " + e.Message);
                    if (entry.Type == EventType.BoardAction)
                    {
                        var boardAction = entry as EventBoardAction;
                        logger.Error("  ActionType " + boardAction.ActionType.ToString() + ", Text '" + boardAction.Text + "', Description '" + boardAction.Description + "'");
                        foreach (BoardActionResult result in boardAction.results)
                        {
                            logger.Error("    result " + result.ResultIndex.ToString() + ", RollType " + result.RollType.ToString());
                        }
                    }
                }
            }
        }

        /// <summary> Parses a board state element of a replay step.
        /// Gets the ball position, and sets up the player and team dictionaries. </summary>
        private void BoardState(XmlNode child)
        {
            // BALL
            if (child["Ball"] != null)
            {
                // Both points start at (-1, -1), which means absent. A present Cell or Destination
                // element first resets its point to (0, 0), so a missing x or y child reads as 0.
                // For example, a Cell with only x=3 becomes (3, 0).
                Vec2i cell = new Vec2i(-1, -1);
                Vec2i destination = new Vec2i(-1, -1);
                if (child["Ball"]["Cell"] != null)
                {
                    cell.X = 0;
                    cell.Y = 0;
                    if (child["Ball"]["Cell"]["x"] != null)
                    {
                        cell.X = int.Parse(child["Ball"]["Cell"]["x"].InnerText);
                    }
                    if (child["Ball"]["Cell"]["y"] != null)
                    {
                        cell.Y = int.Parse(child["Ball"]["Cell"]["y"].InnerText);
                    }
                }
                if (child["Ball"]["Destination"] != null)
                {
                    destination.X = 0;
                    destination.Y = 0;
                    if (child["Ball"]["Destination"]["x"] != null)
                    {
                        destination.X = int.Parse(child["Ball"]["Destination"]["x"].InnerText);
                    }
                    if (child["Ball"]["Destination"]["y"] != null)
                    {
                        destination.Y = int.Parse(child["Ball"]["Destination"]["y"].InnerText);
                    }
                }
                // this is not fool-proof in case when ball is off pitch in inventions: can go to 'destination' but show up later then; this won't recognise that until later when it shows up
                if ((cell.X < 0 || cell.Y < 0) && destination.X >= 0 && destination.Y >= 0)
                {
                    // Falls back to the destination when the cell is absent or off the pitch and
                    // the destination is on it. Example: no Cell and Destination (5, 7) records
                    // the ball at (5, 7), while Cell x=-1 y=4 with no Destination takes the else
                    // branch and records (-1, 4).
                    ball.AddPositionEvent(events.Count, destination.X, destination.Y);
                }
                else
                {
                    // Otherwise the cell is recorded as it is, which includes (-1, -1) when
                    // neither element was present.
                    ball.AddPositionEvent(events.Count, cell.X, cell.Y);
                }
            }

            // TEAM DATA
            if (child["ListTeams"] != null && child["ListTeams"]["TeamState"] != null && child["ListTeams"]["TeamState"]["ListPitchPlayers"] != null)
            {
                // The guard above checks ListPitchPlayers only on the first TeamState. The loop
                // below reads every child of ListTeams as a team that has one.
                XmlElement listTeams = child["ListTeams"];
                // teamId follows the document order of the ListTeams children, so the first team
                // is slot 0 and the second is slot 1. The arrays hold exactly two slots, and a
                // count whose element is missing stays 0.
                int teamId = 0;
                int[] rerollNumbers = new int[2];
                int[] bribes = new int[2];
                int[] apothecaryNumbers = new int[2];
                int[] wizards = new int[2];
                foreach (XmlNode team in listTeams.ChildNodes)
                {
                    if (team["RerollNumber"] != null)
                    {
                        rerollNumbers[teamId] = int.Parse(team["RerollNumber"].InnerText);
                    }
                    if (team["Bribes"] != null)
                    {
                        bribes[teamId] = int.Parse(team["Bribes"].InnerText);
                    }
                    if (team["ApothecaryNumber"] != null)
                    {
                        apothecaryNumbers[teamId] = int.Parse(team["ApothecaryNumber"].InnerText);
                    }
                    if (team["Wizard"] != null)
                    {
                        wizards[teamId] = int.Parse(team["Wizard"].InnerText);
                    }
                    foreach (XmlNode player in team["ListPitchPlayers"].ChildNodes)
                    {
                        // Position defaults to (0, 0) when Cell or one of its coordinates is
                        // missing. Id has no null check, so a player without one throws here,
                        // outside the inner try. The constructor then logs it, and the rest of
                        // this BoardState, including the team counts, is skipped.
                        Vec2i pos = new Vec2i(0, 0);
                        int id = int.Parse(player["Id"].InnerText);

                        if (player["Cell"] != null)
                        {
                            if (player["Cell"]["x"] != null)
                            {
                                pos.X = int.Parse(player["Cell"]["x"].InnerText);
                            }
                            if (player["Cell"]["y"] != null)
                            {
                                pos.Y = int.Parse(player["Cell"]["y"].InnerText);
                            }
                        }
                        try
                        {
                            // A lookup that returns null is skipped silently, and one that throws
                            // is logged. In both cases the remaining players are still read.
                            PlayerParser p = match.GetPlayerParser(id);
                            if (p != null)
                            {
                                p.AddPositionEvent(events.Count, pos.X, pos.Y);
                            }
                        }
                        catch
                        {
                            logger.Log("No player with match ID " + id.ToString() + " found, hired'n'fired?");
                        }
                    }
                    teamId++;
                }
                // All four counts are recorded against the same event count once every team has
                // been read, so each BoardState gives one snapshot for each resource.
                matchState.AddRerollNumbers(events.Count, rerollNumbers);
                matchState.AddBribes(events.Count, bribes);
                matchState.AddApothecaryNumbers(events.Count, apothecaryNumbers);
                matchState.AddWizards(events.Count, wizards);
            }
        }

        private void RulesEventApplyInducements(XmlNode child)
        {
            EventApplyInducements entry = new EventApplyInducements(match);
            if (child["NextTeam"] != null)
            {
                entry.NextTeam = int.Parse(child["NextTeam"].InnerText);
            }
            events.Add(entry);
        }
        /// <summary>
        /// Reads whichever inducement fields are present and leaves the entry's defaults for the
        /// missing ones, then uses the category to decide whether the entry is kept.
        /// </summary>
        private void RulesEventAddInducement(XmlNode child)
        {
            EventAddInducement entry = new EventAddInducement(match);
            if (child["Bonus"] != null)
            {
                entry.Bonus = int.Parse(child["Bonus"].InnerText);
            }
            if (child["CoachSlot"] != null)
            {
                entry.CoachSlot = int.Parse(child["CoachSlot"].InnerText);
            }
            if (child["Treasury"] != null)
            {
                entry.Treasury = int.Parse(child["Treasury"].InnerText);
            }
            if (child["InducementCategory"] != null)
            {
                entry.InducementCategory = (InducementCategoryType)int.Parse(child["InducementCategory"].InnerText);
            }
            // The three mercenary categories leave the list untouched. A babe changes the count on
            // the team in CoachSlot and is also appended, and every other category is just
            // appended.
            switch (entry.InducementCategory)
            {
                case InducementCategoryType.Mercenaries:
                case InducementCategoryType.MercenaryOneStarPlayer:
                case InducementCategoryType.MercenarySave:
                    break; // this is handled by mercenary events
                case InducementCategoryType.BloodweiserBabe:
                    // the players are tracked by persons, so this needs to be parsed with total counts
                    TeamParser team = match.GetTeamParser(entry.CoachSlot);
                    // Babes is a running total on the team parser and is changed without an event
                    // index, so readers see only the total as it stands when they read it.
                    team.Babes++;
                    events.Add(entry);
                    break;
                default:
                    events.Add(entry);
                    break;
            }
        }
        /// <summary>
        /// Mirrors RulesEventAddInducement: the same fields and category rules, except that a babe
        /// lowers the team's total.
        /// </summary>
        private void RulesEventRemoveInducement(XmlNode child)
        {
            EventRemoveInducement entry = new EventRemoveInducement(match);
            if (child["Bonus"] != null)
            {
                entry.Bonus = int.Parse(child["Bonus"].InnerText);
            }
            if (child["CoachSlot"] != null)
            {
                entry.CoachSlot = int.Parse(child["CoachSlot"].InnerText);
            }
            if (child["Treasury"] != null)
            {
                entry.Treasury = int.Parse(child["Treasury"].InnerText);

            }
            if (child["InducementCategory"] != null)
            {
                entry.InducementCategory = (InducementCategoryType)int.Parse(child["InducementCategory"].InnerText);
            }
            switch (entry.InducementCategory)
            {
                case InducementCategoryType.Mercenaries:
                case InducementCategoryType.MercenaryOneStarPlayer:
                case InducementCategoryType.MercenarySave:
                    break; // this is handled by mercenary events
                case InducementCategoryType.BloodweiserBabe:
                    // the players are tracked by persons, so this needs to be parsed with total counts
                    TeamParser team = match.GetTeamParser(entry.CoachSlot);
                    // Paired with the increment in RulesEventAddInducement, so an add followed by
                    // a remove for the same CoachSlot nets to zero.
                    team.Babes--;
                    events.Add(entry);
                    break;
                default:
                    events.Add(entry);
                    break;
            }
        }
        /// <summary>
        /// The fields are read for every category, but the entry is appended only for categories
        /// outside the three mercenary ones.
        /// </summary>
        private void RulesEventAddMercenary(XmlNode child)
        {
            EventAddMercenary entry = new EventAddMercenary(match);
            if (child["MercenaryId"] != null)
            {
                entry.MercenaryId = int.Parse(child["MercenaryId"].InnerText);
            }
            if (child["MercenaryType"] != null)
            {
                entry.MercenaryType = int.Parse(child["MercenaryType"].InnerText);
            }
            if (child["InducementCategory"] != null)
            {
                entry.InducementCategory = (InducementCategoryType)int.Parse(child["InducementCategory"].InnerText);
            }
            if (child["InducementsCash"] != null)
            {
                entry.InducementsCash = int.Parse(child["InducementsCash"].InnerText);
            }
            if (child["Treasury"] != null)
            {
                entry.Treasury = int.Parse(child["Treasury"].InnerText);
            }
            switch (entry.InducementCategory)
            {
               case InducementCategoryType.Mercenaries:
               case InducementCategoryType.MercenaryOneStarPlayer: // redundant event, handled by mercenary events
               case InducementCategoryType.MercenarySave: // redundant event, handled by mercenary events
                    // all handled by individual mercenary events
                    break;
                default:
                    events.Add(entry);
                    break;
            }
        }
        /// <summary>
        /// Unlike the inducement handlers, this one always appends its entry. A skill number that
        /// is not a defined SkillType is kept as it is, with an error attached, instead of being
        /// dropped.
        /// </summary>
        private void RulesEventAddInducementSkill(XmlNode child)
        {
            EventAddInducementSkill entry = new EventAddInducementSkill(match);
            if (child["MercenaryId"] != null)
            {
                entry.MercenaryId = int.Parse(child["MercenaryId"].InnerText);
            }
            if (child["InducementsCash"] != null)
            {
                entry.InducementsCash = int.Parse(child["InducementsCash"].InnerText);
            }
            if (child["SkillId"] != null)
            {
                entry.SkillId = (SkillType)int.Parse(child["SkillId"].InnerText);
            }
            // Enum.IsDefined checks the exact numeric value, so a cast number with no matching
            // member still reaches the entry and is only flagged here.
            if (!Enum.IsDefined(typeof(SkillType), entry.SkillId))
            {
                entry.AddError("Failed to find valid skill type for skill number " + entry.SkillId.ToString());
            }
            events.Add(entry);
        }
        private void RulesEventCoachChoice(XmlNode child)
        {
            EventCoachChoice entry = new EventCoachChoice(match);
            if (child["IndexChosen"] != null)
            {
                entry.IndexChosen = int.Parse(child["IndexChosen"].InnerText);
            }
        }
        /// <summary> This has all relevant end of turn details: playing team, new drive, turnover, and touchdown scorer.
        /// End of turn event also determines what turn (1-16) that begins. </summary>
        private int RulesEventEndTurn(XmlNode child)
        {
            // Every field is parsed before validation, so the team pointer is resolved even when
            // the entry is later discarded.
            EventEndTurn entry = new EventEndTurn(match);
            if (child["PlayingTeam"] != null)
            {
                entry.PlayingTeam = int.Parse(child["PlayingTeam"].InnerText);
            }
            if (child["TouchdownScorer"] != null)
            {
                entry.TouchdownScorer = int.Parse(child["TouchdownScorer"].InnerText);
            }
            if (child["NewDrive"] != null)
            {
                entry.NewDrive = int.Parse(child["NewDrive"].InnerText);
            }
            if (child["TurnOver"] != null)
            {
                entry.TurnOver = int.Parse(child["TurnOver"].InnerText);
            }
            if (child["NextTurnType"] != null)
            {
                entry.NextTurnType = int.Parse(child["NextTurnType"].InnerText);
            }
            entry.PlayingTeamPtr = match.GetTeamParser(entry.PlayingTeam);
            // Valid NextTurnType values are 0 to 4. An out-of-range value shows an error, appends
            // no entry and returns -1, which resets the constructor's active team marker to the
            // neutral colour.
            if (entry.NextTurnType < 0 || entry.NextTurnType > 4)
            {
                UiUtils.ErrorMessage(logger, "Unexpected NextTurnType " + entry.NextTurnType.ToString() + ", please submit this replay as a bug report.");
                return -1;
            }
            // EndTurn receives the current count, which is the index this entry takes when it is
            // appended below, so the new phase lines up with the end-turn entry itself. The sign
            // of the result picks the turn type: positive is Setup, zero is Kickoff, negative is
            // Play.
            int turnPhase = matchState.EndTurn(events.Count, entry.PlayingTeam, entry.NextTurnType, entry.NewDrive);
            if (turnPhase > 0)
            {
                entry.TurnType = EventEndTurn.TurnTypes.Setup;
            }
            else if (turnPhase == 0)
            {
                entry.TurnType = EventEndTurn.TurnTypes.Kickoff;
            }
            else
            {
                entry.TurnType = EventEndTurn.TurnTypes.Play;
            }
            // A scorer id of 0 or more counts as a touchdown. The point goes to the team recorded
            // on the scorer's player parser, not to PlayingTeam.
            if (entry.TouchdownScorer >= 0)
            {
                entry.TouchdownScorerPtr = match.GetPlayerParser(entry.TouchdownScorer);
                matchState.AddScore(events.Count, entry.TouchdownScorerPtr.TeamId);
            }
            if (entry.NewDrive == 1) // drive has finished, so reset players to standing again
            {
                // Loops over team slots 0 and 1, and each Standing status is keyed to the index
                // this end-turn entry is about to take.
                for (int i = 0; i < 2; i++)
                {
                    foreach (PlayerParser player in match.GetTeamParser(i).GetPlayers())
                    {
                        player.AddStatusEvent(events.Count, PlayerStatus.Standing);
                    }
                }
            }
            events.Add(entry);
            // The returned team becomes the constructor's active team marker for every entry until
            // the next end turn.
            return entry.PlayingTeam;
        }
        /// <summary> Has no relevant information. </summary>
        private void RulesEventGameFinished(XmlNode child)
        {
            EventGameFinished entry = new EventGameFinished(match);
            events.Add(entry);
        }
        /// <summary> Sets which team is kicking off this half, and which decides if the ball begins inside the receiving team's half. </summary>
        private void RulesEventKickOffChoice(XmlNode child)
        {
            // Both slots are resolved to team parsers even when their elements are missing, using
            // whatever values the entry holds by default.
            EventKickOffChoice entry = new EventKickOffChoice(match);
            if (child["ChosingTeam"] != null)
            {
                entry.ChosingTeam = int.Parse(child["ChosingTeam"].InnerText);
            }
            if (child["KickOffTeam"] != null)
            {
                entry.KickOffTeam = int.Parse(child["KickOffTeam"].InnerText);
            }
            entry.ChosingTeamPtr = match.GetTeamParser(entry.ChosingTeam);
            entry.KickOffTeamPtr = match.GetTeamParser(entry.KickOffTeam);
            events.Add(entry);
        }
        /// <summary> Parses all clash events (everything besides Blitz! turn; that one only moves ball). </summary>
        private void KickOffClash(EventKickOffTable entry, XmlNode child)
        {
            // The clash details sit in a nested XML document stored as text in MessageData, so
            // they are parsed separately. EventResults, StringMessage and MessageData must all
            // exist, or this line throws.
            XmlDocument messageDoc = XmlUtils.GetXmlDocFromString(child["EventResults"]["StringMessage"]["MessageData"].InnerText);
            if (messageDoc["RulesEventKickOffClash"] != null)
            {
                XmlNode clashNode = messageDoc["RulesEventKickOffClash"];
                if (clashNode["WinningTeam"] != null)
                {
                    entry.WinningTeam = int.Parse(clashNode["WinningTeam"].InnerText);
                }
                if (clashNode["Player2"] != null)
                {
                    entry.Player2 = int.Parse(clashNode["Player2"].InnerText);
                }
                if (clashNode["GuestTeamResult"] != null)
                {
                    entry.GuestTeamResult = int.Parse(clashNode["GuestTeamResult"].InnerText);
                }
                if (clashNode["HostTeamResult"] != null)
                {
                    entry.HostTeamResult = int.Parse(clashNode["HostTeamResult"].InnerText);
                }
                if (clashNode["Player1"] != null)
                {
                    entry.Player1 = int.Parse(clashNode["Player1"].InnerText);
                }
                if (clashNode["Event"] != null)
                {
                    entry.Event = int.Parse(clashNode["Event"].InnerText);
                }
            }
            else
            {
                // This exception reaches RulesEventKickOffTable uncaught, so the kick-off entry is
                // not appended and the constructor logs the failure.
                throw new Exception("Malformed " + entry.KickOffType.ToString() + " event at id " + entry.Event.ToString() + ", can't find RulesEventKickOffClash in MessageData");
            }
        }
        /// <summary> This is a general event describing what events happen after the kick-off. Examples are Riot, Brilliant Coaching (gives rerolls), Perfect Defence, etc. </summary>
        private void RulesEventKickOffTable(XmlNode child)
        {
            EventKickOffTable entry = new EventKickOffTable(match);

            // BASIC ID
            if (child["Event"] != null)
            {
                entry.Event = int.Parse(child["Event"].InnerText);
            }
            // ListDice is required. A missing element throws here, before anything is appended.
            entry.ListDice = XmlUtils.ParseIntsFromString(logger, child["ListDice"].InnerText);
            // ValidateD6 must report exactly two dice; any other result aborts this kick-off and
            // no entry is appended.
            if (2 != LuckParser.ValidateD6(entry.ListDice)) // kickoff has 2D6 only
            {
                throw new Exception("Kick-off table roll must have exactly 2D6");
            }
            // The result is the sum of the two dice cast to the enum. For example, dice 3 and 4
            // give the value 7.
            entry.KickOffType = (KickOffTableType)(entry.ListDice[0] + entry.ListDice[1]);
            switch (entry.KickOffType)
            {
                case KickOffTableType.Riot:
                    {
                        // The riot details come from the nested MessageData document. A failure
                        // inside matchState.Riot is logged together with a dump of that document,
                        // and the entry is still appended.
                        XmlDocument messageDoc = XmlUtils.GetXmlDocFromString(child["EventResults"]["StringMessage"]["MessageData"].InnerText);
                        if (messageDoc["RulesEventKickOffRiot"] != null)
                        {
                            XmlNode riot = messageDoc["RulesEventKickOffRiot"];
                            if (riot["Die"] != null)
                            {
                                entry.Die = int.Parse(riot["Die"].InnerText);
                            }
                            if (riot["RiotType"] != null)
                            {
                                entry.RiotType = int.Parse(riot["RiotType"].InnerText);
                            }
                            if (riot["Event"] != null)
                            {
                                entry.Event = int.Parse(riot["Event"].InnerText);
                            }
                            try
                            {
                                matchState.Riot(events.Count, entry.RiotType);
                            }
                            catch (Exception e)
                            {
                                logger.Log("Unknown riot type " + e.Message);
                                string result = "";
                                XmlUtils.GetXmlTreeString(ref result, messageDoc.DocumentElement, 0);
                                logger.Log(result);
                            }
                        }
                        else
                        {
                            throw new Exception("Malformed Riot event, can't find RulesEventKickOffRiot in MessageData");
                        }
                    }
                    break;
                case KickOffTableType.CheeringFans:
                    KickOffClash(entry, child);
                    break;
                case KickOffTableType.ChangingWeather:
                    {
                        // The new weather is the sum of the nested dice, cast to WeatherType. An
                        // undefined value is flagged on the entry but is still passed to
                        // AddWeatherChange.
                        XmlDocument messageDoc = XmlUtils.GetXmlDocFromString(child["EventResults"]["StringMessage"]["MessageData"].InnerText);
                        if (messageDoc["RulesEventMeteo"] != null)
                        {
                            XmlNode meteo = messageDoc["RulesEventMeteo"];
                            if (meteo["ListDice"] != null)
                            {
                                entry.ListSubDice = XmlUtils.ParseIntsFromString(logger, meteo["ListDice"].InnerText);
                            }
                            if (meteo["Meteo"] != null)
                            {
                                entry.Meteo = int.Parse(meteo["Meteo"].InnerText);
                            }
                            WeatherType weatherT = (WeatherType)LuckParser.GetDiceSum(entry.ListSubDice);
                            if (!Enum.IsDefined(typeof(WeatherType), weatherT))
                            {
                                entry.AddError("Unexpected weather type " + weatherT.ToString() + " in parsing KickOffTableType Changing Weather");
                            }
                            matchState.AddWeatherChange(events.Count, weatherT);
                        }
                        else
                        {
                            throw new Exception("Malformed Changing Weather event, can't find RulesEventMeteo in MessageData");
                        }
                    }
                    break;
                case KickOffTableType.BrilliantCoaching:
                    KickOffClash(entry, child);
                    break;
                case KickOffTableType.ThrowARock:
                    KickOffClash(entry, child);
                    break;
                case KickOffTableType.PitchInvasion:
                    {
                        // Each child of EventResults is parsed as a separate invaded-player
                        // message. If any one of them throws, the rest are skipped and the
                        // kick-off entry is not appended.
                        foreach (XmlNode stringMessage in child["EventResults"].ChildNodes)
                        {
                            RulesEventPlayerInvaded(entry, stringMessage);
                        }
                    }
                    break;
                case KickOffTableType.Unknown:
                    // Unknown aborts the handler, so nothing is appended for this roll.
                    throw new Exception("Got unknown KickOff type in parser");
                case KickOffTableType.GetTheRef:
                    // These results need no nested data, and the entry is appended with just its
                    // dice and type.
                    break;
                case KickOffTableType.PerfectDefence:
                    break;
                case KickOffTableType.HighKick:
                    break;
                case KickOffTableType.QuickSnap:
                    break;
                case KickOffTableType.Blitz:
                    break;
                default:
                    // For any other sum, the nested message, when present, is only written to the
                    // log as an XML tree; the entry is still appended.
                    if (child["EventResults"] != null && child["EventResults"]["StringMessage"] != null && child["EventResults"]["StringMessage"]["MessageData"] != null)
                    {
                        XmlDocument messageDoc = XmlUtils.GetXmlDocFromString(child["EventResults"]["StringMessage"]["MessageData"].InnerText);
                        string result = "";
                        XmlUtils.GetXmlTreeString(ref result, messageDoc.DocumentElement, 0);
                        logger.Log(result);
                    }
                    break;
            }
            // Reached by every branch that does not throw, so each successful kick-off roll yields
            // exactly one entry.
            events.Add(entry);
        }
        /// <summary> Kick-off resulting in EventCancelled==1, MeteoCancelled==1, StadiumStructure="0,0,0,0,0,0,0". </summary>
        private void RulesEventKickOffEventCancelled(XmlNode child)
        {
            // StadiumStructure is kept as the raw text and is not split into numbers.
            EventKickOffEventCancelled entry = new EventKickOffEventCancelled(match);
            if (child["StadiumStructure"] != null)
            {
                entry.StadiumStructure = child["StadiumStructure"].InnerText;
            }
            if (child["EventCancelled"] != null)
            {
                entry.EventCancelled = int.Parse(child["EventCancelled"].InnerText);
            }
            if (child["MeteoCancelled"] != null)
            {
                entry.MeteoCancelled = int.Parse(child["MeteoCancelled"].InnerText);
            }
            events.Add(entry);
        }
        /// <summary> Parses a player affected by a Pitch Invasion kick-off event; stunned players get a stunned status. </summary>
        private void RulesEventPlayerInvaded(EventKickOffTable entry, XmlNode stringMessage)
        {
            // Uses the same nested-document layout as the clash messages, but here MessageData
            // sits directly under the given node.
            EventPlayerInvaded playerInvaded = new EventPlayerInvaded();
            XmlDocument messageDoc = XmlUtils.GetXmlDocFromString(stringMessage["MessageData"].InnerText);
            if (messageDoc["RulesEventPlayerInvaded"] != null)
            {
                XmlNode invaded = messageDoc["RulesEventPlayerInvaded"];
                if (invaded["PlayerId"] != null)
                {
                    playerInvaded.PlayerId = int.Parse(invaded["PlayerId"].InnerText);
                }
                if (invaded["Die"] != null)
                {
                    playerInvaded.Die = int.Parse(invaded["Die"].InnerText);
                }
                if (invaded["Stunned"] != null)
                {
                    playerInvaded.Stunned = int.Parse(invaded["Stunned"].InnerText);
                }
                playerInvaded.PlayerParser = match.GetPlayerParser(playerInvaded.PlayerId);
                // The Stunned status is keyed to the current count, which is the index the
                // kick-off entry takes once all invaded players have been read.
                if (playerInvaded.Stunned > 0)
                {
                    playerInvaded.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Stunned);
                }
                // Invaded players are kept inside the kick-off entry rather than appended as
                // separate entries.
                entry.PlayerInvadedEvents.Add(playerInvaded);
            }
            else
            {
                throw new Exception("Malformed Player Invaded event, can't find RulesEventPlayerInvaded in MessageData");
            }
        }

        /// <summary>
        /// Resolves the player leaving and the player arriving in a setup move. A coordinate below
        /// zero means off the pitch, where the Substitute id names the player; on the pitch the
        /// player is looked up by cell at the current event count.
        /// </summary>
        private void RulesEventSetUpAction(XmlNode child)
        {
            var entry = new EventSetup(match);
            // -1 stands for no substitute being given.
            int substitute = -1;
            if (child["Substitute"] != null)
            {
                substitute = int.Parse(child["Substitute"].InnerText);
            }
            if (child["PlayerPosition"] != null)
            {
                XmlNode fromNode = child["PlayerPosition"];
                if (fromNode["x"] != null)
                {
                    entry.FromPos.X = int.Parse(fromNode["x"].InnerText);
                }
                if (fromNode["y"] != null)
                {
                    entry.FromPos.Y = int.Parse(fromNode["y"].InnerText);
                }
                if ((entry.FromPos.X < 0 || entry.FromPos.Y < 0) && substitute >= 0)
                {
                    entry.FromPlayer = match.GetPlayerParser(substitute);
                }
                else if (entry.FromPos.X >= 0 && entry.FromPos.Y >= 0)
                {
                    entry.FromPlayer = match.GetPlayerFromPos(new Vec2i(entry.FromPos.X, entry.FromPos.Y), events.Count);
                    if (entry.FromPlayer == null)
                    {
                        // Every event so far is logged with its index and type before the
                        // exception is thrown.
                        int c = 0;
                        foreach (EventEntry ev in events)
                        {
                            logger.Error("Event " + c.ToString() + ": " + ev.Type.ToString());
                            c++;
                        }
                        throw new Exception("Can't find FromPlayer in pos " + entry.FromPos?.ToString() + ")");
                    }
                }
                else
                {
                    throw new Exception("Missing substitute attribute");
                }
            }
            else
            {
                throw new Exception("Got RulesEventSetUpAction without PlayerPosition at event " + events.Count.ToString() + ", don't really know what to do with that.");
            }
            if (child["NewPosition"] != null)
            {
                XmlNode toNode = child["NewPosition"];
                if (toNode["x"] != null)
                {
                    entry.ToPos.X = int.Parse(toNode["x"].InnerText);
                }
                if (toNode["y"] != null)
                {
                    entry.ToPos.Y = int.Parse(toNode["y"].InnerText);
                }
                if ((entry.ToPos.X < 0 || entry.ToPos.Y < 0) && substitute >= 0)
                {
                    entry.ToPlayer = match.GetPlayerParser(substitute);
                }
                else if (entry.ToPos.X >= 0 && entry.ToPos.Y >= 0)
                {
                    entry.ToPlayer = match.GetPlayerFromPos(new Vec2i(entry.ToPos.X, entry.ToPos.Y), events.Count);
                    // An empty destination cell is accepted for a plain move and leaves ToPlayer
                    // null, but it is not accepted together with a substitute.
                    if (entry.ToPlayer == null)
                    {
                        if (substitute >= 0)
                        {
                            throw new Exception("We have a sub when trying to move player to empty cell, this makes no sense!");
                        }
                        // This is fine actually, it's probably the setup phase, where players without net can be moved to a cell outside the field
                        // It's better to have this as normal set up event than "Sub"
                    }
                }
                else
                {
                    throw new Exception("Missing substitute attribute");
                }
            }
            else
            {
                throw new Exception("Got RulesEventSetUpAction without NewPosition at event " + events.Count.ToString() + ", don't really know what to do with that.");
            }
            // The entry is kept when at least one end of the move is on the pitch; a move with
            // both ends off the pitch appends nothing.
            if ((entry.FromPos.X >= 0 && entry.FromPos.Y >= 0) || (entry.ToPos.X >= 0 && entry.ToPos.Y >= 0))
            {
                events.Add(entry);
            }
        }
        private void RulesEventSpecialAction(XmlNode child)
        {
            EventSpecialAction entry = new EventSpecialAction(match);
            if (child["PlayerId"] != null)
            {
                entry.PlayerId = int.Parse(child["PlayerId"].InnerText);
            }
            if (child["ActionType"] != null)
            {
                entry.ActionType = int.Parse(child["ActionType"].InnerText);
            }
            // The player id is resolved to its parser before appending, so the entry carries the
            // parser alongside the raw action number.
            entry.PlayerParser = match.GetPlayerParser(entry.PlayerId);
            events.Add(entry);
        }
        private void RulesEventDumpOff(XmlNode child)
        {
            EventDumpOff entry = new EventDumpOff(match);
            if (child["PlayerId"] != null)
            {
                entry.PlayerId = int.Parse(child["PlayerId"].InnerText);
            }
            if (child["ConcernedTeam"] != null)
            {
                entry.ConcernedTeam = int.Parse(child["ConcernedTeam"].InnerText);
            }
            // The player id is resolved to its parser on the entry, while ConcernedTeam stays a
            // plain number.
            entry.PlayerParser = match.GetPlayerParser(entry.PlayerId);
            events.Add(entry);
        }
        private void RulesEventPenaltyShots(XmlNode child)
        {
            // Stores both penalty results as read. No score or other state change is recorded
            // here.
            EventPenaltyShots entry = new EventPenaltyShots(match);
            if (child["HostTeamResult"] != null)
            {
                entry.HostTeamResult = int.Parse(child["HostTeamResult"].InnerText);
            }
            if (child["GuestTeamResult"] != null)
            {
                entry.GuestTeamResult = int.Parse(child["GuestTeamResult"].InnerText);
            }
            events.Add(entry);
        }
    }
}
