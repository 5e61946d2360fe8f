/*
 * Turns one board-action XML node from a replay into an EventBoardAction and replays its effect
 * onto shared timeline state: player positions and statuses, ball position and possession, and
 * match weather. The shared events collection drives everything, and its current Count is both the
 * new entry's id and the time index for every state change recorded while it is handled. The entry
 * is appended only at the very end, so that index stays constant throughout one call. Parsing runs
 * first, then player lookups, then pendingDiceWithNoRequirement, then a per-action switch whose
 * exceptions become errors on the entry. Unless dropEntry was set, the entry is appended.
 */
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay.Types;
using BB2Replayer.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;

namespace BB2Replayer.Replay
{
    /// <summary>
    /// Keeps no per-event state of its own. Each RulesEventBoardAction call reads and writes the
    /// collaborators passed to the constructor. The one exception is pendingDiceWithNoRequirement,
    /// which persists across calls on the same instance.
    /// </summary>
    public class EventBoardActionParser
    {
        /// <summary>
        /// Created once per parser instance and never replaced, so whatever it tracks carries over
        /// from one board action to the next. Its CheckEntry is called for every entry before the
        /// action switch runs.
        /// </summary>
        private PendingDiceWithNoRequirement pendingDiceWithNoRequirement { get; } = new PendingDiceWithNoRequirement();

        /// <summary>
        /// Shared event list. Its Count is read many times per call as the new entry's EventId and
        /// as the time index passed to every Add*Event and GetPossession call.
        /// </summary>
        private ObservableCollection<EventEntry> events;
        private MatchParser match;
        private MatchState matchState;
        private Ball ball;
        /// <summary>
        /// Only stores the four collaborators. Every change made later while replaying actions goes
        /// through these objects, so the caller sees the updated player, ball and weather
        /// timelines.
        /// </summary>
        public EventBoardActionParser(ObservableCollection<EventEntry> events_, MatchParser match_, MatchState matchState_, Ball ball_)
        {
            events = events_;
            match = match_;
            matchState = matchState_;
            ball = ball_;
        }

