/*
 * Builds a Match from a replay XML document by reading its id, completion status and finished
 * flag, then running league, competition and two team parsers in that order. Next it copies
 * per-side statistics from the first <MatchResult>/<Row> into one TeamMatch per team. Each
 * TeamParser receives the shared Match and the competition parser, so competition parsing must
 * come before the team loop. The EventLog is built last and is handed this parser once teams,
 * statistics and the match name are set. After construction the class answers lookups: league and
 * competition accessors, team names, and players by match id or by board position at a given
 * event, based on each PlayerParser's position history.
 */
using BB2Replayer.Database;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using System;
using System.Xml;
using Json = Newtonsoft.Json.JsonConvert;
using System.Collections.Generic;
using System.Linq;
using BB2Replayer.Database.ContentLeague;

namespace BB2Replayer.Replay
{
    /// <summary>
    /// One recorded board coordinate tagged with the event id at which it was recorded;
    /// PlayerParser stores these keyed by that id.
    /// </summary>
    public class PositionEntry
    {
        public PositionEntry(int _id, int x, int y)
        {
            Id = _id;
            Pos = new Vec2i(x, y);
        }
        public int Id { get; set; }
        public Vec2i Pos { get; set; }
    }
    public class MatchParser
    {
        public Logger Logger { get; private set; }
        public EventLog EventLog { get; private set; }
         
        /// <summary>
        /// The single Match filled here; it is also passed to each TeamParser, which receives it
        /// before the statistics are read.
        /// </summary>
        public Match Match { get; set; } = new Match();
        LeagueParser leagueParser;
        CompetitionParser competitionParser;
        /// <summary>
        /// Holds two entries after the constructor: index 0 pairs with the Home* statistics and
        /// index 1 with the Away* ones.
        /// </summary>
        TeamParser[] teamParsers;

