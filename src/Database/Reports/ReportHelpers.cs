/*
 * Builds the text of a PHP report script and gathers the competition statistics that such reports
 * show. ReportBuilder appends everything to one StringBuilder, in this order: a header, then
 * tables and rows, then a footer. GetReportString then returns the whole script. Its hall-of-fame
 * methods share listindex, col and _divideByPlayed: NewHoFTable resets the count and picks the
 * layout, and the row methods return true once a table is full. ReportHelpers walks a
 * competition's rounds in ascending key order and folds matches into team standings, player
 * standings, match summaries and player status lists. PlayerStanding holds one player's running
 * totals and the comparisons used to rank them.
 */
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BB2Replayer.Database.Reports
{
    /// <summary>
    /// Emits PHP function calls as text and never runs them, so the output is only as right as the
    /// order in which callers invoke its methods.
    /// </summary>
    class ReportBuilder
    {
        /// <summary>
        /// Single buffer that every method appends to. Nothing clears it, so one instance produces
        /// exactly one report.
        /// </summary>
        private StringBuilder strb = new StringBuilder();

        /// <summary>
        /// Row limit per hall-of-fame table: the row methods return true once three rows have been
        /// added since the last NewHoFTable.
        /// </summary>
        private static int MaxTopListEntries { get; } = 3;
        /// <summary>
        /// Number of hall-of-fame tables per group. col cycles 0, 1, 2, and only a table started at
        /// 0 gets the "NewRow" table type.
        /// </summary>
        private const int columns = 3;
        /// <summary>
        /// listindex counts rows in the current hall-of-fame table; col is the position of the next
        /// table within its group of three.
        /// </summary>
        private int listindex = 0,
                    col = 0;

        /// <summary>
        /// Set by NewHoFTable and read by both GetValueString overloads to decide whether a
        /// per-game average is printed before the total.
        /// </summary>
        private bool _divideByPlayed = true;

        public string GetReportString()
        {
            return strb.ToString();
        }

        /// <summary>
        /// Must be called first, because it writes the opening PHP tag that ReportFooter later
        /// closes. The type and id go into a PHP block comment unescaped; only the PageHeader
        /// argument is escaped.
        /// </summary>
        public void ReportHeader(Database db, string type, string id, bool pageHeader = true)
        {
            strb.Append("<?php\n");
            strb.Append("\n/* " + type + " report ID " + id + " */\n\n");

            string clientVersion = FileUtils.GetBB2ReplayerVersionString();
            clientVersion = clientVersion.Substring(0, clientVersion.LastIndexOf('.'));
            strb.Append("ClientVersion( \"" + clientVersion + "\" );\n");

            strb.Append("DatabaseReportVersion( " + db.ReportVersion.ToString() + " );\n");

            // Callers that print their own heading pass pageHeader false, and the script then
            // starts straight with the version calls.
            if (pageHeader) strb.Append("PageHeader(\"" + EscapePhpString(type) + "\");\n\n");
        }
        /// <summary>
        /// Call last. Rows added after this land outside the PHP block and after RenderReport.
        /// </summary>
        public void ReportFooter()
        {
            strb.Append("\nRenderReport();\n");
            strb.Append("?>\n");
        }

        public void NewTable(string type = "")
        {
            strb.Append("\nNewTable();\n");
            // An empty type emits only NewTable(), leaving the table type to whatever the PHP side
            // uses by default.
            if (type.Length > 0) strb.Append("SetTableType(\"" + EscapePhpString(type) + "\");\n");
        }

        /// <summary>
        /// Backslashes are doubled first, so the backslashes added before quotes and dollar signs
        /// are not doubled again. For example, a"b$c becomes a\"b\$c. Escaping the dollar sign
        /// stops PHP from interpolating variables inside double-quoted strings.
        /// </summary>
        private static string EscapePhpString(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$");
        }

        public void SetSymmetrical()
        {
            strb.Append("SetSymmetrical();\n");
        }

        public void SetCellWidthGroup(int groupId)
        {
            strb.Append("SetCellWidthGroup(" + groupId.ToString() + ");\n");
        }

        public void SetTableCenterStart()
        {
            strb.Append("SetTableCenterStart();\n");
        }

        public void SetTableCenterEnd()
        {
            strb.Append("SetTableCenterEnd();\n");
        }

        /// <summary>
        /// Emits three calls per row. For example, NewRow("bold", "ID", "Name") writes NewRow(
        /// "bold" ); RowId( "ID" ); CustomCells( "Name" );. The id and every cell are turned into
        /// text with ToString, so a null id or cell throws NullReferenceException. With no cells it
        /// writes CustomCells( ) with nothing inside.
        /// </summary>
        public void NewRow(string style, object id, params object[] args)
        {
            bool first = true;
            strb.Append("NewRow( \"" + EscapePhpString(style) + "\" );\n");
            strb.Append("RowId( \"" + EscapePhpString(id.ToString()) + "\" );\n");

            strb.Append("CustomCells( ");
            foreach (object obj in args)
            {
                String objString = obj.ToString();
                objString = EscapePhpString(objString);

                // The flag puts a comma before every cell except the first, so no trailing
                // separator is written.
                if (first)
                    first = false;
                else
                    strb.Append(", ");
                strb.Append("\"" + objString + "\"");
            }
            strb.Append(" );\n");
        }

        /// <summary>
        /// Writes the integers as quoted strings in a PHP array: (0, 0, 2) gives ColumnAlignments(
        /// array( "0", "0", "2" ) );. No escaping is needed because an int's text holds only digits
        /// and a minus sign.
        /// </summary>
        public void ColumnAlignments(params int[] args)
        {
            bool first = true;
            strb.Append("ColumnAlignments( array( ");
            foreach (int i in args)
            {
                String s = i.ToString();

                if (first)
                    first = false;
                else
                    strb.Append(", ");
                strb.Append("\"" + s + "\"");
            }
            strb.Append(" ) );\n");
        }

        /// <summary>
        /// Same output shape as ColumnAlignments, under the PHP name ColumnBolds.
        /// </summary>
        public void ColumnBolds(params int[] args)
        {
            bool first = true;
            strb.Append("ColumnBolds( array( ");
            foreach (int i in args)
            {
                String s = i.ToString();

                if (first)
                    first = false;
                else
                    strb.Append(", ");
                strb.Append("\"" + s + "\"");
            }
            strb.Append(" ) );\n");
        }

        /// <summary>
        /// Starts one hall-of-fame table and must come before its rows, because it resets the row
        /// count and the average flag they use. Across calls: col 0 gives NewTable("NewRow") and
        /// width group 10, col 1 gives a plain table and group 11, col 2 gives group 12, and the
        /// fourth call starts a new group again.
        /// </summary>
        public void NewHoFTable(string name, string owner, string merit, bool divideByPlayed = true)
        {
            listindex = 0;
            _divideByPlayed = divideByPlayed;
            // col is already kept in 0..2 by the modulo below, so this is true only for the first
            // table of each group.
            if (col % columns == 0)
            {
                NewTable("NewRow");
            }
            else
            {
                NewTable();
            }

            ColumnAlignments(0, 0, 2);
            SetCellWidthGroup(col + 10);
            // The header row always has the id "ID" and three cells: name, owner and the merit
            // heading.
            NewRow("bold", "ID", name, owner, merit);

            col++;
            col %= columns;
        }

        /// <summary>
        /// Adds one ranked player row and returns true when the table reaches MaxTopListEntries, so
        /// the caller can stop. A value of 0 writes a row of dashes, which still counts toward the
        /// limit. The printed figure is the value passed in, averaged over entry.Value.Played.
        /// </summary>
        public bool NewPlayerHoFRow(KeyValuePair<int, PlayerStanding> entry, int value)
        {
            bool hit = false;
            if (value == 0)
            {
                NewRow("normal", "-", "-", "-", "-");
            }
            else
            {
                NewRow("normal", entry.Key, entry.Value.Name, entry.Value.Team, GetValueString(value, entry.Value.Played));
            }
            // The pre-increment counts this row, so the third row returns true.
            if (++listindex >= MaxTopListEntries)
            {
                hit = true;
            }
            return hit;
        }

        /// <summary>
        /// Team version of the player row: team name and coach fill the cells, with the same dash
        /// row for zero and the same limit of three.
        /// </summary>
        public bool NewTeamHoFRow(KeyValuePair<int, TeamStanding> entry, int value)
        {
            bool hit = false;
            if (value == 0)
            {
                NewRow("normal", "-", "-", "-", "-");
            }
            else
            {
                NewRow("normal", entry.Key, entry.Value.Team, entry.Value.Coach, GetValueString(value, entry.Value.Played));
            }
            if (++listindex >= MaxTopListEntries)
            {
                hit = true;
            }
            return hit;
        }

        /// <summary>
        /// Overload for fractional team values such as luck. A value above 9999 adds no row, does
        /// not count toward the limit and returns false, so the caller moves on to the next entry.
        /// </summary>
        public bool NewTeamHoFRow(KeyValuePair<int, TeamStanding> entry, double value)
        {
            bool hit = false;
            if (value > 9999)
            {
                return false;
            }
            if (value == 0)
            {
                NewRow("normal", "-", "-", "-", "-");
            }
            else
            {
                NewRow("normal", entry.Key, entry.Value.Team, entry.Value.Coach, GetValueString(value, entry.Value.Played));
            }
            if (++listindex >= MaxTopListEntries)
            {
                hit = true;
            }
            return hit;
        }

        /// <summary>
        /// Builds "(average) total" when averaging is on, for example total 7 and played 3 give
        /// "(2.33) 7", and total 250 and played 2 give "(125) 250". The division runs before the
        /// flag is read, so played must be nonzero in every case.
        /// </summary>
        private string GetValueString(int total, int played)
        {
            decimal average = decimal.Divide(total, played);

            string valueString = "";
            if (_divideByPlayed)
            {
                valueString += "(";
                // An average above 100 is rounded to a whole number to keep the cell short. An
                // average of exactly 100 still shows "100.00".
                if (average > 100)
                {
                    valueString += string.Format("{0:0}", average);
                }
                else
                {
                    valueString += string.Format("{0:0.00}", average);
                }
                valueString += ") ";
            }
            valueString += total.ToString();

            return valueString;
        }

        /// <summary>
        /// Fractional version of the value string. Custom format sections force a sign: positive
        /// values get "+", negative get "-", and zero gets a leading space. For example, total 1.5
        /// and played 2 give "(+0.75) +1.50".
        /// </summary>
        private string GetValueString(double total, int played)
        {
            if (_divideByPlayed)
            {
                double average = total / played;
                return string.Format("({0:+0.00;-0.00; 0.00}) {1:+0.00;-0.00; 0.00}", average, total);
            }
            else
            {
                return string.Format("{0:+0.00;-0.00; 0.00}", total);
            }
        }
    }

    /// <summary>
    /// Static aggregation helpers. Each walks the competition's rounds sorted by dictionary key and
    /// builds plain result objects for reports.
    /// </summary>
    class ReportHelpers
    {
        /// <summary>
        /// Folds every match into one TeamStanding per team LobbyId, counting both sides of each
        /// match. The standings are then sorted with TeamStanding.CompareTo, and ranks 1, 2, 3 and
        /// so on are given in the sorted order.
        /// </summary>
        public static List<KeyValuePair<int, TeamStanding>> GetTeamStandings(ContentLeague.Competition competition)
        {
            Dictionary<int, TeamStanding> standings = new Dictionary<int, TeamStanding>();
            foreach (KeyValuePair<int, ContentLeague.ContentCompetition.Round> pair in competition.Rounds.OrderBy(key => key.Key))
            {
                foreach (Match match in pair.Value.GetMatches())
                {
                    // 0 and 1 are cast to Types.TeamType, so each match is processed once from
                    // each side's point of view.
                    for (int teamType = 0; teamType < 2; teamType++)
                    {
                        Team team;
                        try
                        {
                            team = match.GetTeam((Types.TeamType)teamType);
                        }
                        catch (Exception e)
                        {
                            // A failed or null team lookup aborts the whole aggregation with a
                            // general Exception. Partial standings are never returned.
                            throw new Exception("Match does not have proper references to participating teams (" + e.Message + ")");
                        }
                        if (team == null)
                        {
                            throw new Exception("Match does not have proper references to participating teams");
                        }
                       
                        ContentTeam.TeamMatch teamMatch;
                        try
                        {
                            teamMatch = match.GetTeamMatch((Types.TeamType)teamType);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Match does not have proper references to participating team matches (" + e.Message + ")");
                        }
                        if (teamMatch == null)
                        {
                            throw new Exception("Match does not have proper references to participating team matches");
                        }

                        ContentTeam.TeamMatch oppTeamMatch;
                        try
                        {
                            // (teamType + 1) % 2 picks the other side: 0 gives 1 and 1 gives 0.
                            oppTeamMatch = match.GetTeamMatch((Types.TeamType)((teamType + 1) % 2));
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Match does not have proper references to participating team matches (other) (" + e.Message + ")");
                        }
                        if (oppTeamMatch == null)
                        {
                            throw new Exception("Match does not have proper references to participating team matches (other)");
                        }

                        // The first match seen for a team creates its standing. Later matches of
                        // that team add to the same object.
                        if (!standings.ContainsKey(team.LobbyId))
                        {
                            standings[team.LobbyId] = new TeamStanding(team.Name);
                        }

                        TeamStanding standing = standings[team.LobbyId];
                        // The team instance, coach, race and, further down, TeamValue are
                        // overwritten on every match, so each keeps the value from the last match
                        // processed.
                        standing.TeamInstance = team;
                        standing.Coach = team.CoachName;
                        standing.Played++;
                        standing.Race = team.Race.GetLabel();
                        int td = teamMatch.InflictedTouchdowns;
                        int oppTd = oppTeamMatch.InflictedTouchdowns;
                        standing.TDF += td;
                        standing.TDA += oppTd;
                        // TDiff is recomputed from the running totals instead of accumulated, so
                        // it always equals TDF minus TDA.
                        standing.TDiff = standing.TDF - standing.TDA;
                        if (td > oppTd)
                        {
                            standing.Wins++;
                        }
                        else if (td == oppTd)
                        {
                            standing.Draws++;
                        }
                        else
                        {
                            standing.Losses++;
                        }
                        // Three points per win and one per draw: 2 wins, 1 draw and 1 loss give 7
                        // points.
                        standing.Points = (standing.Wins * 3) + standing.Draws;
                        standing.InflictedTackles += teamMatch.InflictedTackles;
                        standing.SustainedTackles += teamMatch.SustainedTackles;
                        standing.InflictedInjuries += teamMatch.InflictedInjuries;
                        standing.SustainedInjuries += teamMatch.SustainedInjuries;
                        standing.InflictedKO += teamMatch.InflictedKO;
                        standing.SustainedKO += teamMatch.SustainedKO;
                        standing.InflictedCasualties += teamMatch.InflictedCasualties;
                        standing.SustainedCasualties += teamMatch.SustainedCasualties;
                        standing.Kills += teamMatch.InflictedDead;
                        standing.Deaths += teamMatch.SustainedDead;
                        standing.MetersRunning += teamMatch.InflictedMetersRunning;
                        standing.MetersPassing += teamMatch.InflictedMetersPassing;
                        standing.Passes += teamMatch.InflictedPasses;
                        standing.Catches += teamMatch.InflictedCatches;
                        standing.Interceptions += teamMatch.InflictedInterceptions;
                        standing.Expulsions += teamMatch.SustainedExpulsions;
                        standing.Possession += teamMatch.PossessionBall;
                        standing.CashEarned += teamMatch.CashEarned;
                        standing.TeamValue = teamMatch.TeamValue;
                        // Total luck is added only when this side has it. Relative luck also needs
                        // the opponent's total, so a match missing either total adds nothing to
                        // RelativeLuck.
                        if (teamMatch.Luck.ContainsKey(Types.LuckType.Total))
                        {
                            standing.Luck += teamMatch.Luck[Types.LuckType.Total];
                            if (oppTeamMatch.Luck.ContainsKey(Types.LuckType.Total))
                            {
                                // Positive when this team was luckier than its opponent. For
                                // example, own luck 1.0 and opponent 3.5 give -2.5.
                                double rel = teamMatch.Luck[Types.LuckType.Total] - oppTeamMatch.Luck[Types.LuckType.Total];
                                standing.RelativeLuck += rel;
                                // Keeps the lowest relative luck among won matches, so
                                // BestAdversityWin marks the win achieved with the least luck
                                // compared with the opponent.
                                if (td > oppTd && rel < standing.BestAdversityWin)
                                {
                                    standing.BestAdversityWin = rel;
                                }
                            }
                        }
                    }
                }
            }

            // Dictionary order carries no meaning here; only the sort below sets the order.
            List<KeyValuePair<int, TeamStanding>> rankings = standings.ToList();
            rankings.Sort(delegate (KeyValuePair<int, TeamStanding> pair1, KeyValuePair<int, TeamStanding> pair2)
            {
                return pair1.Value.CompareTo(pair2.Value);
            });

            // Ranks are consecutive with no shared places, even when CompareTo reports two teams
            // as equal.
            int pos = 0;
            foreach (KeyValuePair<int, TeamStanding> entry in rankings)
            {
                entry.Value.Rank = ++pos;
            }

            return rankings;
        }

        /// <summary>
        /// Sums each player's per-match figures into one PlayerStanding per player LobbyId. The
        /// list comes back unsorted, so callers rank it with the Compare methods of PlayerStanding.
        /// </summary>
        public static List<KeyValuePair<int, PlayerStanding>> GetPlayerStandings(ContentLeague.Competition competition)
        {
            Dictionary<int, PlayerStanding> standings = new Dictionary<int, PlayerStanding>();
            foreach (KeyValuePair<int, ContentLeague.ContentCompetition.Round> pair in competition.Rounds.OrderBy(key => key.Key))
            {
                foreach (Match match in pair.Value.GetMatches())
                {
                    foreach (ContentPlayer.PlayerMatch playerMatch in match.GetPlayerMatches())
                    {
                        Player player = playerMatch.GetPlayer();
                        if (!standings.ContainsKey(player.LobbyId))
                        {
                            standings[player.LobbyId] = new PlayerStanding(player.Name);
                        }

                        PlayerStanding standing = standings[player.LobbyId];
                        // The team name is read again on every match, so the last write wins.
                        standing.Team = player.GetTeam().Name;
                        // Played counts PlayerMatch records, so it is one per match the player has
                        // a record in.
                        standing.Played++;
                        standing.Touchdowns += playerMatch.InflictedTouchdowns;
                        standing.InflictedTackles += playerMatch.InflictedTackles;
                        standing.SustainedTackles += playerMatch.SustainedTackles;
                        standing.InflictedCasualties += playerMatch.InflictedCasualties;
                        standing.SustainedCasualties += playerMatch.SustainedCasualties;
                        standing.InflictedInjuries += playerMatch.InflictedInjuries;
                        standing.SustainedInjuries += playerMatch.SustainedInjuries;
                        standing.InflictedKO += playerMatch.InflictedKO;
                        standing.SustainedKO += playerMatch.SustainedKO;
                        standing.Kills += playerMatch.InflictedDead;
                        standing.MetersPassing += playerMatch.InflictedMetersPassing;
                        standing.Passes += playerMatch.InflictedPasses;
                        standing.Catches += playerMatch.InflictedCatches;
                        standing.MetersRunning += playerMatch.InflictedMetersRunning;
                        standing.InflictedInterceptions += playerMatch.InflictedInterceptions;
                        standing.SustainedExpulsions += playerMatch.SustainedExpulsions;
                    }
                }
            }
            return standings.ToList();
        }

        /// <summary>
        /// One summary per match, in round order. Lookups here are not guarded, so any exception
        /// they raise reaches the caller unchanged.
        /// </summary>
        public static List<MatchStanding> GetMatchStandings(ContentLeague.Competition competition)
        {
            List<MatchStanding> matches = new List<MatchStanding>();
            foreach (KeyValuePair<int, ContentLeague.ContentCompetition.Round> pair in competition.Rounds.OrderBy(key => key.Key))
            {
                foreach (Match match in pair.Value.GetMatches())
                {
                    MatchStanding standing = new MatchStanding(match.Id);
                    // Round comes from the round's own Id, not from the dictionary key used for
                    // sorting.
                    standing.Round = pair.Value.Id;
                    standing.HomeTeam = match.GetTeam(Types.TeamType.Home).Name;
                    standing.HomeScore = match.GetTeamMatch(Types.TeamType.Home).InflictedTouchdowns;
                    standing.AwayScore = match.GetTeamMatch(Types.TeamType.Away).InflictedTouchdowns;
                    standing.AwayTeam = match.GetTeam(Types.TeamType.Away).Name;
                    standing.CompletionStatus = match.CompletionStatus;
                    matches.Add(standing);
                }
            }
            return matches;
        }

        /// <summary>
        /// Lists a team's current roster in roster-number order, with end-of-match stats taken from
        /// each player's last match.
        /// </summary>
        public static List<PlayerStatus> GetPlayerStatusList(Team team)
        {
            List<PlayerStatus> list = new List<PlayerStatus>();
            // lastRound is the round of the team's most recent match and is the reference point
            // for deciding who still counts as active.
            int lastRound = team.GetLastTeamMatch().GetMatch().RoundId;
            var players = from player in team.GetPlayers() orderby player.RosterNr select player;
            foreach (Player player in players)
            {
                ContentPlayer.PlayerMatch playerMatch = player.GetLastPlayerMatch();
                PlayerStatus status = new PlayerStatus(player.LobbyId);
                status.Name = player.Name;
                status.Type = player.Type.GetLabel();
                status.Team = player.GetTeam().Name;
                status.ShirtNr = player.RosterNr;
                status.MA = playerMatch.StatsEnd.MA;
                status.ST = playerMatch.StatsEnd.ST;
                status.AG = playerMatch.StatsEnd.AG;
                status.AV = playerMatch.StatsEnd.AV;
                status.SPP = playerMatch.StatsEnd.SPP;
                status.Level = playerMatch.StatsEnd.Level;
                status.Skills = playerMatch.GetSkillsString();
                status.Injuries = playerMatch.StatsEnd.GetCasualtiesString();
                int round = playerMatch.GetMatch().RoundId;
                // A player is kept unless their last match killed them or it was more than one
                // round before the team's last. With lastRound 5, a player who last played in
                // round 4 is kept and one from round 3 is dropped. Only a SustainedDead of exactly
                // 1 excludes a player.
                if (!(1 == playerMatch.SustainedDead || round < lastRound - 1))
                {
                    list.Add(status);
                }
            }
            return list;
        }

        /// <summary>
        /// The complement of GetPlayerStatusList across a whole competition: it collects players
        /// who died in their last match in the competition or have not played since more than one
        /// round before their team's last match.
        /// </summary>
        public static List<PlayerStatus> GetGraveyard(ContentLeague.Competition competition)
        {
            List<int> buriedPlayers = new List<int>();
            List<PlayerStatus> list = new List<PlayerStatus>();
            // A team appears in every match it played, so its roster is visited many times.
            // buriedPlayers makes sure each player is listed at most once, in the order in which
            // they first qualify.
            foreach (KeyValuePair<int, ContentLeague.ContentCompetition.Round> pair in competition.Rounds.OrderBy(key => key.Key))
            {
                foreach (Match match in pair.Value.GetMatches())
                {
                    foreach (Team team in match.GetTeams())
                    {
                        int lastRound = team.GetLastTeamMatch().GetMatch().RoundId;
                        foreach (Player player in team.GetPlayers())
                        {
                            // Players not yet listed are checked again on each visit. The result
                            // is the same each time, because it depends only on last-match data.
                            if (!buriedPlayers.Contains(player.LobbyId))
                            {
                                ContentPlayer.PlayerMatch playerMatch = player.GetLastPlayerMatchInCompetition(competition);
                                // A null match means the player has no match in this competition,
                                // so they are skipped.
                                if (playerMatch != null)
                                {
                                    PlayerStatus status = new PlayerStatus(player.LobbyId);
                                    status.Name = player.Name;
                                    status.Type = player.Type.GetLabel();
                                    status.Team = player.GetTeam().Name;
                                    status.ShirtNr = player.RosterNr;
                                    status.MA = playerMatch.StatsEnd.MA;
                                    status.ST = playerMatch.StatsEnd.ST;
                                    status.AG = playerMatch.StatsEnd.AG;
                                    status.AV = playerMatch.StatsEnd.AV;
                                    status.SPP = playerMatch.StatsEnd.SPP;
                                    status.Level = playerMatch.StatsEnd.Level;
                                    status.Skills = playerMatch.GetSkillsString();
                                    status.Injuries = playerMatch.StatsEnd.GetCasualtiesString();
                                    int round = playerMatch.GetMatch().RoundId;
                                    // Death is tested first. Both branches add the same status and
                                    // record the id.
                                    if (1 == playerMatch.SustainedDead)
                                    {
                                        list.Add(status);
                                        buriedPlayers.Add(player.LobbyId);
                                    }
                                    else if (round < lastRound - 1)
                                    {
                                        list.Add(status);
                                        buriedPlayers.Add(player.LobbyId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Running totals for one player, filled by GetPlayerStandings. Name and Team start as
    /// placeholders until the constructor and the aggregation overwrite them.
    /// </summary>
    public class PlayerStanding
    {
        public string Name { get; set; } = "no_name";
        public string Team { get; set; } = "no_team";

        public PlayerStanding(string _name)
        {
            Name = _name;
        }

        public int Played { get; set; }
        public int Touchdowns { get; set; }
        public int InflictedTackles { get; set; }
        public int SustainedTackles { get; set; }
        public int InflictedInjuries { get; set; }
        public int SustainedInjuries { get; set; }
        public int InflictedKO { get; set; }
        public int SustainedKO { get; set; }
        public int InflictedCasualties { get; set; }
        public int SustainedCasualties { get; set; }
        public int Kills { get; set; }
        public int MetersPassing { get; set; }
        public int Passes { get; set; }
        public int Catches { get; set; }
        public int MetersRunning { get; set; }
        public int InflictedInterceptions { get; set; }
        public int SustainedExpulsions { get; set; }
        /// <summary>
        /// Orders higher totals first. On equal totals, fewer games played comes first, so the same
        /// total in fewer games ranks higher. For example, 5 touchdowns in 4 games against 5 in 6
        /// returns -1. Equal totals and equal games return 0.
        /// </summary>
        private int CompareInt(int local, int other, int played, int otherPlayed)
        {
            if (local > other) return -1;
            else if (local < other) return 1;
            else if (played < otherPlayed) return -1;
            else if (played > otherPlayed) return 1;
            else return 0;
        }

        /// <summary>
        /// Each Compare method feeds one statistic into CompareInt and fits the Comparison delegate
        /// shape used by List.Sort, giving a descending ranking for that statistic.
        /// </summary>
        public int CompareTouchdowns(PlayerStanding other)
        {
            return CompareInt(this.Touchdowns, other.Touchdowns, this.Played, other.Played);
        }
        public int CompareInflictedTackles(PlayerStanding other)
        {
            return CompareInt(this.InflictedTackles, other.InflictedTackles, this.Played, other.Played);
        }
        public int CompareSustainedTackles(PlayerStanding other)
        {
            return CompareInt(this.SustainedTackles, other.SustainedTackles, this.Played, other.Played);
        }
        public int CompareInflictedCasualties(PlayerStanding other)
        {
            return CompareInt(this.InflictedCasualties, other.InflictedCasualties, this.Played, other.Played);
        }
        public int CompareSustainedCasualties(PlayerStanding other)
        {
            return CompareInt(this.SustainedCasualties, other.SustainedCasualties, this.Played, other.Played);
        }
        public int CompareInflictedInjuries(PlayerStanding other)
        {
            return CompareInt(this.InflictedInjuries, other.InflictedInjuries, this.Played, other.Played);
        }
        public int CompareSustainedInjuries(PlayerStanding other)
        {
            return CompareInt(this.SustainedInjuries, other.SustainedInjuries, this.Played, other.Played);
        }
        public int CompareInflictedKO(PlayerStanding other)
        {
            return CompareInt(this.InflictedKO, other.InflictedKO, this.Played, other.Played);
        }
        public int CompareSustainedKO(PlayerStanding other)
        {
            return CompareInt(this.SustainedKO, other.SustainedKO, this.Played, other.Played);
        }
        public int CompareKills(PlayerStanding other)
        {
            return CompareInt(this.Kills, other.Kills, this.Played, other.Played);
        }
        public int CompareMetersPassing(PlayerStanding other)
        {
            return CompareInt(this.MetersPassing, other.MetersPassing, this.Played, other.Played);
        }
        public int ComparePasses(PlayerStanding other)
        {
            return CompareInt(this.Passes, other.Passes, this.Played, other.Played);
        }
        public int CompareCatches(PlayerStanding other)
        {
            return CompareInt(this.Catches, other.Catches, this.Played, other.Played);
        }
        public int CompareMetersRunning(PlayerStanding other)
        {
            return CompareInt(this.MetersRunning, other.MetersRunning, this.Played, other.Played);
        }
        public int CompareInflictedInterceptions(PlayerStanding other)
        {
            return CompareInt(this.InflictedInterceptions, other.InflictedInterceptions, this.Played, other.Played);
        }
        /// <summary>
        /// Expulsions are ranked highest-first like every other statistic here, so the
        /// most-expelled player leads that list.
        /// </summary>
        public int CompareSustainedExpulsions(PlayerStanding other)
        {
            return CompareInt(this.SustainedExpulsions, other.SustainedExpulsions, this.Played, other.Played);
        }
    }
}
