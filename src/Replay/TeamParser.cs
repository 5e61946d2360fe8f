/*
 * Builds one side of a match, home or away, from a replay XmlDocument. The constructor runs four
 * passes in a fixed order. It reads the coach login and the team state into the Team object and
 * counters, then builds a roster from the end-of-match player results. Next it fills each rostered
 * player's start-of-match stats from the first end-turn board state, and finally it marks expelled
 * players. Each pass picks its node by position, counting matching elements in document order,
 * with index 0 or 1 selecting the first or second occurrence. The later passes look players up in
 * the roster by MatchPlayerId.
 */
using BB2Replayer.Database;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Utils;
using System;
using System.Collections.Generic;
using System.Xml;

namespace BB2Replayer.Replay
{
    public class TeamParser
    {

        /// <summary>
        /// The index selects which occurrence of each per-team element is read, so the same replay
        /// yields the two teams through two instances. Passing anything other than 0 or 1 throws
        /// before any parsing.
        /// </summary>
        public TeamParser(int index, UI.Logger loggerParam, XmlDocument doc, Match _match, CompetitionParser _competitionParser)
        {
            if (index < 0 || index > 1)
            {
                UiUtils.ErrorMessage(logger, "Team constructor called with index " + index.ToString() + ", must be 0 or 1");
                throw new Exception("Team constructor called with index " + index.ToString() + ", must be 0 or 1");
            }

            // The logger, match and competition parser must be stored before parsing, because
            // ParsePlayerResult needs match.Id and the logger.
            logger = loggerParam;
            match = _match;
            competitionParser = _competitionParser;

            // The order matters. ParseTeams sets TeamId, which ParsePlayerResult copies into each
            // player. ParsePlayerResults fills the roster, and ParseListPitchPlayers and
            // ParseExpulsions both need it: an on-pitch player missing from it makes
            // ParsePlayerState throw.
            ParseTeams(index, doc);
            ParsePlayerResults(index, doc);
            ParseListPitchPlayers(index, doc);
            ParseExpulsions(doc);

            // Runs last because it reads Team.Name, Team.Race and Team.CoachName filled in by
            // ParseTeams.
            logger.Header(GetTeamInfoString());

        }

        public string GetHomeOrAway()
        {
            // TeamId keeps its default of 0 when the TeamState has no TeamId child, so such a team
            // is reported as Home. Any non-zero id counts as Away.
            if (TeamId == 0)
            {
                return "Home";
            }
            else
            {
                return "Away";
            }
        }

        public string GetTeamInfoString()
        {
            return GetHomeOrAway() + " team: " + Team.Name + " (" + Team.Race.GetLabel() + "). Coach: " + Team.CoachName + ".";
        }