        /// <summary>
        /// Requires at least one earlier event, because the entry is linked to events.Last() as its
        /// previous entry. The method is not reentrant-safe with respect to events: nothing else
        /// should append between its start and its final Add.
        /// </summary>
        public void RulesEventBoardAction(XmlNode child)
        {
            if (events.Count < 1)
            { throw new Exception("BoardAction as the first event? Really? Should at the very least be preceded by KickOffChoice (coin toss)"); }

            // EventId is events.Count, which is exactly the index the entry will occupy once
            // appended at the end of this method.
            EventBoardAction entry = new EventBoardAction(events.Count, events.Last(), match);

            // Only the KnockDown branch sets this. A dropped entry is never appended, but any
            // player or ball changes it already recorded remain in place.
            bool dropEntry = false;
            
            // Parse XML
            {
                // A missing element leaves the entry's default value. Present but non-numeric text
                // makes int.Parse throw, and the whole XML block sits outside the later try, so
                // such an exception leaves this method and nothing is appended.
                if (child["PlayerId"] != null)
                { entry.MatchPlayerId = int.Parse(child["PlayerId"].InnerText); }

                if (child["RequestType"] != null)
                { entry.RequestType = int.Parse(child["RequestType"].InnerText); }

                if (child["ActionType"] != null)
                {
                    int value = int.Parse(child["ActionType"].InnerText);
                    // The cast on the next line does not validate the value, so an unknown number
                    // is still stored. Later, in the action switch, it matches no case and changes
                    // no state; only this error is recorded.
                    if (!Enum.IsDefined(typeof(BoardActionType), value))
                    { entry.AddError("Unable to find matching BoardActionType for value " + value + " in event " + events.Count); }
                    entry.ActionType = (BoardActionType)value;
                }

                if (child["Order"] != null)
                {
                    XmlNode order = child["Order"];

                    // CellTo wraps its coordinates in a nested Cell element, while CellFrom holds
                    // x and y directly. Swapping the two lookups would silently leave coordinates
                    // at their defaults.
                    if (order["CellTo"] != null && order["CellTo"]["Cell"] != null)
                    {
                        XmlNode cell = order["CellTo"]["Cell"];
                        if (cell["x"] != null)
                        { entry.OrderTo.X = int.Parse(cell["x"].InnerText); }

                        if (cell["y"] != null)
                        { entry.OrderTo.Y = int.Parse(cell["y"].InnerText); }
                    }

                    if (order["CellFrom"] != null)
                    {
                        XmlNode cell = order["CellFrom"];
                        if (cell["x"] != null)
                        { entry.OrderFrom.X = int.Parse(cell["x"].InnerText); }

                        if (cell["y"] != null)
                        { entry.OrderFrom.Y = int.Parse(cell["y"].InnerText); }
                    }
                }

                if (child["Results"] != null)
                {
                    // Each child of Results becomes one BoardActionResult in document order. The
                    // action switch below processes results in that same order, which matters for
                    // push chains and status changes.
                    foreach (XmlNode result in child["Results"].ChildNodes)
                    {
                        BoardActionResult r = new BoardActionResult(entry);

                        if (result["IsOrderCompleted"] != null)
                        { r.IsOrderCompleted = int.Parse(result["IsOrderCompleted"].InnerText); }

                        if (result["Requirement"] != null)
                        { r.Requirement = int.Parse(result["Requirement"].InnerText); }

                        if (result["RequestType"] != null)
                        { r.RequestType = (ResultRequestType)int.Parse(result["RequestType"].InnerText); }
                        // The check runs whether or not the element was present, so a missing
                        // RequestType validates the default value instead.
                        if (!Enum.IsDefined(typeof(ResultRequestType), r.RequestType))
                        { entry.AddError("Unknown ResultRequestType " + r.RequestType); }

                        if (result["ResultType"] != null)
                        { r.ResultType = int.Parse(result["ResultType"].InnerText); }

                        if (result["RollStatus"] != null)
                        { r.RollStatus = (RollStatusType)int.Parse(result["RollStatus"].InnerText); }
                        // As with RequestType, an unknown RollStatus is kept through the cast and
                        // only flagged here.
                        if (!Enum.IsDefined(typeof(RollStatusType), r.RollStatus))
                        { entry.AddError("Unknown RollStatusType " + r.RollStatus); }

                        if (result["SubResultType"] != null)
                        { r.SubResultType = int.Parse(result["SubResultType"].InnerText); }

                        if (result["RollType"] != null)
                        { r.RollType = (RollType)int.Parse(result["RollType"].InnerText); }
                        // The message includes the parent's ActionType and EventId, both already
                        // set above, so this check must stay after the entry-level parsing.
                        if (!Enum.IsDefined(typeof(RollType), r.RollType))
                        { entry.AddError("Unknown RollType " + r.RollType + " in action " + r.Parent.ActionType + " event " + r.Parent.EventId); }

                        if (result["ListModifiers"] != null)
                        {
                            // Modifiers are appended in document order. A missing Cell, Skill,
                            // Value or Type leaves that field of the new DiceModifier at its
                            // default.
                            foreach (XmlNode modifierNode in result["ListModifiers"].ChildNodes)
                            {
                                DiceModifier modifier = new DiceModifier();

                                if (modifierNode["Cell"] != null)
                                {
                                    if (modifierNode["Cell"]["x"] != null)
                                    { modifier.Cell.X = int.Parse(modifierNode["Cell"]["x"].InnerText); }

                                    if (modifierNode["Cell"]["y"] != null)
                                    { modifier.Cell.Y = int.Parse(modifierNode["Cell"]["y"].InnerText); }
                                }

                                if (modifierNode["Skill"] != null)
                                { modifier.Skill = int.Parse(modifierNode["Skill"].InnerText); }

                                if (modifierNode["Value"] != null)
                                { modifier.Value = int.Parse(modifierNode["Value"].InnerText); }

                                if (modifierNode["Type"] != null)
                                {
                                    int value = int.Parse(modifierNode["Type"].InnerText);
                                    // The cast is stored before the validity check, so an unknown
                                    // modifier type is still kept on the result alongside the
                                    // error.
                                    modifier.Type = (DiceModifierType)value;
                                    if (!Enum.IsDefined(typeof(DiceModifierType), value))
                                    { entry.AddError("Unknown Dice Modifier Type: " + value); }
                                }

                                r.ListModifiers.Add(modifier);
                            }
                        }

                        if (result["CoachChoices"] != null)
                        {
                            XmlNode choice = result["CoachChoices"];

                            if (choice["ConcernedTeam"] != null)
                            { r.CoachChoices.ConcernedTeam = int.Parse(choice["ConcernedTeam"].InnerText); }

                            if (choice["Reroll"] != null)
                            {
                                r.CoachChoices.Reroll = int.Parse(choice["Reroll"].InnerText);
                            }

                            if (choice["ListDices"] != null)
                            { r.CoachChoices.ListDices = XmlUtils.ParseIntsFromString(match.Logger, choice["ListDices"].InnerText); }

                            if (choice["ListSkills"] != null)
                            {
                                // This enumerates the ListSkills node itself, which walks its
                                // child nodes just like ChildNodes does elsewhere.
                                foreach (XmlNode skillNode in choice["ListSkills"])
                                {
                                    SkillInfo newSkill = new SkillInfo();
                                    if (skillNode["SkillId"] != null)
                                    { newSkill.SkillId = (Database.Types.SkillType)int.Parse(skillNode["SkillId"].InnerText); }

                                    if (skillNode["PlayerId"] != null)
                                    { newSkill.PlayerId = int.Parse(skillNode["PlayerId"].InnerText); }

                                    r.CoachChoices.ListSkills.Add(newSkill);
                                }
                            }

                            if (choice["ListCells"] != null)
                            {
                                foreach (XmlNode cellNode in choice["ListCells"].ChildNodes)
                                {
                                    // A cell missing x or y keeps 0 for that coordinate, because
                                    // it starts at (0,0). FollowUp and PushBack outcomes use only
                                    // the first cell of this list.
                                    Vec2i cell = new Vec2i(0, 0);

                                    if (cellNode["x"] != null)
                                    { cell.X = int.Parse(cellNode["x"].InnerText); }

                                    if (cellNode["y"] != null)
                                    { cell.Y = int.Parse(cellNode["y"].InnerText); }

                                    r.CoachChoices.ListCells.Add(cell);
                                }
                            }
                        }

                        entry.results.Add(r);
                    }
                }
            }

            // When PlayerId is absent, the lookup uses the default MatchPlayerId. For the listed
            // action types a null parser is expected and passes silently. For any other type only
            // an error is recorded, and if the action branch later dereferences PlayerParser, the
            // outer catch turns that into a second error.
            entry.PlayerParser = match.GetPlayerParser(entry.MatchPlayerId);
            if (entry.PlayerParser == null)
            {
                switch (entry.ActionType)
                {
                    case BoardActionType.Bounce:
                    case BoardActionType.LightningBolt:
                    case BoardActionType.DodgeFromDivingTackle:
                    case BoardActionType.BombAdjacentHit:
                    case BoardActionType.BombDirectHit:
                    case BoardActionType.FireballHit:
                        break;
                    default:
                        entry.AddError("Could not get PlayerParser for RulesEventBoardAction type " + entry.ActionType);
                        break;
                }
            }

            // Looks up whoever stands on OrderFrom at this event index. Each lookup has its own
            // try, so a failure in one still lets the other run. A failure leaves that parser
            // unset and records an error.
            try
            { entry.PlayerFromParser = match.GetPlayerFromPos(entry.OrderFrom, events.Count); }
            catch (Exception e)
            { entry.AddError("Could not add PlayerFromParser in " + entry.ActionType + ": " + e.Message); }

            try
            { entry.PlayerToParser = match.GetPlayerFromPos(entry.OrderTo, events.Count); }
            catch (Exception e)
            { entry.AddError("Could not add PlayerToParser in " + entry.ActionType + ": " + e.Message); }

            try
            {

                // This call sits inside the try, so anything it throws becomes an error on the
                // entry. If it throws, the action switch is skipped for this entry.
                pendingDiceWithNoRequirement.CheckEntry(entry);

                // Action types with no case here are parsed and stored, but leave player, ball and
                // weather timelines unchanged.
                switch (entry.ActionType)
                {
                    case BoardActionType.Weather:
                        foreach (BoardActionResult result in entry.results)
                        {
                            // The weather is the value LuckParser.GetDiceSum returns for the
                            // result's dice, cast straight to WeatherType. An out-of-range sum is
                            // still recorded as a weather change, with an error added.
                            WeatherType parsedWeather = (WeatherType)LuckParser.GetDiceSum(result.CoachChoices.ListDices);
                            if (!Enum.IsDefined(typeof(WeatherType), parsedWeather))
                            { entry.AddError("Unexpected weather type " + parsedWeather + " in parsing BoardActionType.Weather"); }

                            // Each result adds its own weather change, all at the same event
                            // index.
                            matchState.AddWeatherChange(events.Count, parsedWeather);
                        }

                        break;


                    case BoardActionType.KickOff:
                    case BoardActionType.Bounce:
                        // Both kickoff and bounce place the ball on OrderTo and clear possession,
                        // leaving a loose ball at that cell.
                        ball.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                        ball.AddPossessionEvent(events.Count, null);
                        break;



                    case BoardActionType.Move:

                        foreach (BoardActionResult result in entry.results)
                        {
                            // A roll with a requirement but no dice borrows the first non-empty
                            // dice list from the previous entry's results. If the previous entry
                            // is not an EventBoardAction, the cast yields null and the foreach
                            // throws. The rethrown exception is then caught by the outer catch, so
                            // the remaining results of this entry are not processed.
                            if (result.Requirement > 0 && result.CoachChoices.ListDices.Count <= 0)
                            {
                                // Find closest dodge result in previous entry
                                try
                                {
                                    foreach (BoardActionResult result_ in (entry.PrevEntry as EventBoardAction).results)
                                    {
                                        if (result_.CoachChoices.ListDices.Count > 0)
                                        {
                                            result.CoachChoices.ListDices = result_.CoachChoices.ListDices;
                                            break;
                                        }
                                    }
                                }
                                catch (Exception e)
                                { throw new Exception("Tried to find dodge dice to match requirement in event " + events.Count + ", but failed, giving up: " + e.Message); }
                            }

                            // chaselogic decides whether the player, and the ball if carried,
                            // moves to OrderTo for this result. The checks run in order and the
                            // first match wins. Same from and to cells set Standing and still
                            // move, onto the same cell. UseSkill and BallAndChain results never
                            // move. A successful Dodge with a requirement, or a successful GFI,
                            // moves. Any other result with Requirement > 0 counts as failed and
                            // does not move. Example: a Dodge with Requirement 3 that
                            // IsD6RollSuccessful rejects skips the Dodge and GFI branches and
                            // lands on the failed branch. A result with Requirement 0 that matches
                            // nothing keeps true and moves.
                            bool chaselogic = true;

                            if (entry.OrderFrom == entry.OrderTo)
                            { entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Standing); }
                            else if (result.RequestType == ResultRequestType.UseSkill)
                            {
                                // Chaselogic has nothing to do with its RerollSource (as of my current understanding)
                                chaselogic = false;
                            }
                            else if (result.RollType == RollType.BallAndChain)
                            { chaselogic = false; }
                            else if (result.RollType == RollType.Dodge && result.Requirement > 0 && EventBoardAction.IsD6RollSuccessful(result))
                            { chaselogic = true; }
                            else if (result.RollType == RollType.GFI && EventBoardAction.IsD6RollSuccessful(result))
                            { chaselogic = true; }
                            else if (result.Requirement > 0) // Failed roll
                            {
                                chaselogic = false;
                            }

                            if (chaselogic == true)
                            {
                                ball.GetPossession(events.Count);
                                // The ball follows the player only if that player holds it at this
                                // event index. The ball's position is written before the player's,
                                // but both use the same index.
                                if (ball.GetPossession(events.Count) == entry.PlayerParser)
                                {
                                    ball.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                                }

                                entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                            }
                        }
                        break;



                    case BoardActionType.ActivatePlayer:
                        // A mismatch only records a warning. Both player and ball are then placed
                        // on OrderTo.
                        if (entry.OrderTo.X != entry.OrderFrom.X || entry.OrderTo.Y != entry.OrderFrom.Y)
                        { entry.AddError("WARNING: ActivatePlayer event with mismatch between from and to positions, this was not expected!"); }

                        ball.GetPossession(events.Count);
                        if (ball.GetPossession(events.Count) == entry.PlayerParser)
                        {
                            ball.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                        }

                        entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                        break;

                    case BoardActionType.Pass:
                        // Pass places the ball and the passer on OrderFrom. Possession is not
                        // changed here; later Catch or Bounce entries set it.
                        ball.AddPositionEvent(events.Count, entry.OrderFrom.X, entry.OrderFrom.Y);
                        entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderFrom.X, entry.OrderFrom.Y);
                        break;

                    case BoardActionType.Catch:
                        if (entry.OrderTo.X != entry.OrderFrom.X || entry.OrderTo.Y != entry.OrderFrom.Y)
                        { entry.AddError("WARNING: Catch event with mismatch between from and to positions, this was not expected!"); }
                        // The catcher is looked up again at OrderTo, outside the guarded lookups
                        // above, so a failure here is caught by the outer catch. In that case the
                        // possession and position updates that follow are skipped.
                        var catcher = match.GetPlayerFromPos(entry.OrderTo, events.Count);
                        ball.AddPossessionEvent(events.Count, catcher);
                        ball.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                        // Meanwhile the acting player is placed on OrderFrom, which normally
                        // equals OrderTo, as checked above.
                        entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderFrom.X, entry.OrderFrom.Y);
                        break;

