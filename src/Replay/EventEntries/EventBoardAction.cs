/*
 * Turns one board action from a replay into readable text lines and error lines for its event.
 * UpdateText dispatches on ActionType. Bounces, number-of-fans and bomb re-throws are rendered
 * directly, and every other action sends each stored result through UpdateResult, which picks a
 * sentence from the action, roll type, request type and result codes. The static helpers format
 * dice, re-roll status, injury and casualty outcomes, resolve which player used a skill from a
 * chosen cell, and apply the same pass/fail rules as the roll string without formatting. Rendering
 * a number-of-fans action also writes the FAME value into the winning team's parser, so UpdateText
 * changes match state as well as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BB2Replayer.Database.Types;
using BB2Replayer.Replay.Types;
using BB2Replayer.Utils;

namespace BB2Replayer.Replay.EventEntries
{
    /// <summary>
    /// One board action event and the results attached to it. Text comes from UpdateText, which
    /// reads ActionType, the Order cells, the player parsers and the results list, so these should
    /// be filled before it is called.
    /// </summary>
    public class EventBoardAction : EventEntry
    {
        /// <summary>
        /// The entry passed as prev to the constructor, kept as-is.
        /// </summary>
        public EventEntry PrevEntry { get; set; } = null;
        /// <summary>
        /// Parser of the acting player. UpdateResult falls back to UNKNOWN when it is null, but the
        /// BombReThrow line in UpdateText reads its Player directly, so that path needs it set.
        /// </summary>
        public PlayerParser PlayerParser { get; set; } = null;
        /// <summary>
        /// Parser of the player an action comes from. It is read as namefrom in UpdateResult, with
        /// the same UNKNOWN fallback.
        /// </summary>
        public PlayerParser PlayerFromParser { get; set; } = null;
        /// <summary>
        /// Parser of the target player. UpdateResult guards it against null, but the non-ChooseCell
        /// touchback line in UpdateText does not, so a touchback result needs it set.
        /// </summary>
        public PlayerParser PlayerToParser { get; set; } = null;
        public BlockPlayerInstance BlockPlayerInstance { get; set; } = null;
        public int MatchPlayerId { get; set; }
        /// <summary>
        /// In this class it is only read in the error line for an unknown ActionType.
        /// </summary>
        public int RequestType { get; set; }
        /// <summary>
        /// Defaults to the enum's zero value until set. Every branch in UpdateText and UpdateResult
        /// is chosen from this value.
        /// </summary>
        public BoardActionType ActionType { get; set; } = 0;
        /// <summary>
        /// Only read by the ActivatePlayer wording, where it turns "activated" into "declares
        /// Blitz!".
        /// </summary>
        public bool DeclaringBlitz { get; set; } = false;
        /// <summary>
        /// Destination cell, starting at (0,0). With OrderFrom it forms the "from (x) to (y)" parts
        /// of the text, and in Move an equal pair is read as standing up in place.
        /// </summary>
        public Vec2i OrderTo = new Vec2i(0,0);
        public Vec2i OrderFrom = new Vec2i(0, 0);
        /// <summary>
        /// Results of this action in list order. UpdateText renders them in that order and may add
        /// more than one line per result, so the order of the list is the order of the log.
        /// </summary>
        public List<BoardActionResult> results = new List<BoardActionResult>();
        public List<PushbackEntry> pushes = new List<PushbackEntry>();

        /// <summary>
        /// Base constructor gets the match. The event id and previous entry are stored, and Type is
        /// fixed to BoardAction so this entry can be told apart from other EventEntry kinds.
        /// </summary>
        public EventBoardAction(int _EventId, EventEntry prev, MatchParser match) : base(match)
        {
            EventId = _EventId;
            PrevEntry = prev;
            Type = EventType.BoardAction;
        }

        /// <summary>
        /// Three action types are rendered here without UpdateResult: Bounce, NumberOfFans and
        /// BombReThrow. Every other type goes result by result through UpdateResult, so its own
        /// BombReThrow and NumberOfFans cases cannot be reached from this method.
        /// </summary>
        public override void UpdateText()
        {
            switch (ActionType)
            {
                case BoardActionType.Bounce:
                    // A bounce without results still gets one plain bounce line built from the two
                    // Order cells, instead of the per-result wording below.
                    if (results.Count == 0)
                    {
                        AddLine("Ball bounces from (" + OrderFrom + ") to (" + OrderTo + ")");
                        break;
                    }
                    // Each result adds its own line, so a bounce with several results repeats the
                    // same from/to cells, with the wording taken from each result's RollType.
                    foreach(BoardActionResult res in results)
                    {
                        switch (res.RollType)
                        {
                            case RollType.Scatter:
                                AddLine("Ball scatters from (" + OrderFrom + ") to (" + OrderTo + ")");
                                break;
                            case RollType.GentleGustOfWind:
                                AddLine(res.RollType.GetLabel() + " scatters the ball from (" + OrderFrom + ") to (" + OrderTo + ")");
                                break;
                            case RollType.ThrowIn:
                                AddLine("Throw-in from (" + OrderFrom + ") to (" + OrderTo + ")");
                                break;
                            case RollType.Touchback:
                                // A ChooseCell request gets a bare "Touchback!". Any other request
                                // type names the receiving player through PlayerToParser.
                                if (res.RequestType == ResultRequestType.ChooseCell)
                                {
                                    AddLine("Touchback!");
                                }else
                                {
                                    AddLine("Touchback given to " + PlayerToParser.Player.Name);
                                }
                                break;
                            default:
                                // Unknown roll types are logged as errors on this entry and the
                                // loop goes on with the next result.
                                AddError("Unexpected RollType " + res.RollType.ToString() + " for " + ActionType.ToString());
                                break;
                        }
                    }
                    break;
                case BoardActionType.NumberOfFans:
                    // The gate comparison needs exactly one result per team, index 0 for team 0
                    // and index 1 for team 1. Any other count throws, and the exception leaves
                    // UpdateText.
                    if(results.Count != 2)
                    {
                        throw new Exception("Not exactly 2 results in Number of Fans action!");
                    }
                    // Each gate value is the team's dice sum plus its Popularity. For example dice
                    // summing to 7 with Popularity 3 give 10.
                    int[] gateRoll = new int[2]
                    {
                        LuckParser.GetDiceSum(results[0].CoachChoices.ListDices) + MatchParser.GetTeamParser(0).Popularity,
                        LuckParser.GetDiceSum(results[1].CoachChoices.ListDices) + MatchParser.GetTeamParser(1).Popularity
                    };

                    // On a tie no FAME is written, so whatever value the team parsers held before
                    // stays in place.
                    if(gateRoll[0] == gateRoll[1])
                    {
                        AddLine("F.A.M.E: No team has an advantage");
                    }else{
                        // Index of the team with the higher gate; gateRoll[(higherRoll + 1) % 2]
                        // is then the other team.
                        int higherRoll = gateRoll[0] > gateRoll[1] ? 0 : 1;
                        int fameVal = 1;
                        // The bonus doubles when the winner has at least twice the loser's gate.
                        // For example 12 against 6 passes (12 >= 12) and gives +2, while 11
                        // against 6 gives +1.
                        if(gateRoll[higherRoll] >= gateRoll[(higherRoll + 1) % 2]*2)
                        {
                            fameVal = 2;
                        }

                        AddLine("F.A.M.E: " + MatchParser.GetTeamName(higherRoll) + " receives a +" + fameVal + " modifier");
                        // Side effect: rendering the text stores the winner's FAME on its team
                        // parser. Only the winner is written; the loser's value is left as it was.
                        MatchParser.GetTeamParser(higherRoll).FAME = fameVal;
                    }
                    AddLine("To determine how many fans turn up to support your team, roll 2D6 and add your Fan Factor to the total. If the roll for the gate means that your team is being supported by an equal number or fewer fans than the opposition, then your FAME for the match is zero. If you have more fans attending the match than your opponent, your FAME is +1 for the match. In the exceptional case that your team has drawn in twice as many or more fans than your opponent, your FAME for the match will be +2 instead. Number of fans: ");
                    // Per-team breakdown lines show the total, then the dice string plus
                    // Popularity, for example "10  (dice+3)".
                    AddLine(MatchParser.GetTeamName(0) + ": " + gateRoll[0] + "  (" + LuckParser.GetDiceString(results[0].CoachChoices.ListDices) + "+" + MatchParser.GetTeamParser(0).Popularity + ")");
                    AddLine(MatchParser.GetTeamName(1) + ": " + gateRoll[1] + "  (" + LuckParser.GetDiceString(results[1].CoachChoices.ListDices) + "+" + MatchParser.GetTeamParser(1).Popularity + ")");
                    break;
                case BoardActionType.BombReThrow:
                    // Without results the bomb is only announced as ticking. With any results a
                    // single line is written, however many results there are.
                    if(results.Count <= 0)
                    {
                        AddLine("Bomb is ticking...");
                        break;
                    }
                    AddLine(PlayerParser.Player.Name + " needs to throw the bomb away again!");
                    break;
                default:
                    // Any other action with an empty results list gets one error line and no other
                    // text.
                    if (results.Count < 1)
                    {
                        AddError("EventBoardAction unexpectedly without results! ActionType " + ActionType.ToString());
                        break;
                    }
                    // Each result is rendered on its own, so one event can produce many lines, for
                    // example a block followed by pushback and follow-up results.
                    foreach (BoardActionResult res in results)
                    {
                        UpdateResult(res);
                    }
                    break;
            }
        }

        /// <summary>
        /// Renders one result of this action. The player and team names are resolved once up front
        /// with fallback text, then ActionType and, inside many cases, the result's RollType,
        /// RequestType, ResultType or SubResultType pick the sentence. Unexpected combinations
        /// become error lines instead of exceptions, except where a needed cell list is empty.
        /// </summary>
        private void UpdateResult(BoardActionResult res)
        {
            // Null parsers give the literal UNKNOWN, so most sentences still render when a player
            // is not known.
            string name = PlayerParser == null ? "UNKNOWN" : PlayerParser.Player.Name;
            string namefrom = PlayerFromParser == null ? "UNKNOWN" : PlayerFromParser.Player.Name;
            string nameto = PlayerToParser == null ? "UNKNOWN" : PlayerToParser.Player.Name;
            // The team name comes from ActiveTeam, which is the acting team for fireball and
            // lightning bolt lines.
            string teamname = MatchParser == null ? "UNKNOWN TEAM" : MatchParser.GetTeamName(ActiveTeam);
            switch (ActionType)
            {
                case BoardActionType.AlwaysHungrySquirmFree:
                    AddLine(nameto + " tries to squirm free from " + namefrom + ": " + GetD6RollString(res) + GetRerollString(res));
                    break;
                case BoardActionType.BombDirectHit:
                    AddLine("Bomb hits " + nameto + " directly!");
                    break;
                case BoardActionType.BombAdjacentHit:
                    AddLine("Bomb can hit " + nameto + ": " + GetD6RollString(res));
                    break;
                case BoardActionType.BombCatch:
                    AddLine(name + " attempts to catch the bomb at (" + OrderTo + "): " + GetD6RollString(res) + GetRerollString(res));
                    break;
                case BoardActionType.Catch:
                    AddLine(name + " attempts catch at (" + OrderTo + "): " + GetD6RollString(res) + GetRerollString(res));
                    break;
                case BoardActionType.Fireball:
                    AddLine(teamname + " throws a fireball at (" + OrderTo + ")!");
                    break;
                case BoardActionType.FireballHit:
                    AddLine("Fireball can hit " + nameto + ": " + GetD6RollString(res));
                    break;
                case BoardActionType.HypnoticGaze:
                    AddLine(name + " uses Hypnotic Gaze on " + nameto + ": " + GetD6RollString(res) + GetRerollString(res));
                    break;
                case BoardActionType.HandOff:
                    // A HandOff result with a requirement is a roll. Only Animosity is expected,
                    // and any other roll type is an error. A result without a requirement is the
                    // hand-off itself.
                    if (res.Requirement > 0)
                    {
                        if(res.RollType == RollType.Animosity)
                        {
                            AddLine(name + " " + res.RollType.ToString() + " check: " + GetD6RollString(res) + GetRerollString(res));
                        }
                        else
                        {
                            AddError("Unexpected RollType " + res.RollType.ToString() + " for " + ActionType.ToString());
                        }
                    }
                    else
                    {
                        AddLine(namefrom + " hands the ball off to " + nameto);
                    }
                    break;
                case BoardActionType.KickOff:
                    AddLine("Kickoff by " + name + " at (" + OrderFrom + ") to cell (" + OrderTo + ")");
                    break;
                case BoardActionType.KORecovery:
                    AddLine(name + " tries to recover from KO: " + GetD6RollString(res));
                    break;
                case BoardActionType.Leap:
                    AddLine(name + " attempts leap from (" + OrderFrom + ") to (" + OrderTo + "): " + GetD6RollString(res) + GetRerollString(res));
                    break;
                case BoardActionType.LightningBolt:
                    AddLine(teamname + " throws a Lightning Bolt at " + nameto + "! " + GetD6RollString(res));
                    break;
                case BoardActionType.MovePlayerUnderBall:
                    AddLine("Moving " + name  + " under the ball at (" + OrderTo + ")");
                    break;
                case BoardActionType.PickUpBall:
                    AddLine(name + " attempts to pick up ball: " + GetD6RollString(res) + GetRerollString(res));
                    break;
                case BoardActionType.RightStuffLanding:
                    AddLine(name + " with Right Stuff tries to land safely: " + GetD6RollString(res) + GetRerollString(res));
                    break;
                case BoardActionType.RightStuffLandingOnAnotherPlayer:
                    // The landing cell is read from the result's parent entry, not from this
                    // entry's own OrderTo.
                    AddLine(name + " with Right Stuff lands on another player and scatters to (" + res.Parent.OrderTo + ")!");
                    break;
                case BoardActionType.StunnedToProne:
                    AddLine(name + " changes from Stunned to Prone");
                    break;
                case BoardActionType.SwelteringHeat:
                    AddLine("Sweltering Heat check for " + name + ": " + GetD6RollString(res));
                    break;
                case BoardActionType.TouchDown:
                    AddLine(name + " scores a TouchDown at (" + OrderTo + ")");
                    break;
                case BoardActionType.Weather:
                    // No dice means weather is not in play for this match.
                    if (res.CoachChoices.ListDices.Count > 0)
                    {
                        // The weather is the WeatherType whose numeric value equals the dice sum
                        // of this result. For example dice of 3 and 4 give value 7. The dice
                        // string shown after the label is taken from the first result.
                        WeatherType weather = (WeatherType)LuckParser.GetDiceSum(res.CoachChoices.ListDices);
                        AddLine("Weather: " + weather.GetLabel() + " (" + LuckParser.GetDiceString(results[0].CoachChoices.ListDices) + ")");
                    }else
                    {
                        AddLine("Weather disabled");
                    }
                    break;
                case BoardActionType.BombScatter:
                    // Each scatter cell is appended in order, so the text follows the bomb's path.
                    // An empty list leaves only the starting cell.
                    string scatters = "";
                    foreach(Vec2i scatteredTo in res.CoachChoices.ListCells)
                    {
                        scatters += " to (" + scatteredTo + ")";
                    }
                    AddLine("Bomb scatters from (" + OrderFrom + ")" + scatters);
                    break;
                case BoardActionType.BallAndChain:
                    switch (res.RollType)
                    {
                        case RollType.BallAndChain:
                            AddLine(name + " is choosing Ball & Chain direction");
                            break;
                        case RollType.GFI:
                            AddLine(name + " rolls for GFI: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        default:
                            AddError("Unexpected rolltype " + res.RollType.ToString() + " for " + ActionType.ToString());
                            break;
                    }
                    break;
                case BoardActionType.Shadowing:
                    switch (res.RollType)
                    {
                        case RollType.None:
                            AddLine("Shadowing not used");
                            break;
                        case RollType.Shadowing:
                            // For a Shadowing roll the request type tells the stage: ChooseCell is
                            // the opponent deciding, ChooseWhetherToReroll with ResultType 2 means
                            // it was used, and Outcome with a requirement and dice is the escape
                            // roll.
                            switch (res.RequestType)
                            {
                                case ResultRequestType.ChooseCell:
                                    if(res.CoachChoices.ListCells.Count > 0)
                                    {
                                        // The chosen cell is turned into a player at the parent
                                        // event's id, so the lookup uses the board as it was at
                                        // that event. The parser is used without a null check.
                                        PlayerParser otherClose = MatchParser.GetPlayerFromPos(res.CoachChoices.ListCells[0], res.Parent.EventId);
                                        AddLine(otherClose.Player.Name + " decides if he wants to use shadowing");
                                    }else
                                    {
                                        AddError("Shadowing request 3 no coachchoice player, rolltype " + res.RollType.ToString() + ", requirement " + res.Requirement + ", resulttype " + res.ResultType + ", requesttype " + res.RequestType.ToString());
                                    }
                                    
                                    break;
                                case ResultRequestType.ChooseWhetherToReroll:
                                    // Only ResultType 2 is reported as used. Other values at this
                                    // stage are logged with the result's codes.
                                    if(res.ResultType == 2)
                                    {
                                        AddLine("Shadowing used");
                                    }
                                    else
                                    {
                                        AddError("Shadowing request 1 no coachchoice player, rolltype " + res.RollType.ToString() + ", requirement " + res.Requirement + ", resulttype " + res.ResultType + ", requesttype " + res.RequestType.ToString());
                                    }
                                    
                                    break;
                                case ResultRequestType.Outcome:
                                    // The escape roll is only reported when there is both a
                                    // requirement and at least one die. Otherwise the codes are
                                    // logged as an error.
                                    if(res.Requirement > 0 && res.CoachChoices.ListDices.Count > 0)
                                    {
                                        AddLine(name + " tries to avoid Shadowing player: " + GetD6RollString(res) + GetRerollString(res));
                                    }
                                    else
                                    {
                                        AddError("Shadowing request 0 no coachchoice player, rolltype " + res.RollType.ToString() + ", requirement " + res.Requirement + ", resulttype " + res.ResultType + ", requesttype " + res.RequestType.ToString());
                                    }
                                    
                                    break;
                                default:
                                    AddError(name + " something shadowing rolltype " + res.RollType.ToString() + ", requirement " + res.Requirement + ", resulttype " + res.ResultType + ", requesttype " + res.RequestType.ToString());
                                    // A null or empty ListCells leaves the cell blank.
                                    AddError(" playerFrom " + namefrom + ", playerTo " + nameto + ", coach choice cell " + res.CoachChoices.ListCells?.FirstOrDefault());
                                    break;
                            }
                            break;
                        default:
                            AddError("Shadowing action with unexpected rolltype " + res.RollType.ToString());
                            // An unexpected roll type is logged and then handled by the Shadowing
                            // branch above, so it still gets its request-type wording or error.
                            goto case RollType.Shadowing;
                    }
                    break;
                case BoardActionType.Move:
                case BoardActionType.PassBlock:
                    // PassBlock adds one line naming the action and then shares all of the Move
                    // wording below.
                    if(ActionType == BoardActionType.PassBlock)
                    {
                        AddLine(name + " moves with " + ActionType.GetLabel());
                    }
                    // A positive requirement means a dice roll was made. The RollType names which
                    // one, and each branch adds the target, dice and re-roll text.
                    if (res.Requirement > 0)
                    {
                        switch (res.RollType)
                        {
                            case RollType.Dodge:
                                AddLine(name + " attempts dodge from (" + OrderFrom + ") to (" + OrderTo + "): " + GetD6RollString(res) + GetRerollString(res));
                                break;
                            case RollType.GFI:
                                AddLine(name + " attempts GFI from (" + OrderFrom + ") to (" + OrderTo + "): " + GetD6RollString(res) + GetRerollString(res));
                                break;
                            case RollType.StandUpWithLowMA:
                                AddLine(name + " is trying to stand up with low MA: " + GetD6RollString(res) + GetRerollString(res));
                                break;
                            case RollType.Tentacles:
                                AddLine(name + " is trying to avoid tentacles: " + GetD6RollString(res) + GetRerollString(res));
                                break;
                            case RollType.Loner:
                                AddLine(name + " with Loner tries to re-roll: " + GetD6RollString(res));
                                break;
                            case RollType.Pro:
                                AddLine(name + " uses Pro: " + GetD6RollString(res) + GetRerollString(res));
                                break;
                            case RollType.DivingTackleUsed:
                                // A Diving Tackle needs the cell of the diving player. An empty
                                // list throws, and the exception leaves UpdateText.
                                if (res.CoachChoices.ListCells.Count < 1) { throw new Exception("No ListCells in " + res.RollType +" RollType!"); }
                                // Null-conditional access means a missing player gives an empty
                                // name in the line instead of an exception.
                                string diver = MatchParser.GetPlayerFromPos(res.CoachChoices.ListCells[0], EventId)?.Player.Name;
                                AddLine(diver + " uses Diving Tackle on " + name);
                                break;
                            default:
                                AddError("Unexpected RollType " + res.RollType.ToString() + " in Move action with requirement");
                                break;
                        }
                    }
                    else
                    {
                        // With no roll, the same start and end cell is read as the player standing
                        // up in place. A different cell is plain movement or a skill use.
                        if(OrderFrom == OrderTo)
                        {
                            AddLine(name + " stands up at (" + OrderTo + ")");
                        }else
                        {
                            switch (res.RollType)
                            {
                                case RollType.None:
                                    AddLine(name + " moves from (" + OrderFrom + ") to (" + OrderTo + ")");
                                    break;
                                case RollType.BallAndChain:
                                    AddLine(name + " is moving with Ball & Chain");
                                    break;
                                case RollType.Dodge:
                                    PlayerParser skillPlayer;
                                    SkillType skillType;
                                    bool rerollSkill;
                                    // A Dodge roll without a requirement is shown only when
                                    // PlayerUsesSkill can resolve a single skill user from the
                                    // result's cell. Otherwise it is an error.
                                    if(PlayerUsesSkill(res, out skillPlayer, out skillType, out rerollSkill))
                                    {
                                        AddLine(skillPlayer.Player.Name + " uses " + skillType.GetLabel());
                                    }else
                                    {
                                        AddError("Unexpected Dodge RollType with no requirement");
                                    }
                                    break;
                                case RollType.Tentacles:
                                    // As with Diving Tackle, the tentacle player's cell is
                                    // required and an empty list throws.
                                    if (res.CoachChoices.ListCells.Count < 1) { throw new Exception("No ListCells in " + res.RollType + " RollType!"); }
                                    string tentacle = MatchParser.GetPlayerFromPos(res.CoachChoices.ListCells[0], EventId)?.Player.Name;
                                    AddLine(tentacle + " uses Tentacles on " + name);
                                    break;
                                default:
                                    AddError("Unexpected RollType " + res.RollType.ToString() + " in normal move with requesttype 0");
                                    break;
                            }
                        }
                    }
                    break;
                case BoardActionType.DodgeFromDivingTackle:
                    if (res.RollType == RollType.Dodge)
                    {
                        AddLine(name + " attempts dodge from Diving Tackle: " + GetD6RollString(res) + GetRerollString(res));
                    }
                    else
                    {
                        AddError("Unexpected rolltype " + res.RollType.ToString() + " for " + ActionType.ToString());
                    }
                    break;
                case BoardActionType.ActivatePlayer:
                    // Activation wording depends only on DeclaringBlitz. The cell shown is
                    // OrderFrom.
                    if (DeclaringBlitz)
                    {
                        AddLine(name + " declares Blitz! at (" + OrderFrom + ")");
                    }else
                    {
                        AddLine(name + " activated at (" + OrderFrom + ")");
                    }
                    break;
                case BoardActionType.Block:
                case BoardActionType.Blitz:
                case BoardActionType.Stab:
                case BoardActionType.MultipleBlock:
                case BoardActionType.MultipleBlockStab:
                    // All block-like actions share one roll-type switch. Within Block and
                    // MultipleBlock rolls the request type separates the dice choice, the roll
                    // itself and the skill prompts.
                    switch (res.RollType)
                    {
                        case RollType.Block:
                        case RollType.MultipleBlock:
                            switch (res.RequestType)
                            {
                                case ResultRequestType.Outcome:
                                    // Outcome shows the chosen block dice, using the LuckParser
                                    // block-dice format instead of D6 numbers.
                                    AddLine(name + " chooses " + LuckParser.GetBlockDiceString(res.CoachChoices.ListDices));
                                    break;
                                case ResultRequestType.ChooseWhetherToReroll:
                                    // ChooseWhetherToReroll is worded as a block with less
                                    // strength; the dice and re-roll status are still appended.
                                    AddLine(name + " blocks " + nameto + " with less strength: " + LuckParser.GetBlockDiceString(res.CoachChoices.ListDices) + GetRerollString(res));
                                    break;
                                case ResultRequestType.ChooseDiceNoRR:
                                case ResultRequestType.ChooseDiceOrRR:
                                    AddLine(name + " blocks " + nameto + ": " + LuckParser.GetBlockDiceString(res.CoachChoices.ListDices) + GetRerollString(res));
                                    break;
                                case ResultRequestType.ChooseCell:
                                case ResultRequestType.ChooseCell2:
                                    // A secondary target is only expected in a MultipleBlock
                                    // action. For the other block actions this request type is an
                                    // error.
                                    if(ActionType != BoardActionType.MultipleBlock)
                                    {
                                        AddError("Unexpected request " + res.RequestType.ToString() + " for action " + ActionType.ToString());
                                        break;
                                    }
                                    AddLine(name + " chooses secondary target for Multiple Block");
                                    break;
                                case ResultRequestType.UseSkill:
                                    // SubResultType is read as a SkillType. Fend is credited to
                                    // the target and Tackle to the blocker; other skills are
                                    // errors.
                                    switch ((SkillType)res.SubResultType)
                                    {
                                        case SkillType.Fend:
                                            AddLine(nameto + " uses Fend");
                                            break;
                                        case SkillType.Tackle:
                                            AddLine(name + " uses Tackle");
                                            break;
                                        default:
                                            AddError("Unexpected SubResult " + res.SubResultType.ToString() + " in block requesttype 4");
                                            break;
                                    }
                                    break;
                                default:
                                    AddError("Unexpected RequestType " + res.RequestType.ToString() + " for RollType Block");
                                    break;
                            }
                            break;
                        case RollType.PushBack:
                            switch (res.RequestType)
                            {
                                case ResultRequestType.Outcome:
                                    // The pushback wording needs the attached push entry for the
                                    // pushed player and destination. Without it the result index
                                    // is logged instead.
                                    if(res.Push == null)
                                    {
                                        AddError("No push entry for pushback event result " + res.ResultIndex + "!");
                                        break;
                                    }
                                    AddLine(name + " pushes " + res.Push.PushedPlayer.Player.Name + " to (" + res.Push.ToCell + ")");
                                    break;
                                case ResultRequestType.ChooseCell:
                                    AddLine(name + " is choosing pushback direction");
                                    break;
                                case ResultRequestType.UseSkill:
                                    // Only the first offered skill is named, credited to the
                                    // target. More than one offered skill still renders the first
                                    // but also logs an error with the count.
                                    if (res.CoachChoices.ListSkills.Count > 0)
                                    {
                                        if(res.CoachChoices.ListSkills.Count > 1)
                                        {
                                            AddError("UpdateResult PushBack: More than one skill to choose from (" + res.CoachChoices.ListSkills.Count + "), do your homework");
                                        }
                                        AddLine(nameto + " uses " + res.CoachChoices.ListSkills[0].SkillId.ToString());
                                    }
                                    else
                                    {
                                        AddError(name + " unexpected push request 4");
                                    }
                                    break;
                                default:
                                    AddError("Unexpected RequestType " + res.RequestType.ToString() + " for RollType " + res.RollType.ToString());
                                    break;
                            }
                            break;
                        case RollType.StandFirmChainPush:
                            // The other player is found from the first chosen cell at the parent
                            // event's id. Without a cell the result's requirement, result and
                            // request codes are logged.
                            if (res.CoachChoices.ListCells.Count > 0)
                            {
                                PlayerParser otherPusher = MatchParser.GetPlayerFromPos(res.CoachChoices.ListCells[0], res.Parent.EventId);
                                AddLine(otherPusher.Player.Name + " decides if he wants to use Stand Firm");
                            }else
                            {
                                AddError("Unexpected RollType " + res.RollType.ToString() + " mislabeled without coachchoice player");
                                AddError("  required " + res.Requirement + ", result " + res.ResultType + ", request " + res.RequestType);
                            }

                            break;
                        case RollType.FollowUp:
                            switch (res.RequestType)
                            {
                                case ResultRequestType.Outcome:
                                    // For an Outcome, ResultType 0 means following up and 1 means
                                    // staying; other values are errors.
                                    switch (res.ResultType)
                                    {
                                        case 0:
                                            AddLine(name + " follows up");
                                            break;
                                        case 1:
                                            AddLine(name + " stays");
                                            break;
                                        default:
                                            AddError("Unexpected ResultType " + res.ResultType.ToString() + " for RollType FollowUp");
                                            break;
                                    }
                                    break;
                                case ResultRequestType.ChooseCell:
                                    AddLine(name + " decides whether to follow up");
                                    break;
                                default:
                                    AddError("Unexpected RequestType " + res.RequestType.ToString() + " for RollType " + res.RollType.ToString());
                                    break;
                            }
                            break;
                        case RollType.StumbleDodge:
                            AddLine(nameto + " uses dodge");
                            break;
                        case RollType.Juggernaut:
                            AddLine(name + " uses Juggernaut");
                            break;
                        case RollType.BothDownBlock:
                            // Only ResultType 2 is worded as the wrestle decision. Anything else
                            // logs the request, result and sub-result codes.
                            if(res.ResultType == 2)
                            {
                                AddLine(name + " decides whether to use wrestle");
                            }else
                            {
                                AddError(namefrom + " uses block or wrestle? (RequestType " + res.RequestType + ", ResultType " + res.ResultType + ", SubResultType " + res.SubResultType);
                            }
                            
                            break;
                        case RollType.GFI:
                            AddLine(name + " attempts GFI block from (" + OrderFrom + ") to (" + OrderTo + "): " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Dauntless:
                            AddLine(name + " tries to use Dauntless: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.FoulAppearance:
                            AddLine(name + " tries to ignore " + nameto + "'s Foul Appearance: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.JumpUpBlock:
                            AddLine(name + " attempts Jump Up Block: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Chainsaw:
                            AddLine(name + " uses Chainsaw on " + nameto + ": " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.StandFirm:
                            AddLine(nameto + " uses Stand Firm");
                            break;
                        case RollType.Loner:
                            AddLine(name + " tries to re-roll Block dice, Loner check: " + GetD6RollString(res));
                            break;
                        case RollType.BallAndChain:
                            AddLine(name + " blocks with Ball & Chain");
                            break;
                        case RollType.Pro:
                            AddLine(name + " uses Pro: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Stab:
                            AddLine(name + " stabs " + nameto + ": " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        default:
                            AddError("UNEXPECTED BLOCK ROLLTYPE " + res.RollType);
                            break;
                    }
                    break;
                case BoardActionType.Foul:
                    switch (res.RollType)
                    {
                        case RollType.None:
                            AddLine(namefrom + " is fouling " + nameto + "!");
                            break;
                        case RollType.Chainsaw:
                            AddLine(namefrom + " revs up the chainsaw!");
                            break;
                        case RollType.ArmourBreak:
                            // Armour, injury and casualty lines in a foul name the acting player
                            // as the player the roll is against.
                            AddLine("Armour Break roll against " + name + ": " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Injury:
                            AddLine("Injury roll against " + name + ": " + GetD6RollString(res) + ": " + GetInjuryRollString(res) + GetRerollString(res));
                            break;
                        case RollType.Casualty:
                            AddLine("Casualty roll against " + name + ": " + GetCasualtyRollString(res));
                            break;
                        case RollType.Regeneration:
                            // A Regeneration result whose RollStatus is NotReRolled is shown as
                            // the apothecary not being used. Any other status shows the
                            // regeneration roll.
                            if(res.RollStatus == RollStatusType.NotReRolled)
                            {
                                AddLine(name + " does not use Igor");
                            }else
                            {
                                AddLine(name + " rolls for Regeneration: " + GetD6RollString(res) + GetRerollString(res));
                            }
                            break;
                        case RollType.RaiseTheDead:
                            AddLine(name + " is raised from the dead and comes back as a zombie!");
                            break;
                        case RollType.PilingOnArmour:
                            // With Reroll set to 1 the Piling On result is still a pending
                            // decision and is shown as the armour roll. Any other value is shown
                            // as Piling On applied. The injury case below works the same way.
                            if (res.CoachChoices.Reroll == 1)
                            {
                                AddLine("Armour Break roll against " + name + ": " + GetD6RollString(res) + GetRerollString(res));
                            }
                            else
                            {
                                AddLine("Piling On for Armour Roll");
                            }
                            break;
                        case RollType.PilingOnInjury:
                            if (res.CoachChoices.Reroll == 1)
                            {
                                AddLine("Injury roll against " + name + ": " + GetD6RollString(res) + ": " + GetInjuryRollString(res) + GetRerollString(res));
                            }
                            else
                            {
                                AddLine("Piling On for Injury Roll");
                            }
                            break;
                        default:
                            AddError("Foul unexpected rolltype: " + res.RollType);
                            break;
                    }
                    break;
                case BoardActionType.KnockDown:
                    switch (res.RollType)
                    {
                        case RollType.ArmourBreak:
                            AddLine("Armour Break roll against " + name + ": " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Injury:
                            AddLine("Injury roll against " + name + ": " + GetD6RollString(res) + ": " + GetInjuryRollString(res) + GetRerollString(res));
                            break;
                        case RollType.ChainsawArmourBreak:
                            // A chainsaw armour break is worded as an injury roll and gets the
                            // injury outcome from GetInjuryRollString.
                            AddLine("Chainsaw injury roll against " + name + ": " + GetD6RollString(res) + ": " + GetInjuryRollString(res) + GetRerollString(res));
                            break;
                        case RollType.Casualty:
                            AddLine("Casualty roll against " + name + ": " + GetCasualtyRollString(res));
                            break;
                        case RollType.Regeneration:
                            AddLine(name + " tries to use Regeneration: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.RaiseTheDead:
                            AddLine(name + " is raised from the dead and comes back as a zombie!");
                            break;
                        case RollType.PilingOnArmour:
                            if(res.CoachChoices.Reroll == 1)
                            {
                                AddLine("Armour Break roll against " + name + ": " + GetD6RollString(res) + GetRerollString(res));
                            }else
                            {
                                AddLine("Piling On for Armour Roll");
                            }
                            break;
                        case RollType.PilingOnInjury:
                            if (res.CoachChoices.Reroll == 1)
                            {
                                AddLine("Injury roll against " + name + ": " + GetD6RollString(res) + ": " + GetInjuryRollString(res) + GetRerollString(res));
                            }
                            else
                            {
                                AddLine("Piling On for Injury Roll");
                            }
                            break;
                        default:
                            AddError("Knockdown unexpected rolltype: " + res.RollType);
                            break;
                    }
                    break;
                case BoardActionType.Referee:
                    switch (res.RollType)
                    {
                        case RollType.RefereeFoulCheck:
                            // ResultType of a foul check: 3 is an ejection, 2 a bribe choice, 1 a
                            // Secret Weapon send-off, 0 nothing seen; other values are errors.
                            switch (res.ResultType)
                            {
                                case 3:
                                    AddLine(name + " is ejected by the referee!");
                                    break;
                                case 2:
                                    // At the bribe prompt, the presence of dice separates a caught
                                    // foul from a Secret Weapon player being caught.
                                    if(res.CoachChoices.ListDices.Count > 0)
                                    {
                                        AddLine(name + " is caught fouling, use bribe?");
                                    }else
                                    {
                                        AddLine(name + " is caught with Secret Weapon, use bribe?");
                                    }
                                    
                                    break;
                                case 1:
                                    AddLine(name + " with Secret Weapon is sent off!");
                                    break;
                                case 0:
                                    AddLine("The referee didn't see anything");
                                    break;
                                default:
                                    AddError("Referee unexpected ResultType: " + res.ResultType);
                                    break;
                            }
                            break;
                        case RollType.Bribe:
                            AddLine(name + " uses bribe: " + GetD6RollString(res));
                            break;
                        default:
                            AddError("Referee unexpected rolltype: " + res.RollType);
                            break;
                    }
                    break;
                case BoardActionType.NegaTrait:
                    switch (res.RollType)
                    {
                        case RollType.BoneHead:
                        case RollType.ReallyStupid:
                        case RollType.WildAnimal:
                        case RollType.Loner:
                        case RollType.TakeRoot:
                        case RollType.Pro:
                        case RollType.BloodLust:
                            AddLine(name + " rolls for " + res.RollType.GetLabel() + ": " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        default:
                            AddError("Unknown negatrait " + res.RollType);
                            break;
                    }
                    break;
                case BoardActionType.Pass:
                case BoardActionType.ThrowABomb:
                case BoardActionType.BombReThrow:
                    // Pass and the two bomb actions share wording. Only Pass calls the thrown
                    // object a ball.
                    string subject = ActionType == BoardActionType.Pass ? "ball" : "bomb";
                    switch (res.RollType)
                    {
                        case RollType.Animosity:
                            AddLine(name + " " + res.RollType + " check: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Intercept:
                            switch (res.RequestType)
                            {
                                case ResultRequestType.ChooseWhetherToReroll:
                                case ResultRequestType.Outcome:
                                    // When a cell is given, the interceptor is the player standing
                                    // there at this event. Without a cell the line names the
                                    // ConcernedTeam instead of a player.
                                    if(res.CoachChoices.ListCells.Count > 0)
                                    {
                                        PlayerParser interceptor = MatchParser.GetPlayerFromPos(res.CoachChoices.ListCells[0], EventId);
                                        AddLine(interceptor.Player.Name + " attempts interception: " + GetD6RollString(res) + GetRerollString(res));
                                    }else
                                    {
                                        string otherTeamName = MatchParser.GetTeamName(res.CoachChoices.ConcernedTeam);
                                        AddLine(otherTeamName + " attempts interception: " + GetD6RollString(res) + GetRerollString(res));
                                    }
                                    break;
                                case ResultRequestType.ChooseCell:
                                    AddLine(name + " attempts to throw the " + subject + " from " + OrderFrom + " to " + OrderTo);
                                    // At the ChooseCell stage the throw itself is announced first,
                                    // then the team choosing an interceptor.
                                    string interceptingTeamName = MatchParser.GetTeamName(res.CoachChoices.ConcernedTeam);
                                    AddLine(interceptingTeamName + " is choosing a player to attempt interception");
                                    break;
                                default:
                                    AddError("Unexpected request type " + res.RequestType + " for " + ActionType + " rollType " + res.RollType);
                                    break;
                            }
                            break;
                        case RollType.Throw:
                            AddLine(name + " throws the " + subject + ": " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.ThrowTeamMate:
                            AddLine(name + " throws a team-mate: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.ThrowTeamMateScatter:
                            AddLine("Team-mate scatters");
                            break;
                        case RollType.AlwaysHungry:
                            AddLine(name + " is Always Hungry: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Loner:
                            // The Loner line takes the action label from the result's parent
                            // entry.
                            AddLine(name + " tries to re-roll " + res.Parent.ActionType.GetLabel() + " dice, Loner check: " + GetD6RollString(res));
                            break;
                        case RollType.HailMaryPass:
                            AddLine(name + " throws a Hail Mary Pass: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.SafeThrow:
                            AddLine(name + " uses Safe Throw: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        case RollType.Pro:
                            AddLine(name + " uses Pro: " + GetD6RollString(res) + GetRerollString(res));
                            break;
                        default:
                            AddError("Unexpected RollType " + res.RollType + " in " + ActionType);
                            break;
                    }
                    break;
                case BoardActionType.Feed:
                    switch (res.RequestType)
                    {
                        case ResultRequestType.Outcome:
                            // ResultType 3 is the case with no thralls; any other outcome names
                            // the target as the player fed on.
                            if (res.ResultType == 3)
                            {
                                AddLine(name + " has no thralls to feed on, and leaves the game to feed on a spectator!");
                            }else
                            {
                                AddLine(name + " feeds on " + nameto);
                            }
                            break;
                        case ResultRequestType.ChooseCell:
                            AddLine(name + " is choosing who to feed on");
                            break;
                        default:
                            AddError("TODO: Unknown requestType " + res.RequestType.ToString() + " for Feed action");
                            break;
                    }
                    break;
                case BoardActionType.HalflingMasterChef:
                    // Without dice this result adds no line at all. With dice, the ConcernedTeam
                    // is named as the rolling team.
                    if(res.CoachChoices.ListDices.Count > 0)
                    {
                        string otherTeam = MatchParser.GetTeamName(res.CoachChoices.ConcernedTeam);
                        AddLine(otherTeam + " rolls for Halfling Master Chef, need 4+ per dice: " + LuckParser.GetDiceString(res.CoachChoices.ListDices));
                    }
                    break;
                case BoardActionType.NumberOfFans:
                    break;
                default:
                    // Any action type not listed above is logged with the acting name and the
                    // entry's RequestType.
                    AddError("Unknown BoardAction " + ActionType + " by " + name + ", RequestType " + RequestType);
                    break;
            }
        }

        /// <summary>
        /// Works out which player used a skill in a UseSkill result and which skill it was. The
        /// player comes from the single chosen cell, looked up at the parent event's id, and the
        /// skill is SubResultType cast to SkillType. Returns true whenever that player is found,
        /// even when the skill is unexpected; the error is then written to the parent entry.
        /// rerollSkill is true only for Dodge, Pass, SureHands and SureFeet.
        /// </summary>
        public static bool PlayerUsesSkill(BoardActionResult res, out PlayerParser skillPlayer, out SkillType skillType, out bool rerollSkill)
        {
            // Outputs are set before any check, so callers get null, None and false whenever the
            // method returns false.
            skillPlayer = null;
            skillType = SkillType.None;
            rerollSkill = false;
            // Only UseSkill requests count as skill use. Any other request returns false without
            // logging.
            if(res.RequestType != ResultRequestType.UseSkill)
            {
                return false;
            }
            List<Vec2i> cells = res.CoachChoices.ListCells;
            // Exactly one cell is needed. An empty list and a list with two or more cells both log
            // an error and return false.
            if(cells.Any() == false)
            {
                res.Parent.AddError("PlayerUsesSkill: RequestType " + res.RequestType.ToString() + " with no list of cells of players taking actions, don't know what to do");
                return false;
            }
            if(cells.Count > 1)
            {
                res.Parent.AddError("PlayerUsesSkill: Using skill with more than one cell " + cells.Count + ", unsure how to proceed");
                return false;
            }
            // Looks the player up on the board at the parent event's id.
            PlayerParser parser = res.Parent.MatchParser.GetPlayerFromPos(cells[0], res.Parent.EventId);
            if(parser == null)
            {
                res.Parent.AddError("PlayerUsesSkill: Could not get player from cell, unsure hwo to proceed");
                return false;
            }
            SkillType skillResult = (SkillType)res.SubResultType;
            // An undefined skill value is logged but not rejected, so the cast value is still
            // returned as skillType.
            if(Enum.IsDefined(typeof(SkillType), skillResult) == false)
            {
                res.Parent.AddError("PlayerUsesSkill: Unexpected subresult: " + skillResult.ToString());
            }
            skillPlayer = parser;
            skillType = skillResult;
            // Fend and Tackle leave rerollSkill false. Other defined skills not listed here also
            // leave it false and log an error, though the method still returns true.
            switch (skillResult)
            {
                case SkillType.Fend:
                    rerollSkill = false;
                    break;
                case SkillType.Tackle:
                    rerollSkill = false;
                    break;
                case SkillType.Dodge:
                    rerollSkill = true;
                    break;
                case SkillType.Pass:
                    rerollSkill = true;
                    break;
                case SkillType.SureHands:
                    rerollSkill = true;
                    break;
                case SkillType.SureFeet:
                    rerollSkill = true;
                    break;
                default:
                    {
                        res.Parent.AddError("PlayerUsesSkill: Unexpected skill " + skillResult.ToString());
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Re-roll suffix appended after a roll's text. A pending decision takes precedence over
        /// the roll status. With NoReRollUsed and no pending decision the suffix is empty, so it
        /// can always be concatenated.
        /// </summary>
        public static string GetRerollString(BoardActionResult res)
        {
            if (res.CoachChoices.Reroll == 1) {
                return " (Deciding whether to re-roll)";
            }
            // Every other status is shown by its label in parentheses.
            if (res.RollStatus != RollStatusType.NoReRollUsed){
                return " (" + res.RollStatus.GetLabel() + ")";
            }
            return "";
        }

        /// <summary>
        /// Pass/fail check using the same rules and order as the labels in GetD6RollString, without
        /// building text. Modifiers are added to the dice sum before any comparison.
        /// </summary>
        public static bool IsD6RollSuccessful(BoardActionResult res)
        {
            // A requirement of zero or less has no pass mark, so the method throws instead of
            // guessing.
            if(res.Requirement <= 0){
                throw new Exception("IsD6RollSuccessful doesn't know what to do if requirement is " + res.Requirement);
            }
            // The value ValidateD6 returns is used as the dice count, which decides whether the
            // natural 1 and 6 rules apply.
            int diceCount = LuckParser.ValidateD6(res.CoachChoices.ListDices);
            int sum = LuckParser.GetDiceSum(res.CoachChoices.ListDices);
            foreach(DiceModifier mod in res.ListModifiers){
                sum += mod.Value;
            }
            // For a Throw, the first die decides naturals whatever the count. A 1 or a modified
            // sum of 1 or less fails, a 6 passes, and otherwise the modified sum is compared with
            // the requirement. For example die 2 with a -1 modifier gives sum 1 and fails.
            if(res.RollType == RollType.Throw)
            {
                // natural 1
                if(res.CoachChoices.ListDices[0] == 1 || sum <= 1)
                {
                    return false;
                }
                else if(res.CoachChoices.ListDices[0] == 6)
                {
                    // A natural 6 on the first die counts as accurate even when modifiers would
                    // put the sum under the requirement.
                    return true;
                }else if(sum < res.Requirement)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // natural 1
                if(diceCount == 1 && res.CoachChoices.ListDices[0] == 1){
                    return false;
                // natural 6
                }else if((diceCount == 1 && res.CoachChoices.ListDices[0] == 6) || sum >= res.Requirement){
                    return true;
                }

                // sum is too short
                return false;
            }
        }

        /// <summary>
        /// Builds the roll text: the requirement prefix, the dice, signed modifiers and, when there
        /// is a requirement, an outcome label decided the same way as IsD6RollSuccessful. For
        /// example requirement 3 with one die and a +1 modifier gives "3+: " followed by the dice
        /// string, then "+1 (success)" if the modified sum reaches 3.
        /// </summary>
        public static string GetD6RollString(BoardActionResult res)
        {
            // With no dice there is nothing to show, so an empty string is returned and no
            // modifier or outcome is checked.
            if(res.CoachChoices.ListDices.Any() == false)
            {
                return "";
            }
            string rollString = "";
            // The "N+" prefix only appears for a positive requirement. Rolls without one show just
            // the dice and modifiers.
            if(res.Requirement > 0)
            {
                rollString += res.Requirement + "+: ";
            }
            rollString += LuckParser.GetDiceString(res.CoachChoices.ListDices);
            int diceCount = LuckParser.ValidateD6(res.CoachChoices.ListDices);
            int sum = LuckParser.GetDiceSum(res.CoachChoices.ListDices);
            // Each modifier is appended with its sign and added to the sum used for the outcome
            // label below.
            foreach(DiceModifier mod in res.ListModifiers)
            {
                // Negative values already carry their minus sign, positive ones get an explicit
                // plus, and zero-valued modifiers add no text.
                if(mod.Value < 0)
                {
                    rollString += mod.Value;
                }else if(mod.Value > 0)
                {
                    rollString += "+" + mod.Value;
                }
                // An undefined modifier type is logged on the parent entry, but its value is still
                // counted.
                if (Enum.IsDefined(typeof(DiceModifierType), mod.Type) == false)
                {
                    res.Parent.AddError("Unexpected dice modifier type " + mod.Type + " of value " + mod.Value + ", skill " + mod.Skill + ", cell " + mod.Cell);
                    res.Parent.AddError(" Event " + res.Parent.EventId + ": " + res.Parent.ActionType + " rolltype " + res.RollType);
                }
                sum += mod.Value;
            }
            // The outcome label is added only when there is a requirement to compare against.
            // Throws are labelled fumble, accurate or inaccurate, other rolls success or failure.
            if(res.Requirement > 0)
            {
                if(res.RollType == RollType.Throw)
                {
                    // natural 1
                    if (res.CoachChoices.ListDices[0] == 1 || sum <= 1)
                    {
                        rollString += " (fumble)";
                    }
                    else if (res.CoachChoices.ListDices[0] == 6)
                    {
                        rollString += " (accurate)";
                    }
                    else if (sum < res.Requirement)
                    {
                        rollString += " (inaccurate)";
                    }
                    else
                    {
                        rollString += " (accurate)";
                    }
                }
                else
                {
                    // natural 1
                    if(diceCount == 1 && res.CoachChoices.ListDices[0] == 1){
                        rollString += " (failure)";
                    // natural 6
                    }else if((diceCount == 1 && res.CoachChoices.ListDices[0] == 6) || sum >= res.Requirement){
                        rollString += " (success)";
                    }else{
                        // sum is too short
                        rollString += " (failure)";
                    }
                }
            }
            return rollString;
        }

        /// <summary>
        /// Maps the modified injury sum to an outcome. Below 7 is Stunned, 8 is KO'd and 10 or more
        /// is Casualty. On 7 and 9 the result moves up one step when the first listed skill is
        /// Stunty. For example 9 with Stunty gives "Casualty (stunty)".
        /// </summary>
        public static string GetInjuryRollString(BoardActionResult res)
        {
            // No dice check is made here, so an empty dice list gives a sum made of modifiers
            // only.
            int sum = LuckParser.GetDiceSum(res.CoachChoices.ListDices);
            foreach(DiceModifier mod in res.ListModifiers){
                sum += mod.Value;
            }
            if(sum < 7)
            {
                return "Stunned";
            }
            else if (sum == 7)
            {
                // Only the first entry of ListSkills is checked for Stunty; a Stunty entry further
                // down the list does not change the outcome.
                if(res.CoachChoices.ListSkills.Count > 0 && res.CoachChoices.ListSkills[0].SkillId == SkillType.Stunty)
                {
                    return "KO'd (stunty)";
                }
                return "Stunned";
            }
            else if (sum == 8)
            {
                return "KO'd";
            }
            else if (sum == 9)
            {
                if(res.CoachChoices.ListSkills.Count > 0 && res.CoachChoices.ListSkills[0].SkillId == SkillType.Stunty)
                {
                    return "Casualty (stunty)";
                }
                return "KO'd";
            }
            else{
                return "Casualty";
            }
        }

        // returns [(11...18), (21...28), (31...38)] + [41...48] + [51...58] + [61...69]
        public static CasualtyType GetCasualtyType(int diceRoll)
        {
            // Tens digit 1 to 3 with units 1 to 8 is Badly Hurt; the loop body returns at once, so
            // this acts as a single check. For example 27 is Badly Hurt, while 19 and 20 fall
            // through to the switch below.
            while((diceRoll >= 11 && diceRoll <= 18) || (diceRoll >= 21 && diceRoll <= 28) || (diceRoll >= 31 && diceRoll <= 38))
            {
                return CasualtyType.BadlyHurt;
            }
            switch (diceRoll)
            {
                case 41:
                    return CasualtyType.BrokenRibs;
                case 42:
                    return CasualtyType.GroinStrain;
                case 43:
                    return CasualtyType.GougedEye;
                case 44:
                    return CasualtyType.BrokenJaw;
                case 45:
                    return CasualtyType.FracturedArm;
                case 46:
                    return CasualtyType.FracturedLeg;
                case 47:
                    return CasualtyType.SmashedHand;
                case 48:
                    return CasualtyType.PinchedNerve;
                case 51:
                    return CasualtyType.DamagedBack;
                case 52:
                    return CasualtyType.SmashedKnee;
                case 53:
                    return CasualtyType.SmashedHip;
                case 54:
                    return CasualtyType.SmashedAnkle;
                case 55:
                    return CasualtyType.SeriousConcussion;
                case 56:
                    return CasualtyType.FracturedSkull;
                case 57:
                    return CasualtyType.BrokenNeck;
                case 58:
                    return CasualtyType.SmashedCollarBone;
                default:
                    // Tens digit 6 is Dead for units 1 to 9, one more than the 1 to 8 accepted for
                    // the other tens digits.
                    if(diceRoll >= 61 && diceRoll <= 69)
                    {
                        return CasualtyType.Dead;
                    }
                    else
                    {
                        // Any other value throws, for example 40, 49 or 70, and the exception
                        // leaves GetCasualtyRollString.
                        throw new Exception("Unexpected casualty dice roll " + diceRoll);
                    }
            }
        }
        /// <summary>
        /// Casualty text by dice count: four values are read as a choice between two casualties,
        /// using entries 0 and 1; two values as one casualty taken from entry 0. Any other count
        /// returns an error text instead of throwing.
        /// </summary>
        public static string GetCasualtyRollString(BoardActionResult res)
        {
            List<int> diceResults = res.CoachChoices.ListDices;
            // In the four-value case entries 2 and 3 are not read.
            if(diceResults.Count == 4)
            {
                CasualtyType firstCasualty = GetCasualtyType(diceResults[0]);
                CasualtyType secondCasualty = GetCasualtyType(diceResults[1]);
                return "Choosing between " + firstCasualty.GetLabel() + " or " + secondCasualty.GetLabel();
            }else if(diceResults.Count == 2)
            {
                CasualtyType cas = GetCasualtyType(diceResults[0]);
                // The casualty value is shown in brackets before its label, for example "[41]: "
                // followed by the BrokenRibs label.
                string casualtyString = "[" + diceResults[0] + "]: " + cas.GetLabel();
                // A pending apothecary decision takes precedence over the TeamReRolled status,
                // which is worded as an apothecary re-roll.
                if(res.CoachChoices.Reroll == 1)
                {
                    casualtyString += " (Deciding whether to use apothecary)";
                }
                else if(res.RollStatus == RollStatusType.TeamReRolled)
                {
                    casualtyString += " (Re-rolled with apothecary)";
                }
                return casualtyString;
            }
            else
            {
                // The dice count is included in the returned text, so an odd count shows up in the
                // log line instead of an exception.
                return "UNEXPECTED NUMBER OF DICES: " + diceResults.Count;
            }
        }
    }
}
