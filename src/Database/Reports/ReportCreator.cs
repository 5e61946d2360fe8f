/*
 * Builds the team, match and competition reports as text through ReportBuilder and files each one
 * into database.Reports under that report's own key, replacing any earlier entry for the key.
 * Every report follows one sequence: ReportHeader, then tables opened with NewTable or NewHoFTable
 * and configured before their rows are added, then ReportFooter. After that, GetReportString gives
 * the text, which is stored with its MD5, type and id on the Report object owned by the team,
 * match or competition. Team reports find league and competition through the team's last match.
 * Hall-of-fame tables read standings lists that private helpers sort in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.UI;
using BB2Replayer.Database.Types;
using BB2Replayer.Utils;
using BB2Replayer.Database.ContentPlayer;

namespace BB2Replayer.Database.Reports
{
    /// <summary>
    /// Holds only static methods and no fields, so nothing carries over between calls. Each public
    /// entry point writes its result through the database.Reports indexer, so calling one again
    /// replaces the stored report for the same key rather than adding a second one.
    /// </summary>
    class ReportCreator
    {

        #region Team Reports

        /// <summary>
        /// Resolves league and competition from the team's most recent match, not from any
        /// membership list, so the team is reported under whichever competition it last played in.
        /// Each missing link (no last match, no league, no competition) is logged at Normal level
        /// and ends the call before anything is built, which leaves any previously stored team
        /// report unchanged. On success the standings are computed here and handed to the private
        /// overload.
        /// </summary>
        public static void CreateTeamReport(Logger logger, Database database, Team team)
        {
            TeamMatch teamMatch = team.GetLastTeamMatch();

            if (teamMatch == null)
            {
                logger.Log("Team " + team.Name + " does not have a last match on record", LogEntryType.Normal);
                return;
            }

            // League is tested before competition, so the log message names the first link that is
            // missing.
            League league = teamMatch.GetMatch().GetLeague();

            if (league == null)
            {
                logger.Log("Team " + team.Name + " is not part of a league", LogEntryType.Normal);
                return;
            }

            Competition competition = teamMatch.GetMatch().GetCompetition();

            if (competition == null)
            {
                logger.Log("Team " + team.Name + " is not part of a competition", LogEntryType.Normal);
                return;
            }

            // Standings are computed on every call of this method. The sibling method below
            // accepts an already computed list, so a batch over many teams of one competition can
            // compute it once.
            List<KeyValuePair<int, TeamStanding>> standings = ReportHelpers.GetTeamStandings(competition);
            CreateTeamReport(logger, database, team, league.Name, competition.Name, standings);
        }

        /// <summary>
        /// Runs the same three checks as CreateTeamReport. It also returns silently when the team's
        /// last match belongs to a competition other than competitionId. The standings passed in
        /// must be those of competitionId; they are neither recomputed nor checked against the
        /// competition here. A team that has moved on to another competition therefore keeps the
        /// report it already has.
        /// </summary>
        public static void UpdateTeamReportForCompetitionIfNecessary(Logger logger, Database database, Team team, int competitionId, List<KeyValuePair<int, TeamStanding>> standings)
        {
            TeamMatch teamMatch = team.GetLastTeamMatch();

            if (teamMatch == null)
            {
                logger.Log("Team " + team.Name + " does not have a last match on record", LogEntryType.Normal);
                return;
            }

            League league = teamMatch.GetMatch().GetLeague();

            if (league == null)
            {
                logger.Log("Team " + team.Name + " is not part of a league", LogEntryType.Normal);
                return;
            }

            Competition competition = teamMatch.GetMatch().GetCompetition();

            if (competition == null)
            {
                logger.Log("Team " + team.Name + " is not part of a competition", LogEntryType.Normal);
                return;
            }

            // Example: a team whose last match was in competition 7 is skipped when competitionId
            // is 5. Unlike the three missing-link cases above, this return writes nothing to the
            // log.
            if (competition.Id != competitionId)
            {
                return;
            }

            CreateTeamReport(logger, database, team, league.Name, competition.Name, standings);
        }

        /// <summary>
        /// Writes the team report from the given standings. The team is located by comparing each
        /// entry's key with team.LobbyId, so the standings must be keyed by lobby id. If no entry
        /// matches, the loop ends without adding tables, and the report still gets its header and
        /// footer and is stored as usual.
        /// </summary>
        private static void CreateTeamReport(Logger logger, Database database, Team team, string leagueName, string competitionName, List<KeyValuePair<int, TeamStanding>> standings)
        {
            ReportBuilder report = new ReportBuilder();
            report.ReportHeader(database, "Team", team.LobbyId.ToString(), false);
            // rank is incremented before the key test, so it becomes the 1-based position of the
            // matching entry in list order: the third entry gets rank 3. It reads as a league
            // position only if the list arrives sorted.
            int rank = 0;
            foreach (KeyValuePair<int, TeamStanding> kvp in standings)
            {
                rank++;
                if (kvp.Key == team.LobbyId)
                {
                    TeamStanding teamStanding = kvp.Value;

                    // Three tables follow, each with its own cell width group 1, 2 or 3. The first
                    // holds the team name alone in the Big style. The second holds race beside
                    // league and coach beside competition. The third is a header row plus one
                    // summary row.
                    report.NewTable("");
                    report.SetCellWidthGroup(1);
                    report.NewRow("Big", team.LobbyId, teamStanding.Team);

                    report.NewTable("");
                    report.SetCellWidthGroup(2);
                    report.ColumnAlignments(2, 2);
                    report.NewRow("Bold", team.LobbyId, teamStanding.TeamInstance.Race.GetLabel(), leagueName);
                    report.NewRow("Normal", team.LobbyId, teamStanding.Coach, competitionName);

                    report.NewTable("");
                    report.SetCellWidthGroup(3);
                    report.ColumnAlignments(1, 1, 1, 1, 1, 1, 1);
                    report.NewRow("Bold", team.LobbyId, "#", "W", "D", "L", "TD", "P", "TV");
                    // The # column is the position counted above, not a TeamStanding field; TDiff
                    // fills the TD column and TeamValue fills TV.
                    report.NewRow("Normal", team.LobbyId, rank, teamStanding.Wins, teamStanding.Draws, teamStanding.Losses, teamStanding.TDiff, teamStanding.Points, teamStanding.TeamValue);
                    // Stops at the first entry whose key matches, so any later entry with the same
                    // key is never read.
                    break;
                }
            }

            // The footer is written whether or not the team was found in the standings.
            report.ReportFooter();

            // The Report object owned by the team is updated in place and then that same object is
            // placed in database.Reports. Md5 is computed from Text after Text is assigned, so the
            // hash always describes the stored text. Type and Id are assigned before GetReportKey
            // is read, so any key built from them sees the new values.
            team.TeamReport.Text = report.GetReportString();
            team.TeamReport.Md5 = FileUtils.GetMd5SumStringOfString(team.TeamReport.Text);
            team.TeamReport.Type = ReportType.Team;
            team.TeamReport.Id = team.LobbyId.ToString();
            database.Reports[team.TeamReport.GetReportKey()] = team.TeamReport;
        }

        #endregion

        #region Match Reports
        /// <summary>
        /// Builds the match report in a fixed order: score line, side-by-side team statistics,
        /// match luck, then up to four player tables for lasting injuries, scorers, interceptors
        /// and experience gained. Home and away teams and their TeamMatch records are dereferenced
        /// without null checks, so the match must have both sides filled in. Unlike the team
        /// report, this method writes one log line every time it completes.
        /// </summary>
        public static void CreateMatchReport(Logger logger, Database database, Match match)
        {
            ReportBuilder report = new ReportBuilder();

            Team home = match.GetTeam(TeamType.Home);
            Team away = match.GetTeam(TeamType.Away);

            TeamMatch homeTeamMatch = match.GetTeamMatch(TeamType.Home);
            TeamMatch awayTeamMatch = match.GetTeamMatch(TeamType.Away);

            report.ReportHeader(database, "Match", match.Id, false);

            // Score line: home name, home touchdowns, a dash, away touchdowns and away name in one
            // Big row. SetSymmetrical, SetTableCenterStart and SetTableCenterEnd are all applied
            // to this single table.
            report.NewTable("NewRow");
            report.SetCellWidthGroup(5);
            report.SetSymmetrical();
            report.SetTableCenterStart();
            report.SetTableCenterEnd();
            report.ColumnAlignments(2, 2, 1, 0, 0);
            report.NewRow("Big", "", home.Name, homeTeamMatch.InflictedTouchdowns, "-", awayTeamMatch.InflictedTouchdowns, away.Name);

            // The statistics span three tables. This one calls SetTableCenterStart, the luck table
            // further down calls SetTableCenterEnd, and the middle table calls neither. Every row
            // is home value, label, away value. The alignment and bold settings give the middle
            // label column one value and the two outer value columns a mirrored pair.
            report.NewTable("NewRow");
            report.SetCellWidthGroup(1);
            report.SetTableCenterStart();
            report.ColumnAlignments(2, 1, 0);
            report.ColumnBolds(0, 1, 0);
            report.NewRow("", "", home.CoachName, "Coach", away.CoachName);
            report.NewRow("", "", home.Race.GetLabel(), "Race", away.Race.GetLabel());
            // Touchdowns repeat the figures from the score line. InflictedTackles is shown under
            // the label Blocks.
            report.NewRow("", "", homeTeamMatch.InflictedTouchdowns, "Touchdowns", awayTeamMatch.InflictedTouchdowns);
            report.NewRow("", "", homeTeamMatch.InflictedTackles    , "Blocks" ,awayTeamMatch.InflictedTackles   );
            report.NewRow("", "", homeTeamMatch.InflictedInjuries   , "Inflicted Injuries", awayTeamMatch.InflictedInjuries  );
            report.NewRow("", "", homeTeamMatch.SustainedInjuries   , "Sustained Injuries" ,awayTeamMatch.SustainedInjuries  );
            report.NewRow("", "", homeTeamMatch.InflictedKO         , "Inflicted KO", awayTeamMatch.InflictedKO        );
            report.NewRow("", "", homeTeamMatch.SustainedKO         , "Sustained KO" ,awayTeamMatch.SustainedKO        );
            report.NewRow("", "", homeTeamMatch.InflictedCasualties , "Inflicted Casualties", awayTeamMatch.InflictedCasualties);
            report.NewRow("", "", homeTeamMatch.SustainedCasualties , "Sustained Casualties" ,awayTeamMatch.SustainedCasualties);
            report.NewRow("", "", homeTeamMatch.InflictedDead       , "Kills" ,awayTeamMatch.InflictedDead      );
            // The list continues in a second table from the Deaths row onward. It repeats the
            // column settings because they are given per table, and it uses width group -1, as
            // does the luck table below.
            report.NewTable("");
            report.SetCellWidthGroup(-1);            
            report.ColumnAlignments(2, 1, 0);
            report.ColumnBolds(0, 1, 0);
            report.NewRow("", "", homeTeamMatch.SustainedDead       , "Deaths" ,awayTeamMatch.SustainedDead      );
            report.NewRow("", "", homeTeamMatch.InflictedPasses     , "Passes" ,awayTeamMatch.InflictedPasses    );
            report.NewRow("", "", homeTeamMatch.InflictedInterceptions, "Interceptions", awayTeamMatch.InflictedInterceptions);
            report.NewRow("", "", homeTeamMatch.InflictedMetersPassing, "Yards Throwing", awayTeamMatch.InflictedMetersPassing);
            report.NewRow("", "", homeTeamMatch.InflictedMetersRunning, "Yards Rushing", awayTeamMatch.InflictedMetersRunning);
            report.NewRow("", "", homeTeamMatch.SustainedExpulsions , "Expulsions" ,awayTeamMatch.SustainedExpulsions);
            // Possession, occupation, cash and popularity values are printed as stored, with no
            // unit or percentage conversion applied here.
            report.NewRow("", "", homeTeamMatch.PossessionBall      , "Ball possession" ,awayTeamMatch.PossessionBall     );
            report.NewRow("", "", homeTeamMatch.OccupationOwn       , "Ball own half" ,awayTeamMatch.OccupationOwn      );
            report.NewRow("", "", homeTeamMatch.OccupationTheir     , "Ball their half" ,awayTeamMatch.OccupationTheir    );
            report.NewRow("", "", homeTeamMatch.CashEarned          , "Cash earned" ,awayTeamMatch.CashEarned         );
            report.NewRow("", "", homeTeamMatch.PopularityGain      , "Popularity gain" ,awayTeamMatch.PopularityGain     );

            report.NewTable("");
            report.SetCellWidthGroup(-1);
            report.SetTableCenterEnd();
            report.ColumnAlignments(2, 1, 0);
            report.ColumnBolds(0, 1, 0);
            // The first luck row puts only the title in the label column. The second uses
            // StringUtils.GetShortName of each team as the column heads over the values that
            // follow.
            report.NewRow("Bold", "", "", "Match Luck", "");
            report.NewRow("Bold", "", StringUtils.GetShortName(home.Name), "Teams", StringUtils.GetShortName(away.Name));
            // Enum.GetValues yields every LuckType, ordered by underlying value, so every match
            // shows the same set of luck rows. A type missing from a side's Luck dictionary is
            // shown as zero for that side instead of being left out.
            foreach (LuckType luckType in Enum.GetValues(typeof(LuckType)))
            {
                double homeLuck = 0;
                double awayLuck = 0;
                if (homeTeamMatch.Luck.ContainsKey(luckType))
                {
                    homeLuck = homeTeamMatch.Luck[luckType];
                }

                if (awayTeamMatch.Luck.ContainsKey(luckType))
                {
                    awayLuck = awayTeamMatch.Luck[luckType];
                }

                // The three-section format gives positives a plus sign, negatives a minus sign and
                // zero a leading space, so all values have the same width. For example, 1.5 prints
                // as +1.50, -0.257 prints as -0.26 and 0 prints as a space followed by 0.00.
                report.NewRow("", "", homeLuck.ToString("+0.00;-0.00; 0.00"), luckType.GetLabel(), awayLuck.ToString("+0.00;-0.00; 0.00"));
            }

            // One pass over the players fills four lists. A player can be added to several of
            // them, and each list keeps the order in which GetPlayerMatches returns the players.
            List<PlayerMatch> caughtPlayerMatches = new List<PlayerMatch>();
            List<PlayerMatch> scorerPlayerMatches = new List<PlayerMatch>();
            List<PlayerMatch> experiencedPlayerMatches = new List<PlayerMatch>();
            List<PlayerMatch> interceptorPlayerMatches = new List<PlayerMatch>();

            foreach (PlayerMatch playerMatch in match.GetPlayerMatches())
            {
                // A lasting injury is recognised by the casualty list growing during the match.
                // For example, one casualty at start and two at end puts the player in this list.
                // An unchanged count does not.
                if (playerMatch.StatsStart.Casualties.Count() < playerMatch.StatsEnd.Casualties.Count())
                {
                    caughtPlayerMatches.Add(playerMatch);
                }

                if (playerMatch.InflictedTouchdowns > 0)
                {
                    scorerPlayerMatches.Add(playerMatch);
                }

                if (playerMatch.InflictedInterceptions > 0)
                {
                    interceptorPlayerMatches.Add(playerMatch);
                }

                // Only a rise in SPP counts as experience gained; a player whose SPP stayed the
                // same or fell is left out.
                if (playerMatch.StatsStart.SPP < playerMatch.StatsEnd.SPP)
                {
                    experiencedPlayerMatches.Add(playerMatch);
                }
            }

            // Show lasting injuries
            if (caughtPlayerMatches.Count > 0)
            {

                // Each player table is emitted only when its list is non-empty. This table calls
                // SetTableCenterStart and the experience table calls SetTableCenterEnd; the scorer
                // and interceptor tables call neither.
                report.NewTable("NewRow");
                report.SetCellWidthGroup(2);
                report.SetTableCenterStart();
                report.ColumnAlignments(0, 2, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2);
                // "ID" goes in the id slot of the header row. The next cell names the list, the
                // cell after it holds the per-list figure (New, TDs, INTs or SPP gained), and the
                // remaining columns repeat the player's profile.
                report.NewRow("bold", "ID", "Lasting injuries", "New", "Type", "Team", "MA", "ST", "AG", "AV", "SPP", "Skills", "Injuries");
                foreach (PlayerMatch playerMatch in caughtPlayerMatches)
                {
                    // Only this table guards its rows. An exception while building one player's
                    // row is logged as an error with the player's name and message, and that
                    // player is skipped while the rest of the table and the report carry on.
                    try
                    {
                        // The newest casualty is taken to be the last entry of
                        // StatsEnd.Casualties, which holds only if new casualties are appended at
                        // the end. With three entries at the end of the match, index 2 is the one
                        // shown in the New column.
                        int index = playerMatch.StatsEnd.Casualties.Count - 1;
                        string newCasualtyShortLabel = playerMatch.StatsEnd.Casualties[index].GetShortLabel();

                        // MA, ST, AG, AV, SPP and the casualty string all come from StatsEnd, so
                        // the row shows the player as they left the match, including the new
                        // injury.
                        report.NewRow("normal", playerMatch.GetPlayer().LobbyId, playerMatch.GetPlayer().Name, newCasualtyShortLabel, playerMatch.GetPlayer().Type.GetLabel(), playerMatch.GetPlayer().GetTeam().Name, playerMatch.StatsEnd.MA, playerMatch.StatsEnd.ST, playerMatch.StatsEnd.AG, playerMatch.StatsEnd.AV, playerMatch.StatsEnd.SPP, playerMatch.GetSkillsString(), playerMatch.StatsEnd.GetCasualtiesString());
                    }
                    catch (Exception e)
                    {
                        logger.Error("Could not add casualty " + playerMatch.GetPlayer().Name + ": " + e.Message);
                    }
                }
            }

            // Show touchdowns
            if (scorerPlayerMatches.Count > 0)
            {
                report.NewTable("NewRow");
                report.SetCellWidthGroup(2);
                report.ColumnAlignments(0, 2, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2);
                report.NewRow("bold", "ID", "Scorers", "TDs", "Type", "Team", "MA", "ST", "AG", "AV", "SPP", "Skills", "Injuries");
                foreach (PlayerMatch playerMatch in scorerPlayerMatches)
                {
                    // The third column holds this match's InflictedTouchdowns; the profile columns
                    // again use end-of-match stats.
                    report.NewRow("normal", playerMatch.GetPlayer().LobbyId, playerMatch.GetPlayer().Name, playerMatch.InflictedTouchdowns, playerMatch.GetPlayer().Type.GetLabel(), playerMatch.GetPlayer().GetTeam().Name, playerMatch.StatsEnd.MA, playerMatch.StatsEnd.ST, playerMatch.StatsEnd.AG, playerMatch.StatsEnd.AV, playerMatch.StatsEnd.SPP, playerMatch.GetSkillsString(), playerMatch.StatsEnd.GetCasualtiesString());
                }
            }

            // Show interceptions
            if (interceptorPlayerMatches.Count > 0)
            {
                report.NewTable("NewRow");
                report.SetCellWidthGroup(2);
                report.ColumnAlignments(0, 2, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2);
                report.NewRow("bold", "ID", "Interceptors", "INTs", "Type", "Team", "MA", "ST", "AG", "AV", "SPP", "Skills", "Injuries");
                foreach (PlayerMatch playerMatch in interceptorPlayerMatches)
                {
                    // Same layout as the scorer table, with InflictedInterceptions as the per-list
                    // figure.
                    report.NewRow("normal", playerMatch.GetPlayer().LobbyId, playerMatch.GetPlayer().Name, playerMatch.InflictedInterceptions, playerMatch.GetPlayer().Type.GetLabel(), playerMatch.GetPlayer().GetTeam().Name, playerMatch.StatsEnd.MA, playerMatch.StatsEnd.ST, playerMatch.StatsEnd.AG, playerMatch.StatsEnd.AV, playerMatch.StatsEnd.SPP, playerMatch.GetSkillsString(), playerMatch.StatsEnd.GetCasualtiesString());
                }
            }

            // Show experience
            if (experiencedPlayerMatches.Count > 0)
            {
                report.NewTable("NewRow");
                report.SetCellWidthGroup(2);
                report.SetTableCenterEnd();
                report.ColumnAlignments(0, 2, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2);
                report.NewRow("bold", "ID", "Experience gained", "SPP", "Type", "Team", "MA", "ST", "AG", "AV", "SPP", "Skills", "Injuries");
                foreach (PlayerMatch playerMatch in experiencedPlayerMatches)
                {
                    // The gain is end SPP minus start SPP with a plus sign prefixed. For example,
                    // 6 before and 9 after prints +3 here, while the later SPP column shows the
                    // total of 9.
                    report.NewRow("normal", playerMatch.GetPlayer().LobbyId, playerMatch.GetPlayer().Name, "+" + (playerMatch.StatsEnd.SPP - playerMatch.StatsStart.SPP).ToString(), playerMatch.GetPlayer().Type.GetLabel(), playerMatch.GetPlayer().GetTeam().Name, playerMatch.StatsEnd.MA, playerMatch.StatsEnd.ST, playerMatch.StatsEnd.AG, playerMatch.StatsEnd.AV, playerMatch.StatsEnd.SPP, playerMatch.GetSkillsString(), playerMatch.StatsEnd.GetCasualtiesString());
                }
            }

            report.ReportFooter();

            // Stored in place on the match's own Report object, following the same Text, Md5,
            // Type, Id order as the team report so the hash matches the text.
            match.MatchReport.Text = report.GetReportString();
            match.MatchReport.Md5 = FileUtils.GetMd5SumStringOfString(match.MatchReport.Text);
            match.MatchReport.Type = ReportType.Match;
            match.MatchReport.Id = match.Id;
            League league = match.GetLeague();
            // GetCompetition is called only when the league exists and its Competitions contain
            // the match's CompetitionId. A match outside any league, or with an unknown
            // competition id, therefore still gets logged. A null league or competition makes the
            // null-conditional Name read return null, and string concatenation writes that as
            // empty, giving text such as "A vs B, , , round 3".
            Competition competition = league != null && league.Competitions.ContainsKey(match.CompetitionId) ? match.GetCompetition() : null;
            logger.Log("Created match report: " + home.Name + " vs " + away.Name + ", " + league?.Name + ", " + competition?.Name + ", round " + match.RoundId.ToString(), LogEntryType.Normal);
            // The report is stored even when league or competition could not be resolved; they
            // only affect the log line.
            database.Reports[match.MatchReport.GetReportKey()] = match.MatchReport;
        }
        #endregion

        #region Competition Reports
        /// <summary>
        /// Rebuilds all five competition reports in turn. Each one fetches its own data, from
        /// ReportHelpers or from the competition's rounds, and writes its own entry, so none of
        /// them reads another's output. Team standings are computed separately for the standings
        /// report and for the team hall of fame.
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
        /// Lists teams in the order GetTeamStandings returns them. Rank is only the running
        /// position, so teams that are level still receive distinct consecutive ranks.
        /// </summary>
        private static void CreateCompetitionReportStandings(Database database, Competition competition)
        {
            ReportBuilder report = new ReportBuilder();

            List<KeyValuePair<int, TeamStanding>> standings = ReportHelpers.GetTeamStandings(competition);

            report.ReportHeader(database, "Standings", competition.Id.ToString(), true);
            report.NewTable("");
            report.ColumnAlignments(0, 0, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2);
            report.NewRow("bold", "ID", "Rank", "Team", "Coach", "Race", "Played", "Wins", "Draws", "Losses", "TD+", "TD-", "TD+/-", "Points");

            // The post-increment gives the first row rank 1, the second rank 2, and so on.
            int rank = 1;
            foreach (KeyValuePair<int, TeamStanding> kvp in standings)
            {
                TeamStanding teamStanding = kvp.Value;
                // kvp.Key fills the id slot; TDF, TDA and TDiff fill the TD+, TD- and TD+/-
                // columns.
                report.NewRow("normal", kvp.Key, rank++, teamStanding.Team, teamStanding.Coach, teamStanding.Race, teamStanding.Played, teamStanding.Wins, teamStanding.Draws, teamStanding.Losses, teamStanding.TDF, teamStanding.TDA, teamStanding.TDiff, teamStanding.Points);
            }
            report.ReportFooter();

            // Same store sequence as the other reports: text, hash of that text, type, id, then
            // the database entry.
            competition.StandingsReport.Text = report.GetReportString();
            competition.StandingsReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.StandingsReport.Text);
            competition.StandingsReport.Type = ReportType.Standings;
            competition.StandingsReport.Id = competition.Id.ToString();
            database.Reports[competition.StandingsReport.GetReportKey()] = competition.StandingsReport;
        }

        /// <summary>
        /// Lays the rounds out in ascending key order, one small table per round. Each round has a
        /// heading row followed by one row per match in the order Round.GetMatches returns.
        /// </summary>
        private static void CreateCompetitionReportMatches(Database database, Competition competition)
        {
            ReportBuilder report = new ReportBuilder();

            report.ReportHeader(database, "Matches", competition.Id.ToString(), true);

            foreach (KeyValuePair<int, ContentLeague.ContentCompetition.Round> round in competition.Rounds.OrderBy(key => key.Key))
            {
                // Round keys 1, 4, 7 and so on pass "NewRow" to NewTable, while every other key
                // passes an empty string. With keys 1 to 6, only rounds 1 and 4 pass "NewRow". A
                // key of 0 falls in the else branch, because 0 % 3 is 0.
                if (1 == round.Key % 3)
                {
                    report.NewTable("NewRow");
                }
                else
                {
                    report.NewTable("");
                }
                report.ColumnAlignments(2, 1, 0);
                // The width group number is the round key itself. The heading reads
                // round.Value.Id, which is a separate value from the dictionary key.
                report.SetCellWidthGroup(round.Key);
                report.NewRow("bold", "", "", "Round " + round.Value.Id.ToString(), "");

                foreach (Match match in round.Value.GetMatches())
                {
                    // The middle cell joins both touchdown counts around a dash padded with three
                    // spaces on each side, e.g. "3   -   1".
                    report.NewRow("normal", "", match.GetTeam(TeamType.Home).Name, match.GetTeamMatch(TeamType.Home).InflictedTouchdowns.ToString() + "   -   " + match.GetTeamMatch(TeamType.Away).InflictedTouchdowns.ToString(), match.GetTeam(TeamType.Away).Name);
                }
            }
            report.ReportFooter();

            competition.MatchesReport.Text = report.GetReportString();
            competition.MatchesReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.MatchesReport.Text);
            competition.MatchesReport.Type = ReportType.Matches;
            competition.MatchesReport.Id = competition.Id.ToString();
            database.Reports[competition.MatchesReport.GetReportKey()] = competition.MatchesReport;
        }

        /// <summary>
        /// Fetches player standings once and reuses the same list for all twelve categories. Each
        /// Get helper re-sorts that list in place, and the loop then reads from its front until
        /// NewPlayerHoFRow returns true; how many rows appear is decided inside the builder.
        /// List.Sort is unstable, so players tied on one statistic may appear in an order left over
        /// from the previous category's sort.
        /// </summary>
        private static void CreateCompetitionReportPlayerHallOfFame(Database database, Competition competition)
        {
            ReportBuilder report = new ReportBuilder();

            List<KeyValuePair<int, PlayerStanding>> playerStandings = ReportHelpers.GetPlayerStandings(competition);

            report.ReportHeader(database, "Player Hall of Fame", competition.Id.ToString(), true);

            // Each loop must finish before the next helper sorts the list again, since changing a
            // List during foreach invalidates its enumerator. The break and the sequential layout
            // ensure this.
            report.NewHoFTable("Top Scorer", "Team", "Touchdowns", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostTouchdowns(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.Touchdowns))
                {
                    break;
                }
            }

            // InflictedTackles is headed Blocks here, matching the label used in the match report.
            report.NewHoFTable("Biggest Brute", "Team", "Blocks", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostInflictedTackles(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.InflictedTackles))
                {
                    break;
                }
            }

            report.NewHoFTable("Armour Breaker", "Team", "Injuries", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostInflictedInjuries(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.InflictedInjuries))
                {
                    break;
                }
            }

            report.NewHoFTable("Mr. Sandman", "Team", "KO", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostInflictedKO(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.InflictedKO))
                {
                    break;
                }
            }

            report.NewHoFTable("Most Violent", "Team", "Casualties", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostInflictedCasualties(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.InflictedCasualties))
                {
                    break;
                }
            }

            report.NewHoFTable("Serial Killer", "Team", "Kills", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostKills(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.Kills))
                {
                    break;
                }
            }

            // MetersRunning and, below, MetersPassing are shown under yard headings as stored,
            // with no conversion applied.
            report.NewHoFTable("Top Rusher", "Team", "Yards Rushed", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostMetersRunning(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.MetersRunning))
                {
                    break;
                }
            }

            report.NewHoFTable("Deep Thrower", "Team", "Yards Thrown", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostMetersPassing(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.MetersPassing))
                {
                    break;
                }
            }

            report.NewHoFTable("Eager Passer", "Team", "Passes", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostPasses(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.Passes))
                {
                    break;
                }
            }

            report.NewHoFTable("Best Catcher", "Team", "Catches", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostCatches(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.Catches))
                {
                    break;
                }
            }

            report.NewHoFTable("Master Thief", "Team", "Interceptions", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostInflictedInterceptions(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.InflictedInterceptions))
                {
                    break;
                }
            }

            // SustainedExpulsions ranks players by how often they were sent off, shown under the
            // Expulsions heading.
            report.NewHoFTable("Dirty Player", "Team", "Expulsions", true);
            foreach (KeyValuePair<int, PlayerStanding> kvp in GetPlayerMostSustainedExpulsions(playerStandings))
            {
                if (report.NewPlayerHoFRow(kvp, kvp.Value.SustainedExpulsions))
                {
                    break;
                }
            }

            report.ReportFooter();

            competition.PlayerHallOfFameReport.Text = report.GetReportString();
            competition.PlayerHallOfFameReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.PlayerHallOfFameReport.Text);
            competition.PlayerHallOfFameReport.Type = ReportType.PlayerHallOfFame;
            competition.PlayerHallOfFameReport.Id = competition.Id.ToString();
            database.Reports[competition.PlayerHallOfFameReport.GetReportKey()] = competition.PlayerHallOfFameReport;
        }

        /// <summary>
        /// Same shared-list pattern as the player hall of fame, over fifteen team categories. Every
        /// Get helper sorts the one teamStandings list in place, and each loop stops when
        /// NewTeamHoFRow returns true.
        /// </summary>
        private static void CreateCompetitionReportTeamHallOfFame(Database database, Competition competition)
        {
            ReportBuilder report = new ReportBuilder();

            List<KeyValuePair<int, TeamStanding>> teamStandings = ReportHelpers.GetTeamStandings(competition);

            report.ReportHeader(database, "Team Hall of Fame", competition.Id.ToString(), true);

            // This is the only hall-of-fame table in the document that passes false as
            // NewHoFTable's last argument; every other call passes true.
            report.NewHoFTable("Overcoming Adversity", "Coach", "Worst relative luck win", false);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamBestAdversityWin(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.BestAdversityWin))
                {
                    break;
                }
            }

            // This table and the next show the same RelativeLuck value. GetTeamWorstRelativeLuck
            // swaps the comparison arguments, so the two tables read from opposite ends of one
            // ranking.
            report.NewHoFTable("Cursed by Nuffle", "Coach", "Relative Luck", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamWorstRelativeLuck(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.RelativeLuck))
                {
                    break;
                }
            }

            report.NewHoFTable("Lucky Bastards", "Coach", "Relative Luck", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamBestRelativeLuck(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.RelativeLuck))
                {
                    break;
                }
            }

            // The team's touchdowns for (TDF) supply the Touchdowns figure.
            report.NewHoFTable("Top Scorers", "Coach", "Touchdowns", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostTouchdowns(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.TDF))
                {
                    break;
                }
            }

            report.NewHoFTable("Biggest Brutes", "Coach", "Blocks", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostInflictedTackles(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.InflictedTackles))
                {
                    break;
                }
            }

            report.NewHoFTable("Armour Breakers", "Coach", "Injuries", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostInflictedInjuries(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.InflictedInjuries))
                {
                    break;
                }
            }

            report.NewHoFTable("Knockout Artists", "Coach", "KO", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostInflictedKO(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.InflictedKO))
                {
                    break;
                }
            }

            report.NewHoFTable("Most Violent", "Coach", "Casualties", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostInflictedCasualties(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.InflictedCasualties))
                {
                    break;
                }
            }

            report.NewHoFTable("Serial Killers", "Coach", "Kills", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostKills(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.Kills))
                {
                    break;
                }
            }

            report.NewHoFTable("Top Rushers", "Coach", "Yards Rushed", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostMetersRunning(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.MetersRunning))
                {
                    break;
                }
            }

            report.NewHoFTable("Deep Throwers", "Coach", "Yards Thrown", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostMetersPassing(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.MetersPassing))
                {
                    break;
                }
            }

            report.NewHoFTable("Eager Passers", "Coach", "Passes", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostPasses(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.Passes))
                {
                    break;
                }
            }

            // SustainedCasualties and, below, Deaths rank teams by harm taken rather than harm
            // done.
            report.NewHoFTable("Frail Health", "Coach", "Casualties Sustained", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostSustainedCasualties(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.SustainedCasualties))
                {
                    break;
                }
            }

            report.NewHoFTable("Coffin Stuffers", "Coach", "Deaths", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostDeaths(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.Deaths))
                {
                    break;
                }
            }

            // Possession is the last category; after it the footer closes the report and the
            // result is stored as usual.
            report.NewHoFTable("Control Freaks", "Coach", "Possession", true);
            foreach (KeyValuePair<int, TeamStanding> kvp in GetTeamMostPossession(teamStandings))
            {
                if (report.NewTeamHoFRow(kvp, kvp.Value.Possession))
                {
                    break;
                }
            }

            report.ReportFooter();

            competition.TeamHallOfFameReport.Text = report.GetReportString();
            competition.TeamHallOfFameReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.TeamHallOfFameReport.Text);
            competition.TeamHallOfFameReport.Type = ReportType.TeamHallOfFame;
            competition.TeamHallOfFameReport.Id = competition.Id.ToString();
            database.Reports[competition.TeamHallOfFameReport.GetReportKey()] = competition.TeamHallOfFameReport;
        }

        /// <summary>
        /// Builds a single table from the PlayerStatus entries that ReportHelpers.GetGraveyard
        /// returns, in the order returned. Each entry already holds its display values, so no
        /// Player or Team lookups happen here. An empty graveyard still produces the header row.
        /// </summary>
        private static void CreateCompetitionReportGraveyard(Database database, Competition competition)
        {
            ReportBuilder report = new ReportBuilder();

            report.ReportHeader(database, "Dead & Retired", competition.Id.ToString(), true);
            report.NewTable("");
            report.ColumnAlignments(0, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2);
            report.NewRow("bold", "ID", "Name", "Type", "Team", "MA", "ST", "AG", "AV", "SPP", "Skills", "Injuries");

            foreach (PlayerStatus graveyardEntry in ReportHelpers.GetGraveyard(competition))
            {
                report.NewRow("normal", graveyardEntry.Id, graveyardEntry.Name, graveyardEntry.Type, graveyardEntry.Team, graveyardEntry.MA, graveyardEntry.ST, graveyardEntry.AG, graveyardEntry.AV, graveyardEntry.SPP, graveyardEntry.Skills, graveyardEntry.Injuries);
            }
            report.ReportFooter();

            competition.GraveyardReport.Text = report.GetReportString();
            competition.GraveyardReport.Md5 = FileUtils.GetMd5SumStringOfString(competition.GraveyardReport.Text);
            competition.GraveyardReport.Type = ReportType.Graveyard;
            competition.GraveyardReport.Id = competition.Id.ToString();
            database.Reports[competition.GraveyardReport.GetReportKey()] = competition.GraveyardReport;
        }

        /// <summary>
        /// Sorts the caller's list in place and returns that same list, not a copy, so the caller's
        /// previous order is lost. The resulting order is whatever CompareTouchdowns defines for
        /// pair1 against pair2, and the hall-of-fame loop takes rows from the front.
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

        /// <summary>
        /// Same in-place sort as the other player helpers, keyed on SustainedTackles through
        /// CompareSustainedTackles.
        /// </summary>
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

        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostInflictedInterceptions(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareInflictedInterceptions(pair2.Value));
            return playerStandings;
        }

        /// <summary>
        /// The last player helper; like the rest it delegates ordering entirely to a PlayerStanding
        /// comparison method.
        /// </summary>
        private static List<KeyValuePair<int, PlayerStanding>> GetPlayerMostSustainedExpulsions(List<KeyValuePair<int, PlayerStanding>> playerStandings)
        {
            playerStandings.Sort((pair1, pair2) => pair1.Value.CompareSustainedExpulsions(pair2.Value));
            return playerStandings;
        }

        /// <summary>
        /// The team helpers repeat the player pattern on TeamStanding: an in-place sort by one
        /// comparison method, then the same list returned to the caller.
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

        /// <summary>
        /// Deaths are compared through CompareDeaths; the Coffin Stuffers table reads from the
        /// front of the result.
        /// </summary>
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
        /// Ordering for the Control Freaks table comes from ComparePossession alone.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostPossession(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.ComparePossession(pair2.Value));
            return teamStandings;
        }

        private static List<KeyValuePair<int, TeamStanding>> GetTeamMostCashEarned(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareCashEarned(pair2.Value));
            return teamStandings;
        }

        /// <summary>
        /// Passes the pair in natural order to CompareLuck, so the sort follows that method's
        /// direction unchanged.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamBestLuck(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareLuck(pair2.Value));
            return teamStandings;
        }

        /// <summary>
        /// Swapping pair1 and pair2 reverses CompareLuck, giving the opposite order to
        /// GetTeamBestLuck. If that helper puts luck 2.0 before -1.0, this one puts -1.0 first.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamWorstLuck(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair2.Value.CompareLuck(pair1.Value));
            return teamStandings;
        }

        /// <summary>
        /// The arguments are swapped here too, so the list ends in the reverse of the order that
        /// CompareBestAdversityWin gives directly.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamBestAdversityWin(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair2.Value.CompareBestAdversityWin(pair1.Value));
            return teamStandings;
        }

        /// <summary>
        /// Reverses CompareRelativeLuck by swapping the arguments; this is the ordering behind the
        /// Cursed by Nuffle table.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamWorstRelativeLuck(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair2.Value.CompareRelativeLuck(pair1.Value));
            return teamStandings;
        }

        /// <summary>
        /// Uses CompareRelativeLuck unswapped, the opposite order to the helper above; this is the
        /// ordering behind the Lucky Bastards table.
        /// </summary>
        private static List<KeyValuePair<int, TeamStanding>> GetTeamBestRelativeLuck(List<KeyValuePair<int, TeamStanding>> teamStandings)
        {
            teamStandings.Sort((pair1, pair2) => pair1.Value.CompareRelativeLuck(pair2.Value));
            return teamStandings;
        }

        #endregion
    }
}