        public MatchParser(XmlDocument doc, Logger loggerParam)
        {
            Logger = loggerParam;
            // Match.Id is set first because the team loop uses it as the key in each team's
            // TeamMatches and copies it into each TeamMatch.
            Match.Id = XmlUtils.GetMatchId(doc);
            Logger.Log("Replay from ClientVersion: " + XmlUtils.GetClientVersion(doc), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            Match.CompletionStatus = XmlUtils.GetCompletionStatus(doc);
            Logger.Log("Match completion status: " + Match.CompletionStatus, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            Match.Finished = XmlUtils.GetFinished(doc);
            Logger.Log("Match finished: " + Match.Finished, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            
            Logger.Log("Parsing League", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            leagueParser = new LeagueParser(doc, Logger);
            leagueParser.Log();
            Logger.Log("Parsing Competition", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            competitionParser = new CompetitionParser(doc);
            competitionParser.Log(Logger);

            teamParsers = new TeamParser[2];
            // Per-team result records for this match, indexed like teamParsers; each is stored in
            // its team's TeamMatches under Match.Id and later receives the result statistics.
            Database.ContentTeam.TeamMatch[] tempMatches = new Database.ContentTeam.TeamMatch[2];
            for (int i = 0; i < 2; i++)
            {
                tempMatches[i] = new Database.ContentTeam.TeamMatch();
                // TeamParser gets the side index, the shared Match and the already built
                // competition parser; moving this above the competition parsing would pass null.
                teamParsers[i] = new TeamParser(i, Logger, doc, Match, competitionParser);
                teamParsers[i].Team.TeamMatches[Match.Id] = tempMatches[i];
                // The team's lobby id is read only after its TeamParser is built, and it goes both
                // into Match.TeamLobbyIds and into the TeamMatch.
                Match.TeamLobbyIds[i] = teamParsers[i].Team.LobbyId;
                tempMatches[i].TeamLobbyId = teamParsers[i].Team.LobbyId;
                tempMatches[i].MatchId = Match.Id;
            }
            // Missing league fields fall back to defaults, but a missing MatchResult or Row aborts
            // the whole parse.
            XmlNodeList resultTags = doc.GetElementsByTagName("MatchResult");
            if (resultTags.Count == 0)
            {
                throw new Exception("No MatchResult node!");
            }
            XmlNode result = resultTags[0];
            if (result["Row"] == null)
            {
                throw new Exception("MatchResult node does not contain Row element");
            }
            XmlNode row = result["Row"];
            
            // Every statistic below follows one pattern: the Home element goes to index 0, the
            // Away element to index 1, and an absent element gives 0.
            tempMatches[0].InflictedTouchdowns = this.GetIntStat(row, "HomeInflictedTouchdowns");
            tempMatches[1].InflictedTouchdowns = this.GetIntStat(row, "AwayInflictedTouchdowns");

            tempMatches[0].InflictedTackles = this.GetIntStat(row, "HomeInflictedTackles");
            tempMatches[1].InflictedTackles = this.GetIntStat(row, "AwayInflictedTackles");

            tempMatches[0].SustainedTackles = this.GetIntStat(row, "HomeSustainedTackles");
            tempMatches[1].SustainedTackles = this.GetIntStat(row, "AwaySustainedTackles");
            
            tempMatches[0].InflictedInjuries = this.GetIntStat(row, "HomeInflictedInjuries");
            tempMatches[1].InflictedInjuries = this.GetIntStat(row, "AwayInflictedInjuries");

            tempMatches[0].SustainedInjuries = this.GetIntStat(row, "HomeSustainedInjuries");
            tempMatches[1].SustainedInjuries = this.GetIntStat(row, "AwaySustainedInjuries");

            tempMatches[0].InflictedKO = this.GetIntStat(row, "HomeInflictedKO");
            tempMatches[1].InflictedKO = this.GetIntStat(row, "AwayInflictedKO");

            tempMatches[0].SustainedKO = this.GetIntStat(row, "HomeSustainedKO");
            tempMatches[1].SustainedKO = this.GetIntStat(row, "AwaySustainedKO");

            tempMatches[0].InflictedCasualties = this.GetIntStat(row, "HomeInflictedCasualties");
            tempMatches[1].InflictedCasualties = this.GetIntStat(row, "AwayInflictedCasualties");

            tempMatches[0].SustainedCasualties = this.GetIntStat(row, "HomeSustainedCasualties");
            tempMatches[1].SustainedCasualties = this.GetIntStat(row, "AwaySustainedCasualties");

            tempMatches[0].InflictedDead = this.GetIntStat(row, "HomeInflictedDead");
            tempMatches[1].InflictedDead = this.GetIntStat(row, "AwayInflictedDead");

            tempMatches[0].SustainedDead = this.GetIntStat(row, "HomeSustainedDead");
            tempMatches[1].SustainedDead = this.GetIntStat(row, "AwaySustainedDead");

            tempMatches[0].InflictedMetersRunning = this.GetIntStat(row, "HomeInflictedMetersRunning");
            tempMatches[1].InflictedMetersRunning = this.GetIntStat(row, "AwayInflictedMetersRunning");

            tempMatches[0].InflictedMetersPassing = this.GetIntStat(row, "HomeInflictedMetersPassing");
            tempMatches[1].InflictedMetersPassing = this.GetIntStat(row, "AwayInflictedMetersPassing");

            tempMatches[0].InflictedPasses = this.GetIntStat(row, "HomeInflictedPasses");
            tempMatches[1].InflictedPasses = this.GetIntStat(row, "AwayInflictedPasses");

            tempMatches[0].InflictedCatches = this.GetIntStat(row, "HomeInflictedCatches");
            tempMatches[1].InflictedCatches = this.GetIntStat(row, "AwayInflictedCatches");

            tempMatches[0].InflictedInterceptions = this.GetIntStat(row, "HomeInflictedInterceptions");
            tempMatches[1].InflictedInterceptions = this.GetIntStat(row, "AwayInflictedInterceptions");

            tempMatches[0].SustainedExpulsions = this.GetIntStat(row, "HomeSustainedExpulsions");
            tempMatches[1].SustainedExpulsions = this.GetIntStat(row, "AwaySustainedExpulsions");

            tempMatches[0].OccupationOwn = this.GetIntStat(row, "HomeOccupationOwn");
            tempMatches[1].OccupationOwn = this.GetIntStat(row, "AwayOccupationOwn");

            tempMatches[0].OccupationTheir = this.GetIntStat(row, "HomeOccupationTheir");
            tempMatches[1].OccupationTheir = this.GetIntStat(row, "AwayOccupationTheir");

            tempMatches[0].PossessionBall = this.GetIntStat(row, "HomePossessionBall");
            tempMatches[1].PossessionBall = this.GetIntStat(row, "AwayPossessionBall");

            tempMatches[0].CashEarned = this.GetIntStat(row, "HomeCashEarned");
            tempMatches[1].CashEarned = this.GetIntStat(row, "AwayCashEarned");

            tempMatches[0].PopularityGain = this.GetIntStat(row, "HomePopularityGain");
            tempMatches[1].PopularityGain = this.GetIntStat(row, "AwayPopularityGain");

            // The side's team value comes from HomeValue/AwayValue, which have no Inflicted or
            // Sustained part in their names.
            tempMatches[0].TeamValue = this.GetIntStat(row, "HomeValue");
            tempMatches[1].TeamValue = this.GetIntStat(row, "AwayValue");

            // Built from the parsed team names, for example "Orcs" and "Elves" give "Orcs vs.
            // Elves".
            Match.Name = GetMatchHeaderString();


            // Created last and handed this parser, after teams, statistics and the match name are
            // in place.
            this.EventLog = new EventLog(doc, this);
        }

        /// <summary>
        /// Both indexes are in range, so the placeholder name from GetTeamName never appears here.
        /// </summary>
        internal void GetShortTeamNames(out string shortHome, out string shortAway)
        {
            shortHome = StringUtils.GetShortName(GetTeamName(0));
            shortAway = StringUtils.GetShortName(GetTeamName(1));
        }

        /// <summary>
        /// Reads a child element's text as an int; a missing element gives 0, while non-numeric
        /// text makes int.Parse throw.
        /// </summary>
        private int GetIntStat(XmlNode node, string name)
        {
            if (node[name] != null)
                return int.Parse(node[name].InnerText);
            return 0;
        }

        public League GetLeague()
        {
            return leagueParser.League;
        }
        public Competition GetCompetition()
        {
            return competitionParser.Competition;
        }
        public Database.ContentLeague.ContentCompetition.Round GetRound()
        {
            return competitionParser.Round;
        }
        public int GetLeagueId()
        {
            return leagueParser.League.Id;
        }
        public string GetLeagueName()
        {
            return leagueParser.League.Name;
        }
        public int GetCompetitionId()
        {
            return competitionParser.Competition.Id;
        }
        public string GetCompetitionName()
        {
            return competitionParser.Competition.Name;
        }
        /// <summary>
        /// Throws on an index other than 0 or 1, unlike GetTeamName, which returns a placeholder.
        /// </summary>
        public TeamParser GetTeamParser(int nr)
        {
            if(nr < 0 || nr > 1)
            {
                throw new Exception("Can't get team nr " + nr);
            }
            if(teamParsers.Length <2)
            {
                throw new Exception("we don't have two teams yet");
            }
            return teamParsers[nr];
        }
        /// <summary>
        /// Linear search through home players, then away players; returns the first PlayerParser
        /// with the given MatchPlayerId, or null if none matches.
        /// </summary>
        public PlayerParser GetPlayerParser(int MatchPlayerId)
        {
            foreach(TeamParser tp in teamParsers)
            {
                foreach(PlayerParser pp in tp.GetPlayers())
                {
                    if(pp.MatchPlayerId == MatchPlayerId)
                    {
                        return pp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each player's position is taken as of eventId, meaning the latest one recorded at or
        /// before it, and compared with pos using ==. The home team is searched first and the first
        /// hit is returned; no hit returns null.
        /// </summary>
        public PlayerParser GetPlayerFromPos(Vec2i pos, int eventId)
        {
            foreach (TeamParser tp in teamParsers)
            {
                foreach (PlayerParser pp in tp.GetPlayers())
                {
                    Vec2i ppPos = pp.GetPosition(eventId);
                    if(pos == ppPos)
                    {
                        return pp;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// For each team, writes a bold header and then one line per player with that player's
        /// position as of eventId.
        /// </summary>
        public void LogPlayerPositions(int eventId)
        {
            foreach(TeamParser tp in teamParsers)
            {
                Logger.Bold("Team: " + tp.Team.Name);
                foreach(PlayerParser pp in tp.GetPlayers())
                {
                    Vec2i pos = pp.GetPosition(eventId);
                    Logger.Log(pp.Player.Name + ": " + pos, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                }
            }
        }
        public string GetMatchHeaderString()
        {
            return GetMatchHeaderString(teamParsers[0].Team.Name, teamParsers[1].Team.Name);
        }
        /// <summary>
        /// Static so callers can format a header from two names without a parser.
        /// </summary>
        public static string GetMatchHeaderString(string homeTeam, string awayTeam)
        {
            return homeTeam + " vs. " + awayTeam;
        }

        /// <summary>
        /// An out-of-range index returns a placeholder instead of throwing; for example, 2 gives
        /// "NO_TEAM_NAME (2)".
        /// </summary>
        public string GetTeamName(int teamnr)
        {
            if(teamnr<0 || teamnr > 1)
            {
                return "NO_TEAM_NAME (" + teamnr + ")";
            }
            return teamParsers[teamnr].Team.Name;
        }
        /// <summary>
        /// A new list on every call, home players followed by away players.
        /// </summary>
        public List<PlayerParser> GetPlayers()
        {
            if(teamParsers.Length<2)
            {
                throw new Exception("Tried to get players without parsed teams");
            }
            List<PlayerParser> players = new List<PlayerParser>();
            players.AddRange(teamParsers[0].GetPlayers());
            players.AddRange(teamParsers[1].GetPlayers());
            return players;
        }

        /// <summary>
        /// No range check; an index other than 0 or 1 throws IndexOutOfRangeException.
        /// </summary>
        public string GetTeamInfoString(int teamnr)
        {
            return teamParsers[teamnr].GetTeamInfoString();
        }

        public List<PlayerParser> GetPlayers(int teamnr)
        {
            return teamParsers[teamnr].GetPlayers();
        }
    }
}
