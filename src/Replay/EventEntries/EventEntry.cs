/*
 * These types build the text shown for a replay event. EventEntry holds the text, the display
 * style and the owning MatchParser. Subclasses set Type in their constructor and override
 * UpdateText, which fills Text and Description through AddLine and AddError. EventKickOffTable
 * renders a kick-off table roll from its dice and fields, using MatchParser to look up teams. Each
 * EventPlayerInvaded holds one player's pitch invasion roll; the kick-off event collects them in
 * PlayerInvadedEvents and lists them in EventDetails. AddError also reads theme colors from the
 * running WPF App and writes to the match logger.
 */
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Utils;
using System;
using System.Windows;

namespace BB2Replayer.Replay.EventEntries {
    /// <summary>
    /// One player's pitch invasion roll. GetText reads PlayerParser.Player without a null check, so
    /// PlayerParser must be set first.
    /// </summary>
    class EventPlayerInvaded {
        public int PlayerId { get; set; }
        public PlayerParser PlayerParser { get; set; }
        /// <summary>
        /// Success depends only on Die &gt;= 6, and the stunned note depends only on Stunned. For
        /// example, Die 4 and Stunned 1 give "Pitch invasion roll for &lt;name&gt; 6+: [4],
        /// Failure! &lt;name&gt; is stunned."
        /// </summary>
        public string GetText() {
            var st = new System.Text.StringBuilder();
            st.Append("Pitch invasion roll for " + PlayerParser.Player.Name + " 6+: [" + Die.ToString() + "], ");
            if (Die >= 6) { st.Append("Success!"); } else { st.Append("Failure!"); }
            if (Stunned > 0) { st.Append(" " + PlayerParser.Player.Name + " is stunned."); }
            return st.ToString();
        }
        public int Die { get; set; }
        public int Stunned { get; set; }
    }