        /// <summary>
        /// A linear scan that returns the first roster entry with this id. When nothing matches, id
        /// 5 gives the fallback text "UNKNOWN PLAYER: 5" rather than null or an exception.
        /// </summary>
        public string GetPlayerNameFromMatchPlayerId(int MatchPlayerId)
        {
            string name = "UNKNOWN PLAYER: " + MatchPlayerId.ToString();

            foreach (PlayerParser player in roster)
            {
                if (player.MatchPlayerId == MatchPlayerId)
                {
                    name = player.Player.Name;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// Returns the roster list itself, not a copy, so a caller that adds or removes entries
        /// changes this parser's roster.
        /// </summary>
        public List<PlayerParser> GetPlayers()
        {
            return roster;
        }

        public int Apothecary { get; set; }
        public int Popularity { get; set; }
        public int Cheerleaders { get; set; }
        public int AssistantCoaches { get; set; }
        public int Wizards { get; set; }

        public int FAME { get; set; }
        public int Babes { get; set; }

        public Team Team { get; set; } = new Team();

        /// <summary>
        /// A missing child element yields 0. A present but non-numeric one makes Int32.Parse throw.
        /// </summary>
        private int GetIntStat(XmlNode node, string name)
        {
            if (node[name] != null)
                return Int32.Parse(node[name].InnerText);

            else
                return 0;
        }

        private void ParseTeams(int index, XmlDocument doc)
        {
            // Takes the coach name from the index-th Login element in document order. For index 1,
            // the first node only raises currentIndex to 1, and the second node is read.
            XmlNodeList xmlLogins = doc.GetElementsByTagName("Login");
            int currentIndex = 0;
            foreach (XmlNode loginNode in xmlLogins)
            {
                if (currentIndex != index)
                {
                    currentIndex++;
                    continue;
                }

                Team.CoachName = loginNode.InnerText.Trim();
                break;
            }

            if (currentIndex >= 2)
            {
                throw new Exception("Couldn't find login at index " + index.ToString()
                    + " after looking through " + currentIndex.ToString() + " of them ");
            }

            // Reuses the same positional skip over TeamState elements, so Login and TeamState must
            // appear in the same team order.
            XmlNodeList xmlTeamStates = doc.GetElementsByTagName("TeamState");
            currentIndex = 0;
            foreach (XmlNode teamState in xmlTeamStates)
            {
                if (currentIndex != index)
                {
                    currentIndex++;
                    continue;
                }

                // Every child of Data is optional and leaves its field at the default when absent.
                // Data itself is dereferenced without a check, so a TeamState lacking it fails
                // with a NullReferenceException.
                XmlNode data = teamState["Data"];

                if (data["LobbyId"] != null)
                    LobbyId = data["LobbyId"].InnerText;

                if (data["Value"] != null)
                    Value = Int32.Parse(data["Value"].InnerText);

                if (data["TreasuryBeforeInducements"] != null)
                    TreasuryBeforeInducements = Int32.Parse(data["TreasuryBeforeInducements"].InnerText);

                if (data["TeamId"] != null)
                    TeamId = Int32.Parse(data["TeamId"].InnerText);

                if (data["Treasury"] != null)
                    Treasury = Int32.Parse(data["Treasury"].InnerText);

                if (data["Reroll"] != null)
                    Reroll = Int32.Parse(data["Reroll"].InnerText);

                if (data["Logo"] != null)
                    Logo = data["Logo"].InnerText;

                if (data["CoachSlot"] != null)
                    CoachSlot = Int32.Parse(data["CoachSlot"].InnerText);

                if (data["TeamColor"] != null)
                    TeamColor = Int32.Parse(data["TeamColor"].InnerText);

                if (data["Apothecary"] != null)
                    Apothecary = Int32.Parse(data["Apothecary"].InnerText);

                if (data["Popularity"] != null)
                    Popularity = Int32.Parse(data["Popularity"].InnerText);

                if (data["Cheerleaders"] != null)
                    Cheerleaders = Int32.Parse(data["Cheerleaders"].InnerText);

                if (data["AssistantCoaches"] != null)
                    AssistantCoaches = Int32.Parse(data["AssistantCoaches"].InnerText);

                if (data["Wizards"] != null)
                    Wizards = Int32.Parse(data["Wizards"].InnerText);

                if (data["Name"] != null)
                    Team.Name = data["Name"].InnerText;

                if (data["IdRace"] != null)
                    Team.Race = (Database.Types.RaceType)Int32.Parse(data["IdRace"].InnerText);

                // An unknown race id is logged but kept, so Team.Race can hold a value outside the
                // enum.
                if (!Enum.IsDefined(typeof(Database.Types.RaceType), Team.Race))
                {
                    logger.Error("Undefined race type " + Team.Race.ToString());
                }

                // If the LobbyId element was absent, the placeholder string is passed here. Any
                // exception from GetRowId leaves Team.LobbyId at -1 instead of aborting the parse.
                try
                {
                    Team.LobbyId = XmlUtils.GetRowId(LobbyId);
                }
                catch
                {
                    Team.LobbyId = -1;
                }

                break;
            }

            if (currentIndex >= 2)
            {
                throw new Exception("Couldn't find login at index " + index.ToString()
                    + " after looking through " + currentIndex.ToString() + " of them ");
            }
        }

        /// <summary>
        /// Parses the index-th PlayerResults block. Each child becomes one roster entry, added in
        /// document order.
        /// </summary>
        private void ParsePlayerResults(int index, XmlDocument doc)
        {
            XmlNodeList xmlPlayerResults = doc.GetElementsByTagName("PlayerResults");
            int currentIndex = 0;
            foreach (XmlNode playerResults in xmlPlayerResults)
            {
                if (currentIndex != index)
                {
                    currentIndex++;
                    continue;
                }

                // An empty block throws, so a team without result entries stops construction.
                if (!playerResults.HasChildNodes)
                {
                    throw new Exception("PlayerResults unexpectedly has no children");
                }

                foreach (XmlNode playerResult in playerResults.ChildNodes)
                {
                    ParsePlayerResult(playerResult);
                }

                break;
            }

            if (currentIndex >= 2)
            {
                throw new Exception("Couldn't find team at index " + index.ToString()
                    + " after looking through " + currentIndex.ToString() + " of them ");
            }
        }

        private void ParseListPitchPlayers(int index, XmlDocument doc)
        {
            // Only the first RulesEventEndTurn element is used. Its parent is the replay step
            // whose BoardState supplies the start-of-match stats.
            XmlNodeList xmlRulesEventEndTurn = doc.GetElementsByTagName("RulesEventEndTurn");
            if (xmlRulesEventEndTurn.Count < 1)
                throw new Exception("Cannot find RulesEventEndTurn in replay, invalid file!");

            XmlNode rulesEventEndTurn = xmlRulesEventEndTurn[0].ParentNode;
            if (rulesEventEndTurn["BoardState"] == null)
                throw new Exception("RulesEventKickOffChoice ReplayStep does not contain BoardState");

            // GetElementsByTagName on the BoardState element searches all its descendants. The
            // index-th ListPitchPlayers is taken as this team's, by the same positional rule as
            // the other passes.
            XmlNodeList xmlListPitchPlayers = rulesEventEndTurn["BoardState"].GetElementsByTagName("ListPitchPlayers");
            int currentIndex = 0;
            foreach (XmlNode listPitchPlayers in xmlListPitchPlayers)
            {
                if (currentIndex != index)
                {
                    currentIndex++;
                    continue;
                }

                if (!listPitchPlayers.HasChildNodes)
                {
                    throw new Exception("ListPitchPlayers unexpectedly has no children");
                }

                foreach (XmlNode playerState in listPitchPlayers.ChildNodes)
                {
                    ParsePlayerState(playerState);
                }

                break;
            }

            if (currentIndex >= 2)
            {
                throw new Exception("Couldn't find team at index " + index.ToString()
                    + " after looking through " + currentIndex.ToString() + " of them ");
            }
        }

        /// <summary>
        /// Builds one PlayerParser and its PlayerMatch keyed by match.Id, filling end-of-match
        /// values: stats go into StatsEnd, followed by skills, casualties and statistics counters.
        /// The player is added to the roster only at the very end, so an exception partway through
        /// leaves it out.
        /// </summary>
        private void ParsePlayerResult(XmlNode playerResult)
        {
            // New player to add to roster for the match
            PlayerParser player = new PlayerParser();
            Player playerTopLevel = player.Player;
            Database.ContentPlayer.PlayerMatch playerMatch = new Database.ContentPlayer.PlayerMatch
            {
                MatchId = match.Id     // Match is in this scope
            };
            // The same PlayerMatch object is stored in the dictionary and kept in playerMatch, so
            // later writes through either reference land in one place.
            playerTopLevel.PlayerMatches[match.Id] = playerMatch;

            XmlNode data = playerResult["PlayerData"];

            if (data == null)
                throw new Exception("<PlayerResult> entry has no PlayerData node!");

            // Setup TeamId foundation
            player.TeamId = TeamId;

            // Get player stats
            if (data["Name"] != null)
                playerTopLevel.Name = data["Name"].InnerText.Trim();

            // Absent stat elements leave StatsEnd at whatever PlayerMatch initialises them to.
            if (data["Ma"] != null)
                playerMatch.StatsEnd.MA = Int32.Parse(data["Ma"].InnerText);

            if (data["St"] != null)
                playerMatch.StatsEnd.ST = Int32.Parse(data["St"].InnerText);

            if (data["Ag"] != null)
                playerMatch.StatsEnd.AG = Int32.Parse(data["Ag"].InnerText);

            if (data["Av"] != null)
                playerMatch.StatsEnd.AV = Int32.Parse(data["Av"].InnerText);

            if (data["Id"] != null)
                player.MatchPlayerId = Int32.Parse(data["Id"].InnerText);

            if (data["Number"] != null)
                playerTopLevel.RosterNr = Int32.Parse(data["Number"].InnerText);

            if (data["IdPlayerTypes"] != null)
            {
                playerTopLevel.Type = (Database.Types.PlayerType)Int32.Parse(data["IdPlayerTypes"].InnerText);
            }

            // An unrecognised player type is logged but kept as the cast value.
            if (!Enum.IsDefined(typeof(Database.Types.PlayerType), playerTopLevel.Type))
            {
                logger.Error("Unrecognized player type: " + playerTopLevel.Type.ToString());
            }

            if (data["Level"] != null)
                playerMatch.StatsEnd.Level = Int32.Parse(data["Level"].InnerText);

            if (data["Experience"] != null)
                playerMatch.StatsEnd.SPP = Int32.Parse(data["Experience"].InnerText);


            // Xp sits on the PlayerResult node, not inside PlayerData, and is added after
            // Experience is assigned. For example, Experience 10 and Xp 3 give SPP 13. Reordering
            // these lines would lose the Xp.
            if (playerResult["Xp"] != null)
            {
                playerMatch.StatsEnd.SPP += Int32.Parse(playerResult["Xp"].InnerText);
            }

            // Without a LobbyId element, player.LobbyId keeps whatever PlayerParser starts with.
            // In either case, any exception from GetRowId falls back to -1.
            if (data["LobbyId"] != null)
            {
                player.LobbyId = data["LobbyId"].InnerText;
            }
            try
            {
                playerTopLevel.LobbyId = XmlUtils.GetRowId(player.LobbyId);
            }
            catch
            {
                playerTopLevel.LobbyId = -1;
            }

            // Copies the resolved id into this match's record. This is the same object as
            // playerMatch.
            playerTopLevel.PlayerMatches[match.Id].PlayerLobbyId = playerTopLevel.LobbyId;

            if (data["ListSkills"] != null)
            {
                string skills = data["ListSkills"].InnerText;
                // Each integer parsed from the ListSkills text is cast to SkillType and added,
                // with no check that the value is defined.
                foreach (int skill in Utils.XmlUtils.ParseIntsFromString(logger, skills))
                {
                    playerMatch.AddSkill((Database.Types.SkillType)skill);
                }
            }

            if (data["ListCasualties"] != null)
            {
                string casualities = data["ListCasualties"].InnerText;
                foreach (int casualityInt in Utils.XmlUtils.ParseIntsFromString(logger, casualities))
                {
                    Database.Types.CasualtyType casuality = (Database.Types.CasualtyType)casualityInt;
                    // Undefined casualty values are logged, but they are still added to StatsEnd.
                    if (!Enum.IsDefined(typeof(Database.Types.CasualtyType), casuality))
                    {
                        logger.Error("Unrecognized casualty type: " + casuality.ToString());
                    }
                    playerMatch.StatsEnd.AddCasualty(casuality);
                }
            }

            // When the Statistics node is absent, no counter is touched. When it is present, each
            // missing counter becomes 0 through GetIntStat.
            XmlNode statistics = playerResult["Statistics"];
            if (statistics != null)
            {
                playerMatch.InflictedTouchdowns = GetIntStat(statistics, "InflictedTouchdowns");
                playerMatch.InflictedTackles = GetIntStat(statistics, "InflictedTackles");
                playerMatch.SustainedTackles = GetIntStat(statistics, "SustainedTackles");
                playerMatch.InflictedInjuries = GetIntStat(statistics, "InflictedInjuries");
                playerMatch.SustainedInjuries = GetIntStat(statistics, "SustainedInjuries");
                playerMatch.InflictedKO = GetIntStat(statistics, "InflictedKO");
                playerMatch.SustainedKO = GetIntStat(statistics, "SustainedKO");
                playerMatch.InflictedCasualties = GetIntStat(statistics, "InflictedCasualties");
                playerMatch.SustainedCasualties = GetIntStat(statistics, "SustainedCasualties");
                playerMatch.InflictedDead = GetIntStat(statistics, "InflictedDead");
                playerMatch.SustainedDead = GetIntStat(statistics, "SustainedDead");
                playerMatch.InflictedMetersPassing = GetIntStat(statistics, "InflictedMetersPassing");
                playerMatch.InflictedMetersRunning = GetIntStat(statistics, "InflictedMetersRunning");
                playerMatch.InflictedPasses = GetIntStat(statistics, "InflictedPasses");
                playerMatch.InflictedCatches = GetIntStat(statistics, "InflictedCatches");
                playerMatch.InflictedInterceptions = GetIntStat(statistics, "InflictedInterceptions");
                playerMatch.SustainedExpulsions = GetIntStat(statistics, "SustainedExpulsions");
                playerMatch.MatchPlayed = GetIntStat(statistics, "MatchPlayed");
            }

            // The name is rewritten by Mercenaries.GetParsedName using the player type before the
            // check below, so the check sees the rewritten name.
            playerTopLevel.Name = Mercenaries.GetParsedName(playerTopLevel.Type, playerTopLevel.Name);
            if (playerTopLevel.Name.Contains("PLAYER"))
            {//suspicious player name showed up somehow, but without necessary fields to double check - ${player.name}, player.nuffle_name, etc..
                logger.Error("Suspicious player name " + playerTopLevel.Name + ", player type " + playerTopLevel.Type.ToString());
            }

            roster.Add(player);
        }

        /// <summary>
        /// Fills StatsStart on the PlayerMatch created earlier by ParsePlayerResult, so this must
        /// run after the roster is built. Unlike SPP in StatsEnd, the start SPP takes Experience
        /// with no Xp added.
        /// </summary>
        private void ParsePlayerState(XmlNode playerState)
        {
            XmlNode data = playerState["Data"];

            if (data == null)
                throw new Exception("<PlayerState> entry has no data node!");

            // Get player id, used to search instead of index in roster list

            PlayerParser playerParser = null;
            // The Id element is required. A missing one throws a NullReferenceException, and a
            // non-numeric one throws a FormatException.
            int currentPlayerId = Int32.Parse(data["Id"].InnerText);
            foreach (PlayerParser player in roster)
            {
                if (player.MatchPlayerId == currentPlayerId)
                {
                    playerParser = player;
                    break;
                }
            }

            // Every player on the board must already exist in this team's roster, otherwise
            // construction fails.
            if (playerParser == null)
                throw new Exception("Unable to find player id " + currentPlayerId + " in roster!");

            Database.ContentPlayer.PlayerMatchStats playerMatchStatsStart = playerParser.Player.PlayerMatches[match.Id].StatsStart;
            // Get player stats
            if (data["Ma"] != null)
                playerMatchStatsStart.MA = Int32.Parse(data["Ma"].InnerText);

            if (data["St"] != null)
                playerMatchStatsStart.ST = Int32.Parse(data["St"].InnerText);

            if (data["Ag"] != null)
                playerMatchStatsStart.AG = Int32.Parse(data["Ag"].InnerText);

            if (data["Av"] != null)
                playerMatchStatsStart.AV = Int32.Parse(data["Av"].InnerText);

            if (data["Level"] != null)
                playerMatchStatsStart.Level = Int32.Parse(data["Level"].InnerText);

            if (data["Experience"] != null)
                playerMatchStatsStart.SPP = Int32.Parse(data["Experience"].InnerText);

            // Casualties are handled as in ParsePlayerResult: undefined values are logged and
            // still recorded, here into StatsStart.
            if (data["ListCasualties"] != null)
            {
                string casualities = data["ListCasualties"].InnerText;
                foreach (int casualityInt in Utils.XmlUtils.ParseIntsFromString(logger, casualities))
                {
                    Database.Types.CasualtyType casuality = (Database.Types.CasualtyType)casualityInt;
                    if (!Enum.IsDefined(typeof(Database.Types.CasualtyType), casuality))
                    {
                        logger.Error("Unrecognized casualty type: " + casuality.ToString());
                    }
                    playerMatchStatsStart.AddCasualty(casuality);
                }
            }
        }

        // Finds the expelled players and marks each of them in the roster
        private void ParseExpulsions(XmlDocument doc)
        {

            // First collect the ids of the expelled players
            List<int> expelledPlayerIds = new List<int>();

            // This scans the whole document, not just this team's nodes. Each SustainedExpulsions
            // element is expected to have a grandparent with a Data child holding Id and Name.
            XmlNodeList xmlSustainedExpulsions = doc.GetElementsByTagName("SustainedExpulsions");
            foreach (XmlNode xmlNode in xmlSustainedExpulsions)
            {
                XmlElement playerStateData = xmlNode.ParentNode.ParentNode["Data"];
                int currentPlayerId = Int32.Parse(playerStateData["Id"].InnerText);
                string playerName = playerStateData["Name"].InnerText;

                // Duplicates are dropped, so a player seen under several steps is looked up only
                // once.
                if (!expelledPlayerIds.Contains(currentPlayerId))
                {
                    expelledPlayerIds.Add(currentPlayerId);
                }
            }

            // Then check if any player in roster was expelled
            foreach (int expelledPlayerId in expelledPlayerIds)
            {
                // Ids not in this roster are ignored, which is how the other team's expelled
                // players are skipped.
                PlayerParser selectedPlayer = null;
                foreach (PlayerParser player in roster)
                {
                    if (player.MatchPlayerId == expelledPlayerId)
                    {
                        selectedPlayer = player;
                        break;
                    }
                }

                if (selectedPlayer != null)
                {
                    // Sets the count to 1 however many times the player appears. Because this pass
                    // runs after ParsePlayerResult, it overwrites any SustainedExpulsions value
                    // read from Statistics.
                    selectedPlayer.Player.PlayerMatches[match.Id].SustainedExpulsions = 1;
                }
            }
        } // end of ParseExpulsion()

        /// <summary>
        /// These counters are read from the team's TeamState Data and stay 0 when their element is
        /// absent.
        /// </summary>
        private int Value = 0;
        private int TreasuryBeforeInducements = 0;
        private int TeamId = 0;
        private int Treasury = 0;
        private int Reroll = 0;
        private int CoachSlot = 0;
        private int TeamColor = 0;
        private Database.Match match = null;
        private CompetitionParser competitionParser = null;
        private UI.Logger logger = null;
        /// <summary>
        /// Passed to GetRowId when the TeamState has no LobbyId element, in which case Team.LobbyId
        /// ends up as whatever that call yields, or -1 if it throws.
        /// </summary>
        private string LobbyId = "Placeholder LobbyId";
        private string Logo = "Placeholder logo";
        /// <summary>
        /// Built by ParsePlayerResults in PlayerResults order and searched linearly by
        /// MatchPlayerId in every later pass.
        /// </summary>
        private readonly List<PlayerParser> roster = new List<PlayerParser>();
    } // end of TeamParser
} // End of namespace
