/*
 * Concrete EventEntry types, each turning the fields of one kind of replay event into readable
 * lines. Every constructor hands the MatchParser to the base and tags its Type. UpdateText then
 * reads the properties and writes through AddLine, or through AddError when a value isn't
 * recognized. Team names are looked up through MatchParser by team index or coach slot. Player and
 * team pointer properties are used without checks, so they must be set before UpdateText runs.
 */
using BB2Replayer.Database.Types;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay.Types;
using BB2Replayer.Utils;
using System;
using System.Linq;
using System.Windows;

namespace BB2Replayer.Replay.EventEntries {
    class EventKickOffChoice : EventEntry {
        public EventKickOffChoice(MatchParser match) : base(match) {
            this.Type = EventType.KickOffChoice;
        }
        /// <summary>
        /// The pointer supplies the team name, while the two int indices decide the wording.
        /// </summary>
        public TeamParser ChosingTeamPtr { get; set; }
        public TeamParser KickOffTeamPtr { get; set; }
        public int ChosingTeam { get; set; }
        public int KickOffTeam { get; set; }
        public override void UpdateText() {
            // The team is taken to have kicked when both indices are equal. For example,
            // ChosingTeam 1 with KickOffTeam 0 reads "elected to receive".
            if (ChosingTeam == KickOffTeam) {
                AddLine(ChosingTeamPtr.Team.Name + " won the coin toss and elected to kick.");
            } else {
                AddLine(ChosingTeamPtr.Team.Name + " won the coin toss and elected to receive.");
            }
        }
    }
    class EventEndTurn : EventEntry {
        public enum TurnTypes {
            UNKNOWN = 0,
            Setup,
            Kickoff,
            Play
        }
        public TeamParser PlayingTeamPtr { get; set; }
        public PlayerParser TouchdownScorerPtr { get; set; }
        /// <summary>
        /// -1 means no touchdown. Any value &gt;= 0 requires TouchdownScorerPtr, since its player
        /// name is read.
        /// </summary>
        public int TouchdownScorer { get; set; } = -1;
        public int PlayingTeam { get; set; }
        public int NewDrive { get; set; }
        public int TurnOver { get; set; }
        /// <summary>
        /// Read only for Play turns. The values 0, 1, 2 and 4 have text; any other value becomes an
        /// error line.
        /// </summary>
        public int NextTurnType { get; set; }
        public TurnTypes TurnType { get; set; }
        public EventEndTurn(MatchParser match) : base(match) {
            this.Type = EventType.EndTurn;
        }
        public override void UpdateText() {
            // Bold is set before the switch, so error lines are bold too.
            this.FontWeight = "Bold";
            switch (TurnType) {
                case TurnTypes.Setup: { AddLine("New drive, " + PlayingTeamPtr.Team.Name + " to set up."); break; }
                case TurnTypes.Kickoff: { AddLine(PlayingTeamPtr.Team.Name + " to kick off."); break; }
                case TurnTypes.Play: {
                        switch (NextTurnType) {
                            case 0: { AddLine("New turn, " + PlayingTeamPtr.Team.Name + " to play."); break; }
                            case 1: { AddLine("End turn, this is the end of the half."); break; }
                            case 2: { AddLine("End turn, this is the end of the match."); break; }
                            case 4: { AddLine("End turn, this match will be decided with penalties!"); break; }
                            default: { AddError("Unrecognized NextTurnType in EventEndTurn: " + NextTurnType); break; }
                        }
                        // Text is already filled at this point, so these lines go to Description.
                        // The prefix newline is added only when Description has content, and
                        // AddLine inserts its own newline as well, so the second and later lines
                        // follow a blank line.
                        if (TouchdownScorer >= 0) { AddLine((Description.Length == 0 ? "" : Environment.NewLine) + "Player " + TouchdownScorerPtr.Player.Name + " scored a touchdown!"); }
                        if (NewDrive == 1) { AddLine((Description.Length == 0 ? "" : Environment.NewLine) + "This is a new drive."); }
                        if (TurnOver == 1) { AddLine((Description.Length == 0 ? "" : Environment.NewLine) + "This turn ended in a turnover."); }
                        break;
                    }
                // This also runs for UNKNOWN and needs PlayingTeamPtr to be set.
                default: { AddError("UNKNOWN turn type for team " + PlayingTeamPtr.Team.Name + "."); break; }
            }
        }
    }
    class EventSetup : EventEntry {
        public EventSetup(MatchParser match) : base(match) {
            this.Type = EventType.Setup;
        }
        public PlayerParser FromPlayer { get; set; }
        public PlayerParser ToPlayer { get; set; }
        /// <summary>
        /// A negative X or Y means the bench rather than a pitch square.
        /// </summary>
        public Vec2i FromPos = new Vec2i(0, 0);
        public Vec2i ToPos = new Vec2i(0, 0);
        public override void UpdateText() {
            if (FromPlayer == null) { throw new Exception("FromPlayer can't be null"); }
            // With no ToPlayer this is a plain move, which has to start on the pitch, so a bench
            // origin throws.
            if(ToPlayer == null) {
                if (FromPos.X < 0 || FromPos.Y < 0) { throw new Exception("Moving player "+FromPlayer.Player.Name+" from bench without swapping with anyone? Smells like bug"); }
                AddLine("Moving " + FromPlayer.Player.Name + " [" + FromPlayer.MatchPlayerId + "] from (" + FromPos + ") to (" + ToPos + ")");
                return;
            }
            // Any negative coordinate, for example X = -1, is printed as "bench", and each side of
            // the swap is checked on its own.
            string from = (FromPos.X < 0 || FromPos.Y < 0) ? "bench" : (FromPos.ToString());
            string to = (ToPos.X < 0 || ToPos.Y < 0) ? "bench" : (ToPos.ToString());
            AddLine("Swapping " + FromPlayer.Player.Name + " [" + FromPlayer.MatchPlayerId + "] " + "(" + from + ") with " + ToPlayer.Player.Name + " [" + ToPlayer.MatchPlayerId + "] (" + to + ")");
        }
    }
    class EventApplyInducements : EventEntry {
        public EventApplyInducements(MatchParser match) : base(match) {
            this.Type = EventType.ApplyInducements;
        }
        public int NextTeam { get; set; }
        public override void UpdateText() {
            // NextTeam is printed as a raw number.
            this.AddLine("Apply inducements, next team: " + this.NextTeam);
        }
    }
    class EventAddInducement : EventEntry {
        public EventAddInducement(MatchParser match) : base(match) {
            this.Type = EventType.AddInducement;
        }
        public int Bonus { get; set; }
        public int CoachSlot { get; set; }
        public int Treasury { get; set; }
        public InducementCategoryType InducementCategory { get; set; }
        public override void UpdateText() {
            string team = "UNKNOWN TEAM";
            // Without a MatchParser the name stays "UNKNOWN TEAM". CoachSlot is used as the team
            // index.
            if (MatchParser != null) {
                team = MatchParser.GetTeamName(CoachSlot);
            }
            // An undefined category still renders. The error lands first as Text, and the
            // inducement line follows in Description.
            if (Enum.IsDefined(typeof(InducementCategoryType), InducementCategory) == false) {
                AddError("Unknown inducement category " + InducementCategory);
            }
            AddLine(team + " adds inducement " + InducementCategory.GetLabel());
        }
    }
    class EventRemoveInducement : EventEntry {
        public int Bonus { get; set; }
        public int CoachSlot { get; set; }
        public int Treasury { get; set; }
        /// <summary>
        /// Starts as raw -1 rather than the enum's default, so UpdateText reports it unless -1 is a
        /// declared member.
        /// </summary>
        public InducementCategoryType InducementCategory { get; set; } = (InducementCategoryType)(-1);
        public EventRemoveInducement(MatchParser match) : base(match) {
            this.Type = EventType.RemoveInducement;
        }
        public override void UpdateText() {
            string team = "UNKNOWN TEAM";
            if (MatchParser != null) {
                team = MatchParser.GetTeamName(CoachSlot);
            }
            if (Enum.IsDefined(typeof(InducementCategoryType), InducementCategory) == false) {
                AddError("Unknown inducement category " + InducementCategory);
            }
            // Uses ToString, which gives the member name, or the number for an undefined value,
            // where adding uses GetLabel.
            AddLine(team + " removes inducement " + InducementCategory.ToString());
        }
    }
    class EventAddMercenary : EventEntry {
        public EventAddMercenary(MatchParser match) : base(match) {
            this.Type = EventType.AddMercenary;
        }
        public int MercenaryId { get; set; }
        public int MercenaryType { get; set; }
        public InducementCategoryType InducementCategory { get; set; }
        public int InducementsCash { get; set; }
        public int Treasury { get; set; }
        public override void UpdateText() {
            // A failed lookup is read as a mercenary that was hired and then dropped, and is
            // reported rather than treated as an error.
            PlayerParser mercPlayer = MatchParser.GetPlayerParser(MercenaryId);
            if (mercPlayer == null) {
                this.AddLine("Mercenary added and removed again");
                return;
            }
            // The team comes from the mercenary's own TeamId.
            string team = MatchParser.GetTeamName(mercPlayer.TeamId);
            if(InducementCategory == InducementCategoryType.Journeyman) { /* A Bug in the BB2 server means that the names are not correct if the mercs are added in in a different order than they were in in BB2.*/
                mercPlayer.Player.Name = "Journeyman";
                AddLine(team + " hires " + InducementCategory.ToString() + " [" + mercPlayer.MatchPlayerId.ToString() + "]");
            } else {
                AddLine(team + " hires " + InducementCategory.ToString() + " " + mercPlayer.Player.Name + " [" + mercPlayer.MatchPlayerId.ToString() + "]");
            }
            // The check runs after the hire line, so for an unknown category the raw fields go to
            // Description as an error.
            if (Enum.IsDefined(typeof(InducementCategoryType), InducementCategory) == false) {
                AddError("\nMercenaryId: " + MercenaryId + ", MercenaryType: " + MercenaryType + ", InducementCategory: " + InducementCategory +
                         ", InducementsCash: " + InducementsCash + ", Treasury: " + Treasury);
            }
        }
    }
    class EventAddInducementSkill : EventEntry {
        public EventAddInducementSkill(MatchParser match) : base(match) {
            this.Type = EventType.AddInducementSkill;
        }
        public int MercenaryId { get; set; }
        public int InducementsCash { get; set; }
        public SkillType SkillId { get; set; }
        public override void UpdateText() {
            // Any exception from the lookup or the name lookups is caught and shown with the same
            // "removed again" text as a missing mercenary.
            try {
                PlayerParser mercenary = MatchParser.GetPlayerParser(MercenaryId);
                if (mercenary == null) {
                    this.AddLine("Mercenary added got skill " + SkillId.GetLabel() + ", but was removed again");
                    return;
                }
                string team = MatchParser.GetTeamName(mercenary.TeamId);
                AddLine(team + " bought skill " + SkillId.GetLabel() + " for mercenary " + mercenary.Player.Name);
            } catch (Exception) {
                AddLine("Mercenary added got skill " + SkillId.GetLabel() + ", but was removed again");
            }
        }
    }
    class EventCoachChoice : EventEntry {
        public EventCoachChoice(MatchParser match) : base(match) {
            this.Type = EventType.CoachChoice;
        }
        /// <summary>
        /// IndexChosen is printed as a raw number.
        /// </summary>
        public int IndexChosen { get; set; }
        public override void UpdateText() {
            this.AddLine("Event coach choice: " + IndexChosen);
        }
    }
    class EventGameFinished : EventEntry {
        public EventGameFinished(MatchParser match) : base(match) {
            this.Type = EventType.GameFinished;
        }
        public override void UpdateText() {
            this.AddLine("Game finished");
        }
    }
    class EventSpecialAction : EventEntry {
        public EventSpecialAction(MatchParser match) : base(match) {
            this.Type = EventType.SpecialAction;
        }
        public int PlayerId { get; set; }
        public int ActionType { get; set; }
        public PlayerParser PlayerParser { get; set; }
        public override void UpdateText() {
            App app = System.Windows.Application.Current as App;
            // Only code 3 has settled wording. Code 2 and any other code are marked with the
            // theme's fail color.
            switch (ActionType) {
                case 2: { AddLine(PlayerParser.Player.Name + " completed blitz block? Re-activated after block? Random action after failing a dodge?"); FontColor = app.Settings.Theme.Fail; break; }
                case 3: { AddLine(PlayerParser.Player.Name + " leaves the game to feed on a spectator!"); break; }
                default: { AddLine("Special action " + ActionType + " by player " + PlayerParser.Player.Name); FontColor = app.Settings.Theme.Fail; break; }
            }
        }
    }
    class EventDumpOff : EventEntry {
        public EventDumpOff(MatchParser match) : base(match) {
            this.Type = EventType.DumpOff;
        }
        public int PlayerId { get; set; }
        public PlayerParser PlayerParser { get; set; }
        public int ConcernedTeam { get; set; }
        public override void UpdateText() {
            // Only PlayerParser is read here, so it must be set; PlayerId and ConcernedTeam don't
            // appear in the text.
            this.AddLine(PlayerParser.Player.Name + " usess Dump-off");
        }
    }
    class EventPenaltyShots : EventEntry {
        public EventPenaltyShots(MatchParser match) : base(match) {
            this.Type = EventType.PenaltyShots;
        }
        public int HostTeamResult { get; set; }
        public int GuestTeamResult { get; set; }
        public override void UpdateText() {
            this.AddLine("Penalty shoot-out! [" + this.HostTeamResult + "] vs [" + this.GuestTeamResult + "]");
            // Equal results go to the guest: 3 vs 3 gives index 1.
            int winningTeam = (this.HostTeamResult > this.GuestTeamResult) ? 0 : 1;
            this.AddLine(this.MatchParser.GetTeamName(winningTeam) + " wins the match!");
        }
    }
    class EventKickOffEventCancelled : EventEntry {
        public EventKickOffEventCancelled(MatchParser match) : base(match) {
            this.Type = EventType.KickOffEventCancelled;
        }
        public int EventCancelled { get; set; }
        public int MeteoCancelled { get; set; }
        public string StadiumStructure { get; set; } = "";
        public override void UpdateText() {
            // Only the structure name is shown; EventCancelled and MeteoCancelled are not printed.
            this.AddLine("Kick-off event cancelled by " + this.StadiumStructure + "!");
        }
    }
}
