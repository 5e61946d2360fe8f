/*
 * Turns match and competition records already in memory into PHP script text for a report page,
 * then stores each result in the database's report map. Each report is a run of calls to NewTable,
 * NewRow, RowId, CustomCells and RenderReport, wrapped in PHP open and close tags. Every cell is
 * built by GetRowString and escaped for a PHP double-quoted string. CreateMatchReport writes one
 * head-to-head table for a match. CreateCompetitionReports runs five builders that aggregate
 * rounds, matches and per-player lines into standings, halls of fame, a results list and a
 * graveyard, each setting Text first, then its MD5, type and id, before storing the report under
 * its GetReportKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using BB2Replayer.Utils;

namespace BB2Replayer.Database.ReportHelpers
{
    /// <summary>
    /// Holder of static methods only, with no fields of its own. All state lives in the Database,
    /// Match and Competition objects passed in. Their report objects are overwritten on every call.
    /// </summary>
    internal class ReportCreator
    {
        /// <summary>
        /// Caps the rows of each hall-of-fame table. With the pre-increment check used in those
        /// loops, entries one to five are written and the sixth ends the loop.
        /// </summary>
        private static int MaxTopListEntries { get; } = 5;

        /// <summary>
        /// Builds the head-to-head report for one match. Index 0 of match.teams and
        /// match.teamMatches is taken as the home side and index 1 as the away side, so both arrays
        /// must hold two entries in matching order. Every stat row has three cells (home value,
        /// label, away value), which puts the label in the middle column.
        /// </summary>
        public static void CreateMatchReport(Database database, Match match)
        {
            StringBuilder reportBuilder = new StringBuilder();
            // The output is a PHP script that only calls NewTable, NewRow, RowId, CustomCells and
            // RenderReport. The page that runs the script must define those functions.
            reportBuilder.Append("<?php\n");
            reportBuilder.Append("NewTable();\n");
            // Teams and team matches are read by position with no null check, so a missing entry
            // throws NullReferenceException when its Name or counter is read below.
            Team teamHome = match.teams[0];
            Team teamAway = match.teams[1];
            TeamMatch teamMatchHome = match.teamMatches[0];
            TeamMatch teamMatchAway = match.teamMatches[1];
            reportBuilder.Append("\n");
            // Headline row in the "big" style with an empty row id, where each team name is joined
            // to its own score. For example, home Reds with 2 touchdowns and away Blues with 1
            // give the cells "Reds 2", "-" and "1 Blues".
            reportBuilder.Append(GetRowString("big", "", new object[] { teamHome.Name + " " + teamMatchHome.InflictedTouchdowns, "-", teamMatchAway.InflictedTouchdowns + " " + teamAway.Name }));
            // The remaining rows use an empty style and an empty id. Values are boxed ints or
            // strings that GetRowString turns into text with ToString, so a null coach or race
            // name here would throw.
            reportBuilder.Append(GetRowString("", "", new object[] { teamHome.CoachName, "Coach", teamAway.CoachName }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamHome.RaceName, "Race", teamAway.RaceName }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedTackles, "Blocks", teamMatchAway.InflictedTackles }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedInjuries, "Inflicted Injuries", teamMatchAway.InflictedInjuries }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.SustainedInjuries, "Sustained Injuries", teamMatchAway.SustainedInjuries }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedKO, "Inflicted KO", teamMatchAway.InflictedKO }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.SustainedKO, "Sustained KO", teamMatchAway.SustainedKO }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedCasualties, "Inflicted Casualties", teamMatchAway.InflictedCasualties }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.SustainedCasualties, "Sustained Casualties", teamMatchAway.SustainedCasualties }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedDead, "Kills", teamMatchAway.InflictedDead }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.SustainedDead, "Deaths", teamMatchAway.SustainedDead }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedPasses, "Passes", teamMatchAway.InflictedPasses }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedInterceptions, "Interceptions", teamMatchAway.InflictedInterceptions }));
            // The distance rows print the Meters counters under Yards labels, with no conversion
            // applied to the value.
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedMetersPassing, "Yards Throwing", teamMatchAway.InflictedMetersPassing }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.InflictedMetersRunning, "Yards Rushing", teamMatchAway.InflictedMetersRunning }));
            // Expulsions use the Sustained counter for both columns, unlike the passing and
            // distance rows, which use the Inflicted counters.
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.SustainedExpulsions, "Expulsions", teamMatchAway.SustainedExpulsions }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.PossessionBall, "Ball possession", teamMatchAway.PossessionBall }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.OccupationOwn, "Ball own half", teamMatchAway.OccupationOwn }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.OccupationTheir, "Ball their half", teamMatchAway.OccupationTheir }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.CashEarned, "Cash earned", teamMatchAway.CashEarned }));
            reportBuilder.Append(GetRowString("", "", new object[] { teamMatchHome.PopularityGain, "Popularity gain", teamMatchAway.PopularityGain }));
            // Closes the script with the render call and the PHP end tag, the same ending every
            // builder in this class writes.
            reportBuilder.Append("\nRenderReport();\n");
            reportBuilder.Append("?>\n");
            // Text must be set before the MD5 on the next line, because the hash is taken from the
            // stored text and would otherwise describe an older report.
            match.MatchReport.Text = reportBuilder.ToString();
            match.MatchReport.Md5 = FileUtils.GetMd5SumStringOfString(match.MatchReport.Text);
            match.MatchReport.Type = ReportType.Match;
            // The match id is assigned as it is, while the competition builders convert their id
            // with ToString. The indexer assignment that follows replaces any report already
            // stored under the same key instead of throwing, so rebuilding a match report simply
            // overwrites it.
            match.MatchReport.Id = match.Id;

            /* Add to database */
            database.reports[match.MatchReport.GetReportKey()] = match.MatchReport;
        }

        /// <summary>
        /// Rebuilds all five competition reports in turn. Each builder gathers its own data from
        /// competition.rounds afresh; team standings are computed twice, once for the table and
        /// once for the team hall of fame. So no call depends on the result of another.
        /// </summary>
        public static void CreateCompetitionReports(Database database, Competition competition)
        {
            CreateCompetitionReportStandings(database, competition);
            CreateCompetitionReportPlayerHallOfFame(database, competition);
            CreateCompetitionReportTeamHallOfFame(database, competition);
            CreateCompetitionReportMatches(database, competition);
            CreateCompetitionReportGraveyard(database, competition);
        }


        /// <summary>
        /// Emits three PHP statements for one table row: NewRow with the style, RowId with the id,
        /// then CustomCells with every arg as a quoted, escaped string, separated by commas. For
        /// example, style "normal", id 7 and cells "Reds" and 3 give NewRow( "normal" ); then
        /// RowId( "7" ); then CustomCells( "Reds", "3" );, each on its own line. Non-strings are
        /// written through ToString, so a null id or null cell throws NullReferenceException.
        /// </summary>
        private static string GetRowString(string style, object id, params object[] args)
        {
            // Marks the first cell so that the comma separator is written only between cells and
            // never before the first one.
            bool firstLoop = true;
            string retStr = "NewRow( \"" + EscapePhpString(style) + "\" );\n";
            retStr += "RowId( \"" + EscapePhpString(id.ToString()) + "\" );\n";
            retStr += "CustomCells( ";
            foreach (var entry in args)
            {
                // Numbers pass through ToString here, so their text follows the current culture
                // before being escaped.
                string val = EscapePhpString(entry.ToString());
                if (firstLoop)
                {
                    firstLoop = false;
                }
                else
                {
                    retStr += ", ";
                }
                retStr += "\"" + val + "\"";
            }
            // With no args this still yields a CustomCells call with nothing between its
            // parentheses, so the row exists but has no cells.
            retStr += " );\n";
            return retStr;
        }

        /// <summary>
        /// Escapes text for a PHP double-quoted string. Backslashes are doubled first so that the
        /// backslashes added later for quotes and dollar signs are not doubled again. Escaping the
        /// dollar sign stops PHP from reading a name such as $x inside the quotes as a variable.
        /// Example: a"b$c becomes a\"b\$c.
        /// </summary>
        private static string EscapePhpString(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$");
        }

        /// <summary>
        /// Formats a hall-of-fame cell as the per-game average in parentheses followed by the
        /// total. decimal.Divide keeps the fraction: total 7 over 3 games gives (2.33) 7. Above 100
        /// the decimals are dropped: 500 over 3 gives (167) 500. A played count of zero throws
        /// DivideByZeroException, so callers pass only standings that recorded at least one game.
        /// </summary>
        private static string GetValueString(int total, int played)
        {
            decimal ratio = decimal.Divide(total, played);
            string ret = "";
            ret += "(";
            // The cut-off compares the average, not the total, so 150 over 2 games still keeps two
            // decimals: (75.00) 150.
            if (ratio > 100)
                ret += string.Format("{0:0}", ratio);
            else
                ret += string.Format("{0:0.00}", ratio);
            ret += ") ";
            ret += total;
            return ret;
        }


        /// <summary>
        /// Aggregates every match of the competition into one TeamStanding per team id, walking
        /// rounds in ascending key order and both sides of each match. Besides plain sums, it keeps
        /// Played, the win/draw/loss counts, points and touchdown difference current after each
        /// match. It then turns Possession into a per-game average, sorts with
        /// TeamStanding.CompareTo and numbers Rank from 1. Each call builds new objects, so callers
        /// may re-sort the returned list freely.
        /// </summary>
        public static List<KeyValuePair<int, TeamStanding>> GetTeamStandings(Competition competition)
        {
            var teamStandingsDict = new Dictionary<int, TeamStanding>();
            // Rounds are taken in ascending key order, so the last match processed for a team lies
            // in the highest-keyed round it played.
            foreach (var entry in competition.rounds.OrderBy(key => key.Key))
            {
                foreach (var match in entry.Value.matches)
                {
                    Match m = match.Value;
                    // i picks the side. The same index selects the team and its TeamMatch, and (i
                    // + 1) % 2 below selects the opponent, so 0 pairs with 1 and 1 pairs with 0.
                    for (int i = 0; i < 2; ++i)
                    {
                        // Get team
                        Team team = m.teams[i];
                        if (team == null)
                        {
                            // A missing team reference aborts the whole standings computation
                            // rather than skipping that match.
                            throw new Exception("Match does not have proper references to participating teams");
                        }
                        // Find corresponding teamMatch
                        TeamMatch teamMatch = m.teamMatches[i];
                        if (teamMatch == null)
                        {
                            throw new Exception("Match does not have proper references to participating team matches");
                        }

                        // Check if teamStanding already has entry for team
                        if (!teamStandingsDict.ContainsKey(team.Id))
                        {
                            // The first match seen for a team creates its entry, named after the
                            // team. Later matches add to the same object.
                            teamStandingsDict[team.Id] = new TeamStanding(team.Name);
                        }

                        TeamStanding teamStanding = teamStandingsDict[team.Id];

                        /* Sum up standings */
                        teamStanding.TeamInstance = team;
                        teamStanding.Coach = team.CoachName;
                        ++teamStanding.Played;
                        teamStanding.Race = team.RaceName;
                        // Both sides' touchdowns are read to decide the result. For example, 2
                        // scored against 1 conceded adds 2 to TDF, 1 to TDA and one win.
                        int selfTds = m.teamMatches[i].InflictedTouchdowns;
                        int oppTds = m.teamMatches[(i + 1) % 2].InflictedTouchdowns;
                        teamStanding.TDF += selfTds;
                        teamStanding.TDA += oppTds;
                        // TDiff is recomputed from the running totals rather than accumulated, so
                        // after each match it equals TDF minus TDA.
                        teamStanding.TDiff = teamStanding.TDF - teamStanding.TDA;
                        if (selfTds > oppTds)
                            ++teamStanding.Wins;
                        else if (selfTds == oppTds)
                            ++teamStanding.Draws;
                        else
                            ++teamStanding.Losses;
                        // Points are three per win plus one per draw, recomputed after each match.
                        // For example, 2 wins, 1 draw and 1 loss give 7 points.
                        teamStanding.Points = teamStanding.Wins * 3 + teamStanding.Draws;
                        teamStanding.InflictedTackles += teamMatch.InflictedTackles;
                        teamStanding.SustainedTackles += teamMatch.SustainedTackles;
                        teamStanding.InflictedInjuries += teamMatch.InflictedInjuries;
                        teamStanding.SustainedInjuries += teamMatch.SustainedInjuries;
                        teamStanding.InflictedKO += teamMatch.InflictedKO;
                        teamStanding.SustainedKO += teamMatch.SustainedKO;
                        teamStanding.InflictedCasualties += teamMatch.InflictedCasualties;
                        teamStanding.SustainedCasualties += teamMatch.SustainedCasualties;
                        // Kills and Deaths are fed from the InflictedDead and SustainedDead
                        // counters of the same TeamMatch.
                        teamStanding.Kills += teamMatch.InflictedDead;
                        teamStanding.Deaths += teamMatch.SustainedDead;
                        teamStanding.MetersRunning += teamMatch.InflictedMetersRunning;
                        teamStanding.MetersPassing += teamMatch.InflictedMetersPassing;
                        teamStanding.Passes += teamMatch.InflictedPasses;
                        teamStanding.Catches += teamMatch.InflictedCatches;
                        teamStanding.Interceptions += teamMatch.InflictedInterceptions;
                        teamStanding.Expulsions += teamMatch.SustainedExpulsions;
                        // Possession is only summed here. It becomes an average in the loop after
                        // all matches are read.
                        teamStanding.Possession += teamMatch.PossessionBall;
                        teamStanding.CashEarned += teamMatch.CashEarned;
                    }
                }
            }

            // Every entry was created while processing a match, so Played is at least 1 and this
            // division never divides by zero. For example, possession values of 60 and 50 over 2
            // games give 55.
            foreach (var entry in teamStandingsDict)
            {
                entry.Value.Possession = entry.Value.Possession / entry.Value.Played;
            }

            // ToList copies the pairs into a new list, so sorting and the later in-place re-sorts
            // leave the dictionary untouched.
            List<KeyValuePair<int, TeamStanding>> teamStandingsList = teamStandingsDict.ToList();
            // List.Sort is not stable, so teams that CompareTo reports as equal may come out in
            // either order and receive different ranks.
            teamStandingsList.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));
            int rank = 0;
            foreach (var team in teamStandingsList)
            {
                // Rank follows position after the sort: the first entry gets 1, the second 2, and
                // so on. Ties never share a rank.
                team.Value.Rank = ++rank;
            }

            return teamStandingsList;
        }

        /// <summary>
        /// Sums each player's per-match lines across all rounds into one PlayerStanding per player
        /// id. Played counts the PlayerMatch entries found for that player. The list is returned in
        /// dictionary order, and the hall-of-fame builder sorts it before use.
        /// </summary>
        public static List<KeyValuePair<int, PlayerStanding>> GetPlayerStandings(Competition competition)
        {
            var playerStandings = new Dictionary<int, PlayerStanding>();
            foreach (var entry in competition.rounds.OrderBy(key => key.Key))
            {
                foreach (var match in entry.Value.matches)
                {
                    // Only players with a PlayerMatch line in some match of the competition get an
                    // entry. A rostered player with no line is absent from the result.
                    foreach (var p in match.Value.playerMatches)
                    {
                        PlayerMatch playerMatch = p.Value;
                        Player player = playerMatch.player;
                        if (!playerStandings.ContainsKey(player.Id))
                        {
                            playerStandings[player.Id] = new PlayerStanding(player.Name);
                        }

                        PlayerStanding ps = playerStandings[player.Id];
                        // The team name is overwritten for each match line, so the entry keeps the
                        // team of the last line processed.
                        ps.Team = player.team.Name;

                        // Played is the per-game divisor for GetValueString and is at least 1 for
                        // every returned player.
                        ++ps.Played;
                        ps.Touchdowns += playerMatch.InflictedTouchdowns;
                        ps.InflictedTackles += playerMatch.InflictedTackles;
                        ps.SustainedTackles += playerMatch.SustainedTackles;
                        ps.InflictedCasualties += playerMatch.InflictedCasualties;
                        ps.SustainedCasualties += playerMatch.SustainedCasualties;
                        ps.InflictedInjuries += playerMatch.InflictedInjuries;
                        ps.SustainedInjuries += playerMatch.SustainedInjuries;
                        ps.InflictedKO += playerMatch.InflictedKO;
                        ps.SustainedKO += playerMatch.SustainedKO;
                        ps.Kills += playerMatch.InflictedDead;
                        ps.MetersPassing += playerMatch.InflictedMetersPassing;
                        ps.Passes += playerMatch.InflictedPasses;
                        ps.Catches += playerMatch.InflictedCatches;
                        ps.MetersRunning += playerMatch.InflictedMetersRunning;
                    }
                }
            }
            return playerStandings.ToList();
        }

        /// <summary>
        /// Lists one MatchStanding per match, in ascending round-key order, with index 0 as home
        /// and index 1 as away. Scores are each side's inflicted touchdowns. Unlike
        /// GetTeamStandings, team references are not checked here, so a null entry throws
        /// NullReferenceException.
        /// </summary>
        public static List<MatchStanding> GetMatchStandings(Competition competition)
        {
            var ret = new List<MatchStanding>();
            foreach (var round in competition.rounds.OrderBy(key => key.Key))
            {
                foreach (var match in round.Value.matches)
                {
                    Match m = match.Value;
                    MatchStanding ms = new MatchStanding(m.Id);
                    ms.Round = round.Value.Id;
                    ms.HomeTeam = m.teams[0].Name;
                    ms.HomeScore = m.teamMatches[0].InflictedTouchdowns;
                    ms.AwayScore = m.teamMatches[1].InflictedTouchdowns;
                    ms.AwayTeam = m.teams[1].Name;
                    ret.Add(ms);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds the current roster view for one team, ordered by shirt number, with values taken
        /// from the end-of-match stats of each player's last PlayerMatch. A player is listed only
        /// if that match did not record SustainedDead as exactly 1 and lies no more than one round
        /// before the team's last match. With a team last round of 5, a player last seen in round 4
        /// or 5 is listed and one last seen in round 3 is not.
        /// </summary>
        public static List<PlayerStatus> GetPlayerStatusList(Team team)
        {
            var retList = new List<PlayerStatus>();
            // The reference round comes from the team's last match, so team.LastTeamMatch and each
            // player's LastPlayerMatch must be set before calling.
            var lastRound = team.LastTeamMatch.match.round.Id;
            // OrderBy is stable, so players with equal shirt numbers keep their dictionary order.
            foreach (var entry in team.players.OrderBy(Value => Value.Value.ShirtNr))
            {
                Player player = entry.Value;
                PlayerMatch playerMatch = player.LastPlayerMatch;
                PlayerStatus ps = new PlayerStatus(player.Id);
                ps.Name = player.Name;
                ps.Type = player.TypeName;
                ps.Team = player.team.Name;
                ps.ShirtNr = player.ShirtNr;
                ps.MA = playerMatch.StatsEnd.MA;
                ps.ST = playerMatch.StatsEnd.ST;
                ps.AG = playerMatch.StatsEnd.AG;
                ps.AV = playerMatch.StatsEnd.AV;
                ps.SPP = playerMatch.StatsEnd.SPP;
                ps.Level = playerMatch.StatsEnd.Level;
                ps.Skills = playerMatch.GetSkillsString();
                ps.Injuries = playerMatch.StatsEnd.GetCasualtiesString();
                var round = playerMatch.match.round.Id;
                // The comparison treats a higher round id as a later round. The dead check uses
                // equality with 1, so any other SustainedDead value keeps the player listed.
                if (1 != playerMatch.SustainedDead && round >= lastRound - 1)
                {
                    retList.Add(ps);
                }
            }
            return retList;
        }

        /// <summary>
        /// Collects the competition's dead or dropped-out players. It walks both teams of every
        /// match in ascending round order, takes each player's last PlayerMatch within this
        /// competition, and lists the player if that match recorded SustainedDead as exactly 1 or
        /// came more than one round before the team's last match. With a team last round of 6, a
        /// living player last seen in round 4 is listed and one last seen in round 5 is not. This
        /// is the opposite of the window GetPlayerStatusList keeps.
        /// </summary>
        public static List<PlayerStatus> GetGraveyard(Competition competition)
        {
            // Holds the ids of players already listed, so a player whose team appears in many
            // matches is added once. List.Contains makes each check linear in the number listed.
            // Players that did not qualify are not recorded and are checked again each time their
            // team reappears, with the same outcome.
            var consideredIds = new List<int>();
            var retList = new List<PlayerStatus>();
            foreach (var entry in competition.rounds.OrderBy(key => key.Key))
            {
                foreach (var match in entry.Value.matches)
                {
                    Match m = match.Value;
                    for (int i = 0; i < 2; ++i)
                    {
                        var team = m.teams[i];
                        // lastRound comes from the team's overall last match, so it is the same
                        // for every match the team appears in.
                        var lastRound = team.LastTeamMatch.match.round.Id;
                        foreach (var player in team.players)
                        {
                            Player p = player.Value;
                            if (!consideredIds.Contains(p.Id))
                            {
                                var lastPlayerMatch = p.GetLastPlayerMatchInCompetition(competition);
                                // Players with no PlayerMatch in this competition are skipped
                                // entirely.
                                if (lastPlayerMatch != null)
                                {
                                    PlayerStatus ps = new PlayerStatus(p.Id);
                                    ps.Name = p.Name;
                                    ps.Type = p.TypeName;
                                    ps.Team = p.team.Name;
                                    ps.ShirtNr = p.ShirtNr;
                                    ps.MA = lastPlayerMatch.StatsEnd.MA;
                                    ps.ST = lastPlayerMatch.StatsEnd.ST;
                                    ps.AG = lastPlayerMatch.StatsEnd.AG;
                                    ps.AV = lastPlayerMatch.StatsEnd.AV;
                                    ps.SPP = lastPlayerMatch.StatsEnd.SPP;
                                    ps.Level = lastPlayerMatch.StatsEnd.Level;
                                    ps.Skills = lastPlayerMatch.GetSkillsString();
                                    ps.Injuries = lastPlayerMatch.StatsEnd.GetCasualtiesString();

                                    var round = lastPlayerMatch.match.round.Id;

                                    // Both branches add the same entry. The dead check comes
                                    // first, so a dead player is listed whatever round the death
                                    // happened in.
                                    if (1 == lastPlayerMatch.SustainedDead)
                                    {
                                        retList.Add(ps);
                                        consideredIds.Add(p.Id);
                                    }
                                    else if (round < lastRound - 1)
                                    {
                                        retList.Add(ps);
                                        consideredIds.Add(p.Id);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Writes the league table: a bold header row with row id "ID", then one normal row per
        /// team in the order GetTeamStandings sorted them, with the team id as row id.
        /// </summary>
        private static void CreateCompetitionReportStandings(Database database, Competition competition)
        {
            StringBuilder reportBuilder = new StringBuilder();
            List<KeyValuePair<int, TeamStanding>> teamStandings = GetTeamStandings(competition);
            reportBuilder.Append("<?php\n");
            reportBuilder.Append("NewTable();\n\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Rank", "Team", "Coach", "Race", "Played", "Wins", "Draws", "Losses", "TD+", "TD-", "TD+/-", "Points" }));
            // rankValue counts 1, 2, 3 along the sorted list. This gives the same numbers as the
            // Rank that GetTeamStandings assigned in that same order.
            int rankValue = 1;
            foreach (var team in teamStandings)
            {
                var stats = team.Value;
                reportBuilder.Append(GetRowString("normal", team.Key, new object[] { rankValue++, stats.Team, stats.Coach, stats.Race, stats.Played, stats.Wins, stats.Draws, stats.Losses, stats.TDF, stats.TDA, stats.TDiff, stats.Points }));
            }
            reportBuilder.Append("\nRenderReport();\n");
            reportBuilder.Append("?>\n");
            competition.StandingsReport.Text = reportBuilder.ToString();
            competition.StandingsReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.StandingsReport.Text);
            competition.StandingsReport.Type = ReportType.Standings;
            // All five competition reports use this same id string and differ in the Type they
            // set.
            competition.StandingsReport.Id = competition.Id.ToString();
            database.reports[competition.StandingsReport.GetReportKey()] = competition.StandingsReport;
        }

        /// <summary>
        /// Writes the results list as a single table. For each round, in ascending key order, a
        /// boldCentered header row puts "Round " plus the round id in the middle of five cells. It
        /// is followed by one row per match laid out as home name, home score, "-", away score,
        /// away name. Every row has an empty row id.
        /// </summary>
        private static void CreateCompetitionReportMatches(Database database, Competition competition)
        {
            StringBuilder reportBuilder = new StringBuilder();
            reportBuilder.Append("<?php\n");
            reportBuilder.Append("NewTable();\n");
            foreach (var entry in competition.rounds.OrderBy(key => key.Key))
            {
                // The empty cells pad the header to five columns so its label lines up with the
                // score column of the match rows.
                reportBuilder.Append(GetRowString("boldCentered", "", new object[] { "", "", "Round " + entry.Value.Id, "", "" }));
                foreach (var match in entry.Value.matches)
                {
                    Match m = match.Value;
                    reportBuilder.Append(GetRowString("normal", "", new object[] { m.teams[0].Name, m.teamMatches[0].InflictedTouchdowns, "-", m.teamMatches[1].InflictedTouchdowns, m.teams[1].Name }));
                }
            }

            reportBuilder.Append("\nRenderReport();\n");
            reportBuilder.Append("?>\n");
            competition.MatchesReport.Text = reportBuilder.ToString();
            competition.MatchesReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.MatchesReport.Text);
            competition.MatchesReport.Type = ReportType.Matches;
            competition.MatchesReport.Id = competition.Id.ToString();
            database.reports[competition.MatchesReport.GetReportKey()] = competition.MatchesReport;
        }

        /// <summary>
        /// One hall-of-fame row for a player: name, team, and GetValueString of the given stat over
        /// the player's Played, with the player id as row id. For example, 9 touchdowns in 4 games
        /// show as (2.25) 9.
        /// </summary>
        private static string GetPlayerHoFRowString(KeyValuePair<int, PlayerStanding> entry, int total)
        {
            return GetRowString("normal", entry.Key, new object[] { entry.Value.Name, entry.Value.Team, GetValueString(total, entry.Value.Played) });
        }

        /// <summary>
        /// Writes ten player hall-of-fame tables into one script, each opened with NewTable and a
        /// bold header, and renders once at the end. The same standings list is re-sorted in place
        /// by a GetPlayerMost helper before each table, and each helper returns that same list
        /// object. Each table shows at most MaxTopListEntries rows.
        /// </summary>
        private static void CreateCompetitionReportPlayerHallOfFame(Database database, Competition competition)
        {
            StringBuilder reportBuilder = new StringBuilder();
            // Built once and reused by every table below; only its order changes between them.
            List<KeyValuePair<int, PlayerStanding>> playerStandings = GetPlayerStandings(competition);
            int counter = 0;
            // Prefix php
            reportBuilder.Append("<?php\n");

            // Most player touchdowns
            playerStandings = GetPlayerMostTouchdowns(playerStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Top Scorer", "Team", "Touchdowns" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                // The pre-increment ends the loop on the sixth entry. With fewer than five
                // players, the table simply has fewer rows.
                if (++counter > MaxTopListEntries)
                    break;
                // A zero stat prints a placeholder row of dashes with row id "-", so players with
                // nothing recorded for this stat are not shown by name.
                if (entry.Value.Touchdowns == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.Touchdowns));
                }
            }

            // Most player inflicted tackles
            playerStandings = GetPlayerMostInflictedTackles(playerStandings);
            reportBuilder.Append("NewTable();\n");
            // Header cells name the award, the team column and the stat. Body rows fill the same
            // three columns through GetPlayerHoFRowString.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Biggest Brute", "Team", "Blocks" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedTackles == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.InflictedTackles));
                }
            }

            // Most player inflicted injuries
            playerStandings = GetPlayerMostInflictedInjuries(playerStandings);
            reportBuilder.Append("NewTable();\n");
            // Injuries, KO and casualties each get their own table, sorted by the matching
            // inflicted counter and printed with the same zero placeholder.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Armour Breaker", "Team", "Injuries" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedInjuries == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.InflictedInjuries));
                }
            }

            // Most player inflicted KO
            playerStandings = GetPlayerMostInflictedKO(playerStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Mr. Sandman", "Team", "KO" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedKO == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.InflictedKO));
                }
            }

            // Most player inflicted casualties
            playerStandings = GetPlayerMostInflictedCasualties(playerStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Most Violent", "Team", "Casualties" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedCasualties == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.InflictedCasualties));
                }
            }

            // Most player kills
            playerStandings = GetPlayerMostKills(playerStandings);
            reportBuilder.Append("NewTable();\n");
            // Kills here are the summed InflictedDead lines from GetPlayerStandings.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Serial Killer", "Team", "Kills" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Kills == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.Kills));
                }
            }

            // Most yards rushed
            playerStandings = GetPlayerMostMetersRunning(playerStandings);
            reportBuilder.Append("NewTable();\n");
            // Running and passing distances come from the Meters counters and are printed
            // unconverted under Yards headers.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Top Rusher", "Team", "Yards Rushed" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.MetersRunning == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.MetersRunning));
                }
            }

            // Most yards thrown
            playerStandings = GetPlayerMostMetersPassing(playerStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Deep Thrower", "Team", "Yards Thrown" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.MetersPassing == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.MetersPassing));
                }
            }

            // Most passes
            playerStandings = GetPlayerMostPasses(playerStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Eager Passer", "Team", "Passes Completed" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Passes == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.Passes));
                }
            }

            // Most catches
            playerStandings = GetPlayerMostCatches(playerStandings);
            reportBuilder.Append("NewTable();\n");
            // Catches use the same per-game average as the other stats, so each row reads as
            // (catches per game) total.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Best Catcher", "Team", "Catches" }));
            counter = 0;
            foreach (var entry in playerStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Catches == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetPlayerHoFRowString(entry, entry.Value.Catches));
                }
            }


            // Suffix php
            reportBuilder.Append("\nRenderReport();\n");
            // All ten tables share this single RenderReport call.
            reportBuilder.Append("?>\n");
            // As in every builder, Text is set before its MD5. The report is stored with type
            // PlayerHallOfFame under the competition id.
            competition.PlayerHallOfFameReport.Text = reportBuilder.ToString();
            competition.PlayerHallOfFameReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.PlayerHallOfFameReport.Text);
            competition.PlayerHallOfFameReport.Type = ReportType.PlayerHallOfFame;
            competition.PlayerHallOfFameReport.Id = competition.Id.ToString();
            database.reports[competition.PlayerHallOfFameReport.GetReportKey()] = competition.PlayerHallOfFameReport;
        }

        /// <summary>
        /// Team counterpart of GetPlayerHoFRowString: team name, coach, and GetValueString of the
        /// stat over matches played, with the team id as row id. For example, 12 blocks over 4
        /// matches give (3.00) 12.
        /// </summary>
        private static string GetTeamHoFRowString(KeyValuePair<int, TeamStanding> entry, int total)
        {
            return GetRowString("normal", entry.Key, new object[] { entry.Value.Team, entry.Value.Coach, GetValueString(total, entry.Value.Played) });
        }

        /// <summary>
        /// Writes the team hall of fame: fifteen tables built like the player ones. Each re-sorts
        /// the list from GetTeamStandings in place and prints up to MaxTopListEntries rows, with a
        /// dash placeholder for a zero value. Most tables pass their total through
        /// GetTeamHoFRowString; possession is printed directly.
        /// </summary>
        private static void CreateCompetitionReportTeamHallOfFame(Database database, Competition competition)
        {
            StringBuilder reportBuilder = new StringBuilder();
            List<KeyValuePair<int, TeamStanding>> teamStandings = GetTeamStandings(competition);
            int counter = 0;

            // Prefix php
            reportBuilder.Append("<?php\n");

            // Most team touchdowns
            teamStandings = GetTeamMostTouchdowns(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Top Scorers", "Coach", "Touchdowns" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                // Touchdowns scored come from TDF, the sum of each match's inflicted touchdowns.
                if (entry.Value.TDF == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.TDF));
                }
            }

            // Most team inflicted tackles
            teamStandings = GetTeamMostInflictedTackles(teamStandings);
            reportBuilder.Append("NewTable();\n");
            // Blocks are the summed InflictedTackles, matching the "Blocks" label used in the
            // match report.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Biggest Brutes", "Coach", "Blocks" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedTackles == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.InflictedTackles));
                }
            }

            // Most team inflicted injuries
            teamStandings = GetTeamMostInflictedInjuries(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Armour Breakers", "Coach", "Injuries" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedInjuries == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.InflictedInjuries));
                }
            }

            // Most team inflicted KO
            teamStandings = GetTeamMostInflictedKO(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Knockout Artists", "Coach", "KO" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedKO == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.InflictedKO));
                }
            }

            // Most team inflicted casualties
            teamStandings = GetTeamMostInflictedCasualties(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Most Violent", "Coach", "Casualties" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.InflictedCasualties == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.InflictedCasualties));
                }
            }

            // Most team kills
            teamStandings = GetTeamMostKills(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Serial Killers", "Coach", "Kills" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Kills == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.Kills));
                }
            }

            // Most team yards rushed
            teamStandings = GetTeamMostMetersRunning(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Top Rushers", "Coach", "Yards Rushed" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.MetersRunning == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.MetersRunning));
                }
            }

            // Most team yards thrown
            teamStandings = GetTeamMostMetersPassing(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Deep Thrower", "Coach", "Yards Thrown" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.MetersPassing == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.MetersPassing));
                }
            }

            // Most team passes
            teamStandings = GetTeamMostPasses(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Best Passers", "Coach", "Passes Completed" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Passes == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.Passes));
                }
            }

            // Most team sustained casualties
            teamStandings = GetTeamMostSustainedCasualties(teamStandings);
            reportBuilder.Append("NewTable();\n");
            // Unlike the tables above, this one and the deaths table rank by what the team
            // suffered: SustainedCasualties and Deaths.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Frail Health", "Coach", "Casualties Sustained" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.SustainedCasualties == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.SustainedCasualties));
                }
            }

            // Most team deaths
            teamStandings = GetTeamMostDeaths(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Coffin Stuffers", "Coach", "Deaths" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Deaths == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.Deaths));
                }
            }

            // Most team possession
            teamStandings = GetTeamMostPossession(teamStandings);
            reportBuilder.Append("NewTable();\n");
            // The header row has the same three columns as the others, but the value cell here
            // holds the plain average instead of the average-and-total pair.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Control Freaks", "Coach", "Average Possession" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                // Possession was already divided by matches played in GetTeamStandings. It is
                // printed as is, because GetValueString would divide by Played a second time.
                if (entry.Value.Possession == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetRowString("normal", entry.Key, new object[] { entry.Value.Team, entry.Value.Coach, (entry.Value.Possession) }));
                }
            }

            // Most cash earned
            teamStandings = GetTeamMostCashEarned(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Fat Cats", "Coach", "Cash Earned" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.CashEarned == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    // CashEarned is a sum over matches, so it goes through GetValueString like the
                    // counters. For example, 150000 over 3 matches gives (50000) 150000, with no
                    // decimals since the average exceeds 100.
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.CashEarned));
                }
            }


            // Most team interceptions
            teamStandings = GetTeamMostInterceptions(teamStandings);
            reportBuilder.Append("NewTable();\n");
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Master Thieves", "Coach", "Interceptions" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Interceptions == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.Interceptions));
                }
            }


            // Most team expulsions
            teamStandings = GetTeamMostExpulsions(teamStandings);
            reportBuilder.Append("NewTable();\n");
            // Expulsions were summed from each team's SustainedExpulsions counter.
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Dirty Players", "Coach", "Expulsions" }));
            counter = 0;
            foreach (var entry in teamStandings)
            {
                if (++counter > MaxTopListEntries)
                    break;
                if (entry.Value.Expulsions == 0)
                {
                    reportBuilder.Append(GetRowString("normal", "-", new object[] { "-", "-", "-" }));
                }
                else
                {
                    reportBuilder.Append(GetTeamHoFRowString(entry, entry.Value.Expulsions));
                }
            }
            

            // Suffix php
            reportBuilder.Append("\nRenderReport();\n");
            reportBuilder.Append("?>\n");
            // Stored with type TeamHallOfFame under the competition id, after its MD5 is taken
            // from the finished text.
            competition.TeamHallOfFameReport.Text = reportBuilder.ToString();
            competition.TeamHallOfFameReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.TeamHallOfFameReport.Text);
            competition.TeamHallOfFameReport.Type = ReportType.TeamHallOfFame;
            competition.TeamHallOfFameReport.Id = competition.Id.ToString();
            database.reports[competition.TeamHallOfFameReport.GetReportKey()] = competition.TeamHallOfFameReport;
        }

        /// <summary>
        /// Writes the graveyard table from GetGraveyard: a PHP block comment carrying the
        /// competition id, a bold header of ten columns, then one row per listed player with the
        /// player id as row id.
        /// </summary>
        private static void CreateCompetitionReportGraveyard(Database database, Competition competition)
        {
            StringBuilder reportBuilder = new StringBuilder();

            reportBuilder.Append("<?php\n");

            // This is only a PHP comment, so it adds nothing to the rendered table, but it does
            // change the text and therefore the MD5.
            reportBuilder.Append("\n/* Graveyard report for competition " + competition.Id.ToString() + " */\n\n");

            reportBuilder.Append("NewTable();\n");
            List<PlayerStatus> playerList = GetGraveyard(competition);
            reportBuilder.Append(GetRowString("bold", "ID", new object[] { "Name", "Type", "Team", "MA", "ST", "AG", "AV", "SPP", "Skills", "Injuries" }));
            foreach (var player in playerList)
            {
                // Cells follow the header order. Skills and injuries arrive as the strings
                // GetGraveyard built from the player's last match.
                reportBuilder.Append(GetRowString("normal", player.Id, new object[] { player.Name, player.Type, player.Team, player.MA, player.ST, player.AG, player.AV, player.SPP, player.Skills, player.Injuries }));
            }

            reportBuilder.Append("\nRenderReport();\n");
            reportBuilder.Append("?>\n");
            competition.GraveyardReport.Text = reportBuilder.ToString();
            competition.GraveyardReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.GraveyardReport.Text);
            competition.GraveyardReport.Type = ReportType.Graveyard;
            competition.GraveyardReport.Id = competition.Id.ToString();
            database.reports[competition.GraveyardReport.GetReportKey()] = competition.GraveyardReport;
        }

        /// <summary>
        /// Each GetPlayerMost and GetTeamMost helper sorts the list it is given in place with the
        /// named comparer and returns that same list. The caller's variable and the returned value
        /// are therefore one object. The comparer decides the direction, and the report loops print
        /// whatever lands first.
        /// </summary>
        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostTouchdowns(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareTouchdowns(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostInflictedTackles(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedTackles(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostSustainedTackles(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedTackles(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostInflictedCasualties(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedCasualties(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostSustainedCasualties(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedCasualties(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostInflictedInjuries(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedInjuries(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostSustainedInjuries(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedInjuries(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostInflictedKO(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedKO(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostSustainedKO(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedKO(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostKills(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareKills(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostMetersRunning(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareMetersRunning(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostMetersPassing(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareMetersPassing(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostPasses(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.ComparePasses(pair2.Value));
            return playerStandings;
        }

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostCatches(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareCatches(pair2.Value));
            return playerStandings;
        }

        /// <summary>
        /// Team helpers follow the same pattern as the player ones but use TeamStanding comparers.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostTouchdowns(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareTouchdowns(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostInflictedTackles(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedTackles(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostSustainedTackles(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedTackles(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostInflictedCasualties(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedCasualties(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostSustainedCasualties(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedCasualties(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostInflictedInjuries(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedInjuries(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostSustainedInjuries(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedInjuries(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostInflictedKO(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedKO(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostSustainedKO(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedKO(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostKills(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareKills(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostMetersRunning(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareMetersRunning(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostMetersPassing(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareMetersPassing(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostPasses(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.ComparePasses(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostCatches(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareCatches(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostDeaths(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareDeaths(pair2.Value));
            return teamStandings;
        }
        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostInterceptions(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareInterceptions(pair2.Value));
            return teamStandings;
        }
        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostExpulsions(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareExpulsions(pair2.Value));
            return teamStandings;
        }
        /// <summary>
        /// Sorts on Possession, which GetTeamStandings has already turned into a per-game average.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostPossession(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.ComparePossession(pair2.Value));
            return teamStandings;
        }
        /// <summary>
        /// Compares the raw CashEarned totals, while the table also shows a per-match average
        /// beside each total.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostCashEarned(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareCashEarned(pair2.Value));
            return teamStandings;
        }
    }
}