    class EventKickOffTable : EventEntry {
        /// <summary>
        /// Has no initializer, so it must be assigned before UpdateText, which requires exactly two
        /// entries and prints them as the kick-off roll.
        /// </summary>
        public System.Collections.Generic.List<int> ListDice;
        /// <summary>
        /// For Changing Weather, EventMessage sums these dice through LuckParser.GetDiceSum and
        /// casts the sum to WeatherType.
        /// </summary>
        public System.Collections.Generic.List<int> ListSubDice;
        public System.Collections.Generic.List<EventPlayerInvaded> PlayerInvadedEvents = new System.Collections.Generic.List<EventPlayerInvaded>();
        public EventKickOffTable(MatchParser match) : base(match) {
            this.Type = EventType.KickOffTable;
        }
        public int Event { get; set; }
        public Types.KickOffTableType KickOffType { get; set; }
        public int Die { get; set; }
        public int Meteo { get; set; }
        public int RiotType { get; set; }
        /// <summary>
        /// EventMessage reads -1 as both teams, 0 as the host and 1 as the guest. Any other value
        /// throws for Cheering Fans and Brilliant Coaching.
        /// </summary>
        public int WinningTeam { get; set; }
        public int Player1 { get; set; }
        public int Player2 { get; set; }
        /// <summary>
        /// These are the raw die results per team. EventDetails adds them to FAME plus either
        /// cheerleaders or assistant coaches.
        /// </summary>
        public int HostTeamResult { get; set; }
        public int GuestTeamResult { get; set; }
        /// <summary>
        /// Makes up to three lines. The dice and name (plus " - message." when the message isn't
        /// empty) become Text. The type's description and EventDetails go to Description, and
        /// AddLine skips them when they are blank.
        /// </summary>
        public override void UpdateText() {
            if (ListDice.Count != 2) {
                throw new Exception("Did not get two dice rolls associated with kickoff event as expected!");
            }
            // For example, dice 3 and 4 on a Riot with RiotType 0 give "Kickoff [3][4]: Riot -
            // Turn marker is moved forward one turn."
            string text = "Kickoff [" + ListDice[0].ToString() + "][" + ListDice[1].ToString() + "]: " + this.EventString();
            if (this.EventMessage() != "")
                text += " - " + this.EventMessage() + ".";
            this.AddLine(text);
            this.AddLine(KickOffType.GetDescription());
            this.AddLine(this.EventDetails());
        }
        /// <summary>
        /// Only Cheering Fans, Brilliant Coaching, Quick Snap, Blitz and Pitch Invasion produce
        /// text. Every other type returns "", which UpdateText's AddLine then drops.
        /// </summary>
        public string EventDetails() {
            string ret = "";
            switch (KickOffType) {
                case Types.KickOffTableType.CheeringFans: {
                        // Team index 0 is the host and 1 is the guest, matching HostTeamResult and
                        // GuestTeamResult.
                        TeamParser hostTeam = MatchParser.GetTeamParser(0);
                        TeamParser guestTeam = MatchParser.GetTeamParser(1);
                        // For example, 2 cheerleaders, FAME 1 and a roll of 4 give a host total of
                        // 7, printed as "7  ([4] + 1 (FAME) + 2 (Cheerleaders))".
                        int hostResult = hostTeam.Cheerleaders + hostTeam.FAME + HostTeamResult;
                        int guestResult = guestTeam.Cheerleaders + guestTeam.FAME + GuestTeamResult;
                        ret = hostTeam.Team.Name + ": " + hostResult.ToString() + "  ([" + HostTeamResult.ToString() + "] + " +
                                               hostTeam.FAME.ToString() + " (FAME) + " + hostTeam.Cheerleaders.ToString() + " (Cheerleaders))\n";
                        ret += guestTeam.Team.Name + ": " + guestResult.ToString() + "  ([" + GuestTeamResult.ToString() + "] + " +
                                                guestTeam.FAME.ToString() + " (FAME) + " + guestTeam.Cheerleaders.ToString() + " (Cheerleaders))";
                        break;
                    }
                case Types.KickOffTableType.BrilliantCoaching: {
                        TeamParser hostTeam = MatchParser.GetTeamParser(0);
                        TeamParser guestTeam = MatchParser.GetTeamParser(1);
                        int hostResult = hostTeam.AssistantCoaches + hostTeam.FAME + HostTeamResult;
                        int guestResult = guestTeam.AssistantCoaches + guestTeam.FAME + GuestTeamResult;
                        ret = hostTeam.Team.Name + ": " + hostResult.ToString() + "  ([" + HostTeamResult.ToString() + "] + " +
                                               hostTeam.FAME.ToString() + " (FAME) + " + hostTeam.AssistantCoaches + " (Coaches))\n";
                        ret += guestTeam.Team.Name + ": " + guestResult.ToString() + "  ([" + GuestTeamResult.ToString() + "] + " +
                                                guestTeam.FAME.ToString() + " (FAME) + " + guestTeam.AssistantCoaches + " (Coaches))";
                        break;
                    }
                case Types.KickOffTableType.QuickSnap: {
                        // ActiveTeam is read as the kicking team, so (ActiveTeam + 1) % 2 picks
                        // the receiver: 0 gives 1 and 1 gives 0.
                        TeamParser team = MatchParser.GetTeamParser(((ActiveTeam + 1) % 2));
                        ret = "Players on the receiving team, " + team.Team.Name + ", are allowed to move one square";
                        break;
                    }
                case Types.KickOffTableType.Blitz: {
                        // The same ActiveTeam index is used directly here, because Blitz names the
                        // kicking team.
                        TeamParser team = MatchParser.GetTeamParser(ActiveTeam);
                        ret = "The kicking team, " + team.Team.Name + ", receives a free 'bonus' turn";
                        break;
                    }
                case Types.KickOffTableType.PitchInvasion: {
                        System.Text.StringBuilder st = new System.Text.StringBuilder();
                        foreach (var e in PlayerInvadedEvents) {
                            // FAME comes from the team opposite the invaded player, index (TeamId
                            // + 1) % 2. The die and FAME are only printed side by side, and the
                            // outcome word comes from Stunned alone.
                            int fame = MatchParser.GetTeamParser((e.PlayerParser.TeamId + 1) % 2).FAME;
                            if (st.Length > 0) { st.Append("\n"); }
                            st.Append(e.PlayerParser.Player.Name + " 6+: [" + e.Die.ToString() + "]+" + fame.ToString() + ": " + (e.Stunned > 0 ? "Stunned" : "No effect"));
                        }
                        // Returns at once with one line per invaded player; an empty list gives
                        // "".
                        return st.ToString();
                    }
                default: {
                        break;
                    }
            }
            return ret;
        }
        /// <summary>
        /// An Unknown type throws, so an event whose type was never set can't be rendered. Unlisted
        /// values fall back to text that shows the raw Event number.
        /// </summary>
        public string EventString() {
            switch (this.KickOffType) {
                case Types.KickOffTableType.GetTheRef: { return "Get the Ref"; }
                case Types.KickOffTableType.Riot: { return "Riot"; }
                case Types.KickOffTableType.PerfectDefence: { return "Perfect Defence"; }
                case Types.KickOffTableType.HighKick: { return "High Kick"; }
                case Types.KickOffTableType.CheeringFans: { return "Cheering Fans"; }
                case Types.KickOffTableType.ChangingWeather: { return "Changing Weather"; }
                case Types.KickOffTableType.BrilliantCoaching: { return "Brilliant Coaching"; }
                case Types.KickOffTableType.QuickSnap: { return "Quick Snap!"; }
                case Types.KickOffTableType.Blitz: { return "Blitz!"; }
                case Types.KickOffTableType.ThrowARock: { return "Throw a Rock"; }
                case Types.KickOffTableType.PitchInvasion: { return "Pitch Invasion"; }
                // Throwing here stops UpdateText before any line is added.
                case Types.KickOffTableType.Unknown: {
                        throw new Exception("EventKickOffTable is uninitialized");
                    }
                default: {
                        return "TODO Unknown Kick-off event " + Event.ToString();
                    }
            }
        }
        /// <summary>
        /// Quick Snap and Blitz return "", so UpdateText leaves off the " - " suffix, and their
        /// text comes from EventDetails instead.
        /// </summary>
        public string EventMessage() {
            switch (KickOffType) {
                case Types.KickOffTableType.GetTheRef: { return "Each team gets an additional bribe"; }
                case Types.KickOffTableType.Riot: {
                        // RiotType 0 means forward and 1 means backward. Other values produce a
                        // message rather than an exception.
                        switch (RiotType) {
                            case 0: { return "Turn marker is moved forward one turn"; }
                            case 1: { return "Turn marker is moved backward one turn"; }
                            default: { return "Unexpected riot type " + RiotType.ToString(); }
                        }
                    }
                case Types.KickOffTableType.PerfectDefence: { return "Defending team may set up its players in a new legal formation"; }
                case Types.KickOffTableType.HighKick: { return "Receiving team chooses a player to place under the ball"; }
                case Types.KickOffTableType.CheeringFans: {
                        switch (WinningTeam) {
                            case -1: { return "Both teams get an extra re-roll this half"; }
                            case 0: { return MatchParser.GetTeamName(0) + " gets an extra re-roll this half"; }
                            case 1: { return MatchParser.GetTeamName(1) + " gets an extra re-roll this half"; }
                            default: { throw new Exception("Unexecpted WinningTeam " + WinningTeam.ToString() + " in Cheering Fans event"); }
                        }
                    }
                case Types.KickOffTableType.ChangingWeather: {
                        string name;
                        try {
                            // If summing or labelling fails, the failure is recorded as two error
                            // lines. The exception message then becomes the displayed name, so
                            // rendering goes on.
                            Types.WeatherType wt = (Types.WeatherType)LuckParser.GetDiceSum(ListSubDice);
                            name = wt.GetLabel();
                        } catch (Exception e) {
                            AddError("Failed to get weather name: " + e.Message);
                            AddError("Event: " + Event.ToString() + ", ListDice count " + ListDice.Count.ToString() + ", KickOffType " + KickOffType.ToString());
                            name = e.Message;
                        }
                        return name;
                    }
                case Types.KickOffTableType.BrilliantCoaching: {
                        switch (WinningTeam) {
                            case -1: { return "Both teams get an extra re-roll this half"; }
                            case 0: { return MatchParser.GetTeamName(0) + " gets an extra re-roll this half"; }
                            case 1: { return MatchParser.GetTeamName(1) + " gets an extra re-roll this half"; }
                            default: { throw new Exception("Unexecpted WinningTeam " + WinningTeam.ToString() + " in Brilliant Coaching event"); }
                        }
                    }
                case Types.KickOffTableType.QuickSnap: { return ""; }
                case Types.KickOffTableType.Blitz: { return ""; }
                case Types.KickOffTableType.ThrowARock: { return "An enraged fan hurls a large rock at one of the players on the opposing team"; }
                case Types.KickOffTableType.PitchInvasion: { return "Enraged fans invade the ptich"; }
                case Types.KickOffTableType.Unknown: { throw new Exception("EventKickOffTable is uninitialized"); }
                default: { return "TODO - Unknown Kick-off event"; }
            }
        }
    }