                    case BoardActionType.PickUpBall:
                        // Only possession changes. The ball's and the player's positions stay as
                        // earlier events left them.
                        ball.AddPossessionEvent(events.Count, entry.PlayerParser);
                        break;

                    case BoardActionType.Foul:
                        // A Foul needs a real player, because the BlockPlayerInstance created
                        // below is what a following KnockDown entry inherits.
                        if (entry.PlayerParser == null)
                        { throw new Exception("Missing PlayerParser in " + entry.ActionType + " event!"); }

                        if (entry.BlockPlayerInstance != null)
                         { entry.AddError("Foul event already contained BlockPlayerInstance"); }
                        // A pre-existing instance is only reported, then replaced.
                        entry.BlockPlayerInstance = new BlockPlayerInstance(entry.PlayerParser, entry.ActionType);
                        break;

                    case BoardActionType.Blitz:
                    case BoardActionType.Block:
                    case BoardActionType.MultipleBlock:
                        if (entry.PlayerParser == null)
                        { throw new Exception("Missing PlayerParser in " + entry.ActionType + " event!"); }

                        if (entry.BlockPlayerInstance != null)
                        { entry.AddError("Block event already contained BlockPlayerInstance"); }
                        // Every Blitz, Block and MultipleBlock creates a fresh instance, which the
                        // KnockDown scan below copies by reference from the immediately preceding
                        // event.
                        entry.BlockPlayerInstance = new BlockPlayerInstance(entry.PlayerParser, entry.ActionType);