    /// <summary>
    /// Text and Description have private setters, so subclasses can fill them only through AddLine
    /// and AddError.
    /// </summary>
    public abstract class EventEntry {
        protected EventEntry(MatchParser match) { MatchParser = match; }

        /// <summary>
        /// Stays -1 until it is assigned, and that value then appears in AddError's log entries.
        /// </summary>
        public int EventId { get; set; } = -1;
        public string Text { get; private set; } = "";
        public string Description { get; private set; } = ""; // For multi-line descriptions 

        /// <summary>
        /// These are plain strings. AddError replaces FontColor with the theme's fail color, and
        /// EventEndTurn sets FontWeight to Bold.
        /// </summary>
        public string FontWeight { get; set; } = "Normal";
        public string FontColor { get; set; } = "White";
        public string BorderColor { get; set; } = "Pink";

        public MatchParser MatchParser { get; set; }
        public EventType Type { get; set; }
        public LuckEvent LuckEvent { get; set; }
        /// <summary>
        /// -1 until it is set. EventKickOffTable treats it as the kicking team's index.
        /// </summary>
        public int ActiveTeam { get; set; } = -1;

        // First line goes to Text, remaining lines to Description:
        public void AddLine(string line) {
            // Blank lines are dropped, so a missing detail never fills Text. For example, adding
            // "a", "", "b" and "c" leaves Text "a" and Description "b" and "c" on two lines.
            if (string.IsNullOrWhiteSpace(line)) { return; }
            if (Text.Length == 0) { Text = line; return; }
            if (Description.Length == 0) { Description = line; return; }
            Description = Description + "\n" + line;
        }

        public void AddError(string line) {
            // Unlike AddLine, an empty error is replaced rather than dropped, so every call leaves
            // a visible line and a log entry.
            if (string.IsNullOrWhiteSpace(line)) { line = "Empty error message"; }
            if (Text.Length == 0) { Text = line; }
            else if (Description.Length == 0) { Description = line; }
            else { Description = Description + "\n" + line; }
            // Needs the running Application to be App, with Settings and a Theme. Otherwise the
            // as-cast gives null and the next line throws.
            App app = System.Windows.Application.Current as App;
            FontColor = app.Settings.Theme.Fail;
            // The event id is appended so the log entry can be matched to its event.
            this.MatchParser.Logger.Error(line + " [Event " + EventId.ToString() + "]");
        }

        /// <summary>
        /// AddLine never clears Text or Description, so calling this again appends to the existing
        /// lines rather than replacing them.
        /// </summary>
        public abstract void UpdateText();
    }
}