                        foreach (BoardActionResult result in entry.results)
                        {
                            // Walks back from the newest earlier event to the nearest
                            // ActivatePlayer board action and marks it as declaring a blitz. Any
                            // events in between, of other action or event types, are skipped. If
                            // none is found, nothing is marked. This runs once per result, so a
                            // blitz with several results marks the same entry repeatedly.
                            if (entry.ActionType == BoardActionType.Blitz)
                            {
                                // Handle blitz flag
                                for (int i = entry.EventId - 1; i >= 0; i--)
                                {
                                    if (events[i].Type == EventType.BoardAction)
                                    {
                                        EventBoardAction boardAction = events[i] as EventBoardAction;
                                        if (boardAction.ActionType == BoardActionType.ActivatePlayer)
                                        {
                                            boardAction.DeclaringBlitz = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            // A FollowUp outcome with ResultType 0 moves the attacker to the first
                            // listed cell, and the ball goes with them if they hold it. Other
                            // ResultType values leave the attacker in place.
                            if (result.RollType == RollType.FollowUp && result.RequestType == ResultRequestType.Outcome && result.ResultType == 0)
                            {
                                Vec2i followable = result.CoachChoices.ListCells.FirstOrDefault();
                                if (result.CoachChoices.ListCells.Count < 1)
                                { entry.AddError("No cells in coachchoices in " + entry.ActionType + ", rolltype " + result.RollType + ", RequestType " + result.RequestType); }
                                else
                                {
                                    entry.PlayerParser.AddPositionEvent(events.Count, followable.X, followable.Y);
                                    if (ball.GetPossession(events.Count) == entry.PlayerParser)
                                    { ball.AddPositionEvent(events.Count, followable.X, followable.Y); }
                                }
                            }

                            if (result.RollType == RollType.PushBack && result.RequestType == ResultRequestType.Outcome)
                            {
                                // Pushes form a chain stored on the parent entry, which is this
                                // same entry. The first push starts at OrderTo with
                                // PlayerToParser. Each later push starts at the previous push's
                                // ToCell and moves whoever was found standing there. Nothing moves
                                // until a push lands on an empty cell.
                                Vec2i pushable = result.CoachChoices.ListCells.FirstOrDefault();
                                if (result.CoachChoices.ListCells.Count < 1)
                                { entry.AddError("No cells in coachchoices in " + entry.ActionType + ", rolltype " + result.RollType + ", RequestType " + result.RequestType); }
                                else
                                {
                                    PushbackEntry pushblock = new PushbackEntry();
                                    var pushes = result.Parent.pushes;
                                    if (pushes.Any())
                                    {
                                        if (pushes.Last().TargetPlayer == null)
                                        { result.Parent.AddError("Previous push target is empty!"); }

                                        pushblock.FromCell = pushes.Last().ToCell;
                                        pushblock.PushedPlayer = pushes.Last().TargetPlayer;
                                    }
                                    else
                                    {
                                        pushblock.FromCell = result.Parent.OrderTo;
                                        pushblock.PushedPlayer = result.Parent.PlayerToParser;
                                    }

                                    // The destination is the first cell the coach chose.
                                    pushblock.ToCell = pushable;

                                    // TargetPlayer is the occupant of the destination at this
                                    // event index. Null means the cell is free and the chain is
                                    // complete.
                                    pushblock.TargetPlayer = match.GetPlayerFromPos(pushblock.ToCell, events.Count);

                                    pushes.Add(pushblock);
                                    result.Push = pushblock;

                                    // Only now is every push in the chain applied, each pushed
                                    // player being moved to its ToCell. Example: B is pushed from
                                    // (5,5) to (6,5), where C stands, so nothing moves yet. The
                                    // next result pushes C from (6,5) to (7,5), which is empty, so
                                    // B moves to (6,5) and C to (7,5).
                                    if (pushblock.TargetPlayer == null)
                                    {
                                        foreach (PushbackEntry push in pushes)
                                        {
                                            push.PushedPlayer.AddPositionEvent(events.Count, push.ToCell);

                                            // Possession is checked per pushed player, so
                                            // whichever player in the chain carries the ball takes
                                            // it along to their new cell.
                                            if (ball.GetPossession(events.Count) == push.PushedPlayer)
                                            { ball.AddPositionEvent(events.Count, push.ToCell); }
                                        }
                                    }
                                }
                            }


                            // Handle bothdown
                            if (result.RollType == RollType.BothDownBlock && result.SubResultType == 68)
                            {
                                // Only when SubResultType equals 68 are both the from and to
                                // players set Prone. If either lookup failed earlier, the null
                                // dereference lands in the outer catch.
                                entry.PlayerFromParser.AddStatusEvent(events.Count, PlayerStatus.Prone);
                                entry.PlayerToParser.AddStatusEvent(events.Count, PlayerStatus.Prone);
                            }

                            if (result.RollType == RollType.JumpUpBlock)
                            {
                                // Success, as judged by EventBoardAction.IsD6RollSuccessful,
                                // leaves the acting player Standing; failure leaves them Prone.
                                if (EventBoardAction.IsD6RollSuccessful(result))
                                { entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Standing); }
                                else
                                { entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Prone); }
                            }
                        }

                        break;

                    case BoardActionType.KnockDown:
                        {

                            // Go through previous events and find a viable BP instance
                            bool foundBPInstance = false;
                            // Every branch below sets foundBPInstance, so in practice only the
                            // newest earlier event is examined. The breaks inside the inner switch
                            // leave only that switch; the continue then re-tests the loop
                            // condition, which ends the loop.
                            for (int prev = events.Count - 1; prev >= 0 && !foundBPInstance; --prev)
                            {
                                EventEntry prevEv = events[prev];

                                // Only allowed to look back 1 tick
                                if (prevEv.Type == EventType.KickOffTable)
                                {
                                    // Assume kickoff to the sideline, can't block anyway
                                    entry.BlockPlayerInstance = null;
                                    // The break here ends the loop directly, and the flag is set
                                    // as well.
                                    foundBPInstance = true;
                                    break;
                                }
                                else if (prevEv.Type == EventType.BoardAction)
                                {
                                    EventBoardAction prevEvBE = prevEv as EventBoardAction;

                                    switch (prevEvBE.ActionType)
                                    {
                                        case BoardActionType.KnockDown:
                                            {
                                                // Consecutive KnockDowns share one instance: each
                                                // inherits the reference held by the KnockDown
                                                // before it.
                                                entry.BlockPlayerInstance = prevEvBE.BlockPlayerInstance;
                                                foundBPInstance = true;
                                                break;
                                            }
                                        case BoardActionType.Blitz:
                                        case BoardActionType.Block:
                                        case BoardActionType.Foul:
                                        case BoardActionType.MultipleBlock:
                                            {
                                                // A block-type predecessor must carry an instance.
                                                // The throw is caught by the outer catch, so the
                                                // position and status updates below are skipped for
                                                // this entry.
                                                if (prevEvBE.BlockPlayerInstance == null)
                                                { throw new Exception("Found previous entry " + prevEvBE.ActionType + " " + prevEvBE.EventId + " without valid block player!"); }
                                                entry.BlockPlayerInstance = prevEvBE.BlockPlayerInstance;
                                                foundBPInstance = true;
                                                break;
                                            }
                                        case BoardActionType.Bounce:
                                        case BoardActionType.Move:
                                        case BoardActionType.RightStuffLanding:
                                        case BoardActionType.Pass:
                                        case BoardActionType.Shadowing:
                                        case BoardActionType.Stab:
                                        case BoardActionType.HandOff:
                                        case BoardActionType.Leap:
                                        case BoardActionType.PassBlock:
                                        case BoardActionType.FireballHit:
                                        case BoardActionType.LightningBolt:
                                        case BoardActionType.RightStuffLandingOnAnotherPlayer:
                                        case BoardActionType.DodgeFromDivingTackle:
                                        case BoardActionType.Feed:
                                        case BoardActionType.BombDirectHit:
                                        case BoardActionType.BombAdjacentHit:
                                            {
                                                // For these non-blocking predecessors, the knockdown
                                                // has no block player.
                                                entry.BlockPlayerInstance = null;
                                                foundBPInstance = true;
                                                break;
                                            }
                                        default:
                                            {
                                                entry.AddError("Unexpected BoardActionType " + prevEvBE.ActionType + " previous to KnockDown while scanning for block player");
                                                foundBPInstance = true;
                                                break;
                                            }
                                    }
                                    
                                    continue;
                                }

                                // Reached only for non-board events other than KickOffTable. The
                                // error is recorded and the scan stops, leaving
                                // BlockPlayerInstance unchanged.
                                entry.AddError("Unexpected event type " + prevEv.Type + " found while digging for last block player");
                                foundBPInstance = true;
                            }

                            // The knocked-down player is placed on OrderFrom before any status
                            // changes.
                            entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderFrom.X, entry.OrderFrom.Y);

                            foreach (BoardActionResult result in entry.results)
                            {
                                // Handle Injuries
                                if (result.RollType == RollType.ArmourBreak ||
                                    result.RollType == RollType.Injury)
                                {
                                    // An armour or injury result with no dice marks the whole
                                    // entry to be dropped and stops processing further results.
                                    // Status changes from earlier results in this loop remain
                                    // recorded.
                                    if (result.CoachChoices.ListDices.Count <= 0)
                                    {
                                        // BB2-29 may have removed the damage roll, so let EventInjuryBE.ApplyInjury() 
                                        // fix the information and remove this entry
                                        dropEntry = true;
                                        break;
                                    }
                                }

                                // Statuses are added in result order at the same event index:
                                // ArmourBreak sets Prone and Injury sets Stunned.
                                switch (result.RollType)
                                {
                                    case RollType.ArmourBreak:
                                        {
                                            entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Prone);
                                            break;
                                        }
                                    case RollType.Injury:
                                        {
                                            entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Stunned);
                                            break;
                                        }
                                    case RollType.SpikedArmour:
                                    case RollType.SpikedInjury:
                                        {
                                            // Spiked armor/injury is just another way to trigger casualty rolls,
                                            // nothing else should change here
                                            foreach (var sI in result.CoachChoices.ListSkills)
                                            {
                                                // Every listed skill entry with PilingOn puts its
                                                // own player Prone. If GetPlayerParser returns null
                                                // for that id, the resulting exception ends up in
                                                // the outer catch.
                                                if (sI.SkillId == Database.Types.SkillType.PilingOn)
                                                { match.GetPlayerParser(sI.PlayerId).AddStatusEvent(events.Count, PlayerStatus.Prone); }
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                        break;

                    case BoardActionType.MovePlayerUnderBall:
                        // Only the acting player moves. The ball is not repositioned here.
                        entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                        break;

                    case BoardActionType.NegaTrait:
                        // The player is placed on OrderFrom, then each result is evaluated against
                        // the status at this event index.
                        entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderFrom.X, entry.OrderFrom.Y);

                        foreach (BoardActionResult result in entry.results)
                        {
                            PlayerStatus status = entry.PlayerParser.GetStatus(events.Count);

                            switch (result.RollType)
                            {
                                case RollType.BoneHead:
                                case RollType.ReallyStupid:
                                    {
                                        // On success, a Stupid player goes back to Standing. On
                                        // failure, only a Standing player becomes Stupid, so Prone
                                        // or Stunned players are left untouched. Because each
                                        // result reads the status afresh, a later result sees the
                                        // status an earlier one just added.
                                        if (EventBoardAction.IsD6RollSuccessful(result)) // Successful roll
                                        {
                                            if (status == PlayerStatus.Stupid)
                                            { entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Standing); }
                                        }
                                        else
                                        {
                                            if (entry.PlayerParser.GetStatus(events.Count) == PlayerStatus.Standing)
                                            { entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Stupid); }
                                        }

                                        break;
                                    }
                                case RollType.WildAnimal:
                                case RollType.Loner:
                                case RollType.TakeRoot:
                                case RollType.Pro:
                                case RollType.BloodLust:
                                    // These traits are accepted but change nothing on the
                                    // timeline.
                                    break;
                                default:
                                    entry.AddError("Unsure how to treat NegaTrait RollType: " + result.RollType);
                                    // Colours the entry using the running App's theme. If
                                    // Application.Current is not an App, the cast yields null and
                                    // the outer catch records a second error.
                                    entry.FontColor = (Application.Current as App).Settings.Theme.Fail;
                                    break;
                            }
                        }
                        break;
                    case BoardActionType.HypnoticGaze:
                        foreach (BoardActionResult result in entry.results)
                        {
                            // If reroll was used, gaze failed
                            if (result.CoachChoices.Reroll < 1)
                            {
                                // Only results with Reroll below 1 and a roll that
                                // IsD6RollSuccessful accepts make the gazed player Stupid. When
                                // the target is unknown, the break leaves the results loop, so
                                // later results are not examined.
                                if (EventBoardAction.IsD6RollSuccessful(result))
                                {
                                    if (entry.PlayerToParser == null)
                                    {
                                        entry.AddError("HypnoticGaze event at " + events.Count + " doesn't have PlayerToParser!");
                                        break;
                                    }
                                    entry.PlayerToParser.AddStatusEvent(events.Count, PlayerStatus.Stupid);
                                }
                            }
                        }

                        break;
                    case BoardActionType.StunnedToProne:
                        // Sets the status unconditionally, whatever status the player currently
                        // has.
                        entry.PlayerParser.AddStatusEvent(events.Count, PlayerStatus.Prone);
                        break;
                    case BoardActionType.RightStuffLanding:
                        // The landing player is moved to OrderTo. The ball is not touched here.
                        entry.PlayerParser.AddPositionEvent(events.Count, entry.OrderTo.X, entry.OrderTo.Y);
                        break;

                }
            }
            catch (Exception e)
            { entry.AddError("Unexpected error parsing RulesEventBoardAction type " + entry.ActionType + ": " + e.Message); }


            // A dropped entry leaves events.Count unchanged, so the next board action reuses the
            // same index for its EventId and for its state changes.
            if (!dropEntry)
            { events.Add(entry); }
        }

        
    }
}
