/*
 * Keeps one in-memory replay database of leagues, competitions, rounds, matches, teams, players,
 * file entries and reports, loads it from a MessagePack file with a small version side file, and
 * writes both back. Open loads the cached file list, then OpenDatabase loads or recreates the
 * database, drops stale file entries, imports .bbrz and admin-result files from the data directory
 * and the game's document folder through ReplayParser, regenerates reports when the report version
 * differs, and saves only when something changed. The Add methods merge parsed objects keyed by
 * their ids and keep an object already stored under a key. The Populate methods refill the
 * observable collections on the WPF dispatcher for binding. Every member reads the private
 * database field, so Open or RebuildDatabase has to run first.
 */
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.Replay;
using BB2Replayer.Storage;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using MessagePack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace BB2Replayer.Database
{
    /// <summary>
    /// Built from only the logger and settings; the database field stays null until OpenDatabase or
    /// RebuildDatabase assigns it, so calling any lookup, Add or Populate method earlier throws.
    /// </summary>
    public class DatabaseManager
    {
        /// <summary>
        /// Per-path cache of md5 and league id. GetBbrzFiles uses it to skip rehashing and to skip
        /// files of ignored or unsubscribed leagues, and SaveDatabase saves it after every save
        /// attempt.
        /// </summary>
        public FileList FileList { get; set; } = new FileList();
        /// <summary>
        /// Holds only leagues that are both in database.Leagues and in LeagueSubscriptions.
        /// PopulateObservableLeagues edits it in place, so entries already present keep their
        /// position and only newly added ones follow name order.
        /// </summary>
        public ObservableCollection<League> ObservableLeagues { get; set; } = new ObservableCollection<League>();
        /// <summary>
        /// Competitions of a single league, highest id first, replaced wholesale on each
        /// PopulateObservableCompetitions call.
        /// </summary>
        public ObservableCollection<Competition> ObservableCompetitions { get; set; } = new ObservableCollection<Competition>();

        /// <summary>
        /// Filled from ReportHelpers.GetTeamStandings together with the match and graveyard lists
        /// by PopulateObservableStandings, so the three lists always describe the same competition.
        /// </summary>
        public ObservableCollection<BB2Replayer.Database.Reports.TeamStanding> ObservableStandings
            { get; set; } = new ObservableCollection<BB2Replayer.Database.Reports.TeamStanding>();

        public ObservableCollection<BB2Replayer.Database.Reports.MatchStanding> ObservableMatches
            { get; set; } = new ObservableCollection<BB2Replayer.Database.Reports.MatchStanding>();

        /// <summary>
        /// Per-player rows for one team, replaced by PopulateObservableTeamInfo.
        /// </summary>
        public ObservableCollection<BB2Replayer.Database.Reports.PlayerStatus> ObservableTeamInfo
            { get; set; } = new ObservableCollection<BB2Replayer.Database.Reports.PlayerStatus>();

        public ObservableCollection<BB2Replayer.Database.Reports.PlayerStatus> ObservableGraveyard // just dead players, for now
            { get; set; } = new ObservableCollection<BB2Replayer.Database.Reports.PlayerStatus>();

        private Logger logger;
        private Settings settings;
        private Database database;
        /// <summary>
        /// Written both into Database.Version and into the meta file by SaveDatabase. OpenDatabase
        /// rebuilds from scratch when either copy differs, and a value of zero or less forces a
        /// rebuild on every start through the ArgumentOutOfRangeException branch.
        /// </summary>
        private readonly int databaseLogicVersion = 167;
        /// <summary>
        /// File names are joined to DataDir with a backslash, e.g. DataDir "C:\data" gives
        /// "C:\data\db.bin" and "C:\data\db.version".
        /// </summary>
        private readonly string databaseFile = "db.bin";
        private readonly string databaseMetaFile = "db.version";
        /// <summary>
        /// OpenDatabase compares this with database.ReportVersion and runs CreateAllWebReports on a
        /// mismatch; SaveDatabase then stamps it, so the regeneration happens once per change of
        /// this number.
        /// </summary>
        private readonly int databaseReportVersion = 11; // increase this to trigger a forced re-creation of reports. Increase when adding new reports.

        /// <summary>
        /// Syncs the list instead of clearing it: drops leagues that are unsubscribed or no longer
        /// stored as a value in database.Leagues (ContainsValue uses the League's equality), then
        /// appends subscribed leagues that are not yet shown.
        /// </summary>
        public void PopulateObservableLeagues()
        {
            // Clean up deleted ones
            Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Background, new Action(() => {
                // Removals are collected first because removing from ObservableLeagues while a
                // foreach walks it would throw an InvalidOperationException.
                List<League> RemoveUs = new List<League>();
                foreach (League observableLeague in ObservableLeagues)
                {
                    if (!settings.Current.LeagueSubscriptions.Contains(observableLeague.Id) || !database.Leagues.ContainsValue(observableLeague))
                    {
                        RemoveUs.Add(observableLeague);
                    }
                }

                foreach (League observableLeague in RemoveUs)
                {
                    ObservableLeagues.Remove(observableLeague);
                }

                // Add new
                foreach (KeyValuePair<int, League> Entry in database.Leagues.OrderBy(Entry => Entry.Value.Name))
                {

                    // Contains uses the same equality as the removal pass, so a league already
                    // shown is not added twice.
                    if (settings.Current.LeagueSubscriptions.Contains(Entry.Value.Id) && !ObservableLeagues.Contains(Entry.Value))
                    {
                        ObservableLeagues.Add(Entry.Value);
                    }
                }
            }));
        }

        public void PopulateObservableCompetitions(int leagueId)
        {
            // BeginInvoke queues the work on the UI thread at background priority and returns at
            // once, so the collection is still stale when this method returns; the collections are
            // only ever touched on the dispatcher thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                ObservableCompetitions.Clear();
                // An unknown leagueId leaves the list empty rather than throwing.
                if (database.Leagues.ContainsKey(leagueId))
                {
                    foreach (Competition competition in database.Leagues[leagueId].Competitions.Values.OrderByDescending(Key => Key.Id))
                    {
                        ObservableCompetitions.Add(competition);
                    }
                }
            }));
        }

        public void PopulateObservableStandings(Competition competition)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                ObservableStandings.Clear();
                // GetTeamStandings returns key/value pairs; only the standing objects are added,
                // in the order the helper enumerates them.
                foreach (KeyValuePair<int, BB2Replayer.Database.Reports.TeamStanding> teamStanding in BB2Replayer.Database.Reports.ReportHelpers.GetTeamStandings(competition))
                {
                    ObservableStandings.Add(teamStanding.Value);
                }

                // Matches and graveyard are cleared and refilled in the same dispatcher call as
                // the standings, so a binding never sees standings of one competition next to
                // matches of another.
                ObservableMatches.Clear();
                foreach (BB2Replayer.Database.Reports.MatchStanding matchStanding in BB2Replayer.Database.Reports.ReportHelpers.GetMatchStandings(competition))
                {
                    ObservableMatches.Add(matchStanding);
                }

                ObservableGraveyard.Clear();
                foreach (BB2Replayer.Database.Reports.PlayerStatus deadPlayer in BB2Replayer.Database.Reports.ReportHelpers.GetGraveyard(competition))
                {
                    ObservableGraveyard.Add(deadPlayer);
                }
            }));
        }

        /// <summary>
        /// Same queued pattern as the standings; the team argument is captured by the lambda and
        /// read when the dispatcher runs it.
        /// </summary>
        public void PopulateObservableTeamInfo(Team team)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                ObservableTeamInfo.Clear();
                foreach (BB2Replayer.Database.Reports.PlayerStatus player in BB2Replayer.Database.Reports.ReportHelpers.GetPlayerStatusList(team))
                {
                    ObservableTeamInfo.Add(player);
                }
            }));
        }

        public DatabaseManager(Logger _logger, Settings _settings)
        {
            logger = _logger;
            settings = _settings;
        }

        /// <summary>
        /// Order matters: the file list must be loaded before OpenDatabase scans directories, since
        /// GetBbrzFiles reads cached md5s and league ids from it, and the leagues can only be
        /// listed once the database exists.
        /// </summary>
        public void Open()
        {
            FileList.Open(logger, settings);
            OpenDatabase();
            PopulateObservableLeagues();
        }

        /// <summary>
        /// Throws for a lobby id of zero or less. A team seen for the first time is stored as
        /// given; for a known team only the new object's last TeamMatch is merged into the stored
        /// team, and every other field of the stored team is kept. The id is returned in both
        /// cases.
        /// </summary>
        public int AddTeam(Match match, Team newTeam)
        {
            if (newTeam.LobbyId <= 0)
            {
                throw new Exception("Failed to add team, invalid team id " + newTeam.LobbyId + "! Name " + newTeam.Name + ", coach " + newTeam.CoachName);
            }    
            if (!database.Teams.ContainsKey(newTeam.LobbyId))
            {
                // The returned TeamMatch is discarded; only the call is wanted before the object
                // is stored.
                var _unused_ = newTeam.GetLastTeamMatch(); // calculate and store opposition team index
                database.Teams[newTeam.LobbyId] = newTeam;
            }
            else // add/update match reference for existing team
            {
                // clean up old references - not necessary, replayparser checks already exists.

                // add new references
                Team foundTeam = database.Teams[newTeam.LobbyId];
                TeamMatch newTeamMatch = newTeam.GetLastTeamMatch();
                // TeamMatches is keyed by match id, so importing the same match again for a known
                // team leaves the stored TeamMatch untouched.
                if (!foundTeam.TeamMatches.ContainsKey(newTeamMatch.GetMatch().Id))
                {
                    foundTeam.TeamMatches[newTeamMatch.GetMatch().Id] = newTeamMatch;
                    // Back-references are pointed at the stored team; MatchId comes from the match
                    // argument while the dictionary key came from GetMatch().Id.
                    newTeamMatch.TeamLobbyId = foundTeam.LobbyId;
                    newTeamMatch.MatchId = match.Id;
                }
            }
            return newTeam.LobbyId;
        }

        /// <summary>
        /// Mirrors AddTeam for players and throws for a lobby id of zero or less. The player id is
        /// appended to team.PlayerLobbyIds only when the player is first seen, so a known player
        /// appearing for a different team is not appended to that team's list. Returns the stored
        /// instance, which is not newPlayer when the player already existed.
        /// </summary>
        public ContentPlayer.Player AddPlayer(Match match, Team team, ContentPlayer.Player newPlayer)
        {
            if (newPlayer.LobbyId <= 0)
            {
                throw new Exception("Failed to add player, invalid player id " + newPlayer.LobbyId + "! Name " + newPlayer.Name);
            }
            if (!database.Players.ContainsKey(newPlayer.LobbyId))
            {
                var _unused_ = newPlayer.GetLastPlayerMatch(); // calculate and store opposition player and team lobbied
                database.Players[newPlayer.LobbyId] = newPlayer;
                team.PlayerLobbyIds.Add(newPlayer.LobbyId);
            }
            else
            {
                // cleanup old references - not needed as replay importer core checks if match already exists before importing.

                // add new references
                ContentPlayer.Player foundPlayer = database.Players[newPlayer.LobbyId];
                ContentPlayer.PlayerMatch newPlayerMatch = newPlayer.GetLastPlayerMatch();
                // Keyed by match id, so a repeated import of one match adds no second PlayerMatch.
                if (!foundPlayer.PlayerMatches.ContainsKey(newPlayerMatch.GetMatch().Id))
                {
                    foundPlayer.PlayerMatches[newPlayerMatch.GetMatch().Id] = newPlayerMatch;
                    newPlayerMatch.PlayerLobbyId = foundPlayer.LobbyId;
                    newPlayerMatch.MatchId = match.Id;
                }
            }

            // Runs on every call, so the team passed in the most recent call becomes the player's
            // team even when the player was already stored.
            database.Players[newPlayer.LobbyId].TeamLobbyId = team.LobbyId;
            return database.Players[newPlayer.LobbyId];
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing; the team and player lookups below
        /// behave the same.
        /// </summary>
        public Match GetMatchFromId(String id)
        {
            if (database.Matches.ContainsKey(id))
            {
                return database.Matches[id];
            }
            return null;
        }

        public Team GetTeamFromLobbyId(int id)
        {
            if (database.Teams.ContainsKey(id))
            {
                return database.Teams[id];
            }
            return null;
        }

        public ContentPlayer.Player GetPlayerFromLobbyId(int id)
        {
            if (database.Players.ContainsKey(id))
            {
                return database.Players[id];
            }
            return null;
        }

        /// <summary>
        /// The first match stored under an id wins: FileMd5 is set only when the match is new, and
        /// a second file with the same match id changes nothing. The id is returned either way.
        /// </summary>
        public String AddMatch(Match newMatch, FileEntry file)
        {
            if (!database.Matches.ContainsKey(newMatch.Id))
            {
                newMatch.FileMd5 = file.Md5;
                database.Matches[newMatch.Id] = newMatch;
            }

            return newMatch.Id;
        }

        /// <summary>
        /// Nothing is removed here: a new admin result with result Deleted is written for the same
        /// league, competition, round and teams. An unknown id throws from this method, outside the
        /// try in CreateAdminResult.
        /// </summary>
        internal void DeleteAdminResult(string matchId)
        {
            var existingMatch = GetMatchFromId(matchId) ?? throw new Exception("No such match: " + matchId);
            CreateAdminResult(existingMatch.LeagueId, existingMatch.CompetitionId, existingMatch.RoundId, existingMatch.GetTeam(Types.TeamType.Home), existingMatch.GetTeam(Types.TeamType.Away), Types.AdminResults.Deleted);
        }

        /// <summary>
        /// Writes the result as an indented JSON file under the data directory, imports it through
        /// ImportFile and a ReplayParser, saves the database and refreshes the standings. Any
        /// exception along the way is logged and not rethrown, so callers cannot tell success from
        /// failure.
        /// </summary>
        public void CreateAdminResult(int leagueId, int competitionId, int roundId, Team home, Team away, Types.AdminResults result)
        {
            try
            {
                // A missing side is replaced by the dummy team with lobby id int.MaxValue, so the
                // id and file name below always have two team ids.
                if (home == null)
                {
                    home = GetDummyTeam();
                }

                if (away == null)
                {
                    away = GetDummyTeam();
                }

                // One UTC timestamp feeds both the id and MatchFinished, so the two always agree.
                var dateAndTime = DateTime.UtcNow;
                AdminResult newResult = new AdminResult
                {
                    HomeLobbyId = home.LobbyId,
                    AwayLobbyId = away.LobbyId,
                    LeagueId = leagueId,
                    CompetitionId = competitionId,
                    RoundId = roundId,
                    MatchId = "Admin-result-" + leagueId + "-" + competitionId + "-" + roundId + "-" + home.LobbyId + "-" + away.LobbyId + "-" + dateAndTime.ToString("yyyy-MM-dd-HH-mm-ss"),
                    MatchName = Replay.MatchParser.GetMatchHeaderString(home.Name, away.Name),
                    MatchFinished = dateAndTime.ToString(),
                    Result = result
                };
                // MatchFinished is the timestamp formatted with the current culture's default
                // pattern, unlike the fixed pattern used in the id.
                string json = JsonConvert.SerializeObject(newResult, Formatting.Indented);
                var replayRelPath = GetReplayRelPath(leagueId, competitionId, roundId);
                // The file goes into DataDir/League{l}/Competition{c}/Round{r}, which is created
                // when missing.
                string newResultPath = settings.Current.DataDir + "/" + replayRelPath + "/" + newResult.MatchId + AdminResult.AdminResultExtension;
                // CreateDirectory creates every missing level of the path and does nothing when it
                // already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(newResultPath));
                File.WriteAllText(newResultPath, json);
                // ImportFile hashes the new file and stores the entry in database.Files only for
                // the .bbrz extension; the returned FileEntry is handed to the parser either way.
                var _unused_ = new ReplayParser(ImportFile(newResultPath), logger, false);
                SaveDatabase();
                // The lookup depends on the parser having added the match by now; if it has not,
                // GetMatchFromId returns null, the next line throws, and the catch below logs it
                // after the save has already happened.
                var createdAdminResult = GetMatchFromId(newResult.MatchId);
                PopulateObservableStandings(createdAdminResult.GetCompetition());
            }
            catch (Exception e)
            {
                logger.Error("Failed to create admin result: " + e.Message);
            }
        }

        public bool ContainsLeagueId(int id)
        {
            // Key lookup only; a league that exists only inside a competition chain but not in
            // database.Leagues is not found.
            return database.Leagues.ContainsKey(id);
        }

        public League GetLeague(int id)
        {
            if (database.Leagues.ContainsKey(id))
            {
                return database.Leagues[id];
            }
            return null;
        }

        public League GetLeagueFromCompetition(Competition competition)
        {
            // Returns the first league whose Competitions contains the competition id; with no
            // such league FirstOrDefault yields a default pair whose Value is null.
            return database.Leagues.FirstOrDefault(c => c.Value.Competitions.ContainsKey(competition.Id)).Value;
        }

        /// <summary>
        /// Ignored leagues are left out; the order is the dictionary's enumeration order, not
        /// sorted by name.
        /// </summary>
        public List<KeyValuePair<int, string>> GetLeagueNames()
        {
            List<KeyValuePair<int, string>> leagueNames = new List<KeyValuePair<int, string>>();
            foreach (League league in database.Leagues.Values)
            {
                if (!FileUtils.IgnoredLeagues.Contains(league.Id))
                {
                    leagueNames.Add(new KeyValuePair<int, string>(league.Id, league.Name));
                }
            }

            return leagueNames;
        }

        /// <summary>
        /// Throws for an id of zero or less; an existing league with the same id is kept and the
        /// new object is discarded.
        /// </summary>
        public int AddLeague(League newLeague)
        {
            if (newLeague.Id <= 0)
            {
                throw new Exception("Failed to add league, invalid league id " + newLeague.Id + "! Name " + newLeague.Name);
            }

            if (!database.Leagues.ContainsKey(newLeague.Id))
            {
                database.Leagues[newLeague.Id] = newLeague;
            }

            return newLeague.Id;
        }

        /// <summary>
        /// Throws for an id of zero or less. The competition is stored into the league object
        /// passed in, which need not be the instance held in database.Leagues.
        /// </summary>
        public int AddCompetition(League league, Competition competition)
        {
            if (competition.Id <= 0)
            {
                throw new Exception("Failed to add league, invalid league id " + competition.Id + "! Name " + competition.Name);
            }

            if (!league.Competitions.ContainsKey(competition.Id))
            {
                league.Competitions[competition.Id] = competition;
            }

            return competition.Id;
        }

        /// <summary>
        /// No id check here, so round ids of zero or below are accepted; an existing round under
        /// the id is kept.
        /// </summary>
        public int AddRound(Competition competition, ContentLeague.ContentCompetition.Round round)
        {
            if (!competition.Rounds.ContainsKey(round.Id))
            {
                competition.Rounds[round.Id] = round;
            }
            return round.Id;
        }

        /// <summary>
        /// Collects md5s of file entries that resolve to a match outside the ignored leagues;
        /// entries without a match are skipped.
        /// </summary>
        public List<String> GetMd5OfFilesWithMatch()
        {
            List<String> matchFileMd5s = new List<string>();
            foreach (KeyValuePair<string, FileEntry> fileEntry in database.Files)
            {
                Match match = fileEntry.Value.GetMatch();
                if (match != null && !FileUtils.IgnoredLeagues.Contains(match.LeagueId))
                {
                    matchFileMd5s.Add(fileEntry.Value.Md5);
                }
            }
            return matchFileMd5s;
        }

        /// <summary>
        /// Every report's md5 is returned, duplicates included, in dictionary order.
        /// </summary>
        public List<String> GetMd5OfReports()
        {
            List<String> reportFileMd5s = new List<string>();
            foreach (KeyValuePair<string, Report> reportEntry in database.Reports)
            {
                reportFileMd5s.Add(reportEntry.Value.Md5);
            }
            return reportFileMd5s;
        }

        public FileEntry GetFileEntry(String md5)
        {
            if (database.Files.ContainsKey(md5))
            {
                return database.Files[md5];
            }
            return null;
        }

        /// <summary>
        /// Removing an unknown md5 is a no-op.
        /// </summary>
        public void RemoveFileEntry(String md5)
        {
            if (database.Files.ContainsKey(md5))
            {
                database.Files.Remove(md5);
            }
        }

        /// <summary>
        /// Returns whatever the stored match's GetFile gives, so it can be null even when the match
        /// id is known.
        /// </summary>
        public FileEntry GetFileEntryFromMatchId(String matchId)
        {
            if (database.Matches.ContainsKey(matchId))
            {
                return database.Matches[matchId].GetFile();
            }
            return null;
        }

        /// <summary>
        /// Reports are not keyed by md5, so this is a linear scan that returns the first report
        /// with that md5, or null.
        /// </summary>
        public Report GetReportEntry(String md5)
        {
            foreach (var report in database.Reports)
            {
                if (report.Value.Md5 == md5)
                {
                    return report.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Identity is the md5 of the file contents, not the path: a file already known under
        /// another name returns the stored entry unchanged. A new entry starts with an empty
        /// RelPath and is stored only for .bbrz files; any other extension is returned without
        /// being added to database.Files.
        /// </summary>
        public FileEntry ImportFile(String path)
        {
            logger.Header("Importing file: " + path);

            // calculate md5
            String md5 = FileUtils.GetMd5SumStringOfFile(path);
            logger.Log("Checking md5sum: " + md5, LogEntryType.Normal, "Normal", ThemeColour.Foreground);

            FileEntry newFileEntry = GetFileEntry(md5);
            if (newFileEntry != null)
            {
                logger.Bold("Match already exists in database: " + newFileEntry.Md5);
                return newFileEntry;
            }
            else
            {
                logger.Bold("Match does not exist, importing: " + md5);
                newFileEntry = new FileEntry
                {
                    Md5 = md5,
                    Path = path,
                    RelPath = "",
                    FileName = Path.GetFileName(path)
                };

                // The extension is lower-cased, so ".BBRZ" is also accepted.
                if (Path.GetExtension(path).ToLower() == ".bbrz")
                {
                    // A blank md5 is logged and the entry is not stored, but it is still returned
                    // to the caller.
                    if (String.IsNullOrWhiteSpace(md5) || String.IsNullOrWhiteSpace(newFileEntry.Md5))
                    {
                        logger.Error("Tried to add file with blank md5sum, something's gone horribly wrong in ImportFile!");
                    }
                    else
                    {
                        database.Files[md5] = newFileEntry;
                    }
                }
                else
                {
                    logger.Log("Not importing file of type " + Path.GetExtension(path) + " into database, only .bbrz files will be added", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                }
            }

            return newFileEntry;
        }

        /// <summary>
        /// Processes only entries whose lower-cased extension equals the extension argument, so
        /// callers pass it in lower case. Already-known md5s are only given the new RelPath when
        /// updateRelPath is set; new ones are registered and parsed. Each file has its own try, so
        /// one bad file is logged and the loop continues. Returns true when at least one new entry
        /// was added.
        /// </summary>
        private bool ImportFileEntries(List<FileEntry> allFiles, bool updateRelPath, String extension)
        {
            App app = Application.Current as App;
            bool databaseChanged = false;
            List<FileEntry> files = allFiles.Where(f => Path.GetExtension(f.Path).ToLower() == extension).ToList();
            if (files.Count > 0)
            {
                int increment = 0;
                foreach (FileEntry file in files)
                {
                    // Stops early when the application is shutting down; the wait for running
                    // parsers below still happens.
                    if (app.ShuttingDown)
                    {
                        break;
                    }

                    try
                    {
                        // Counts every file in the filtered list, known or new, so the status text
                        // "file n of total" tracks the position in that list.
                        increment++;
                        if (GetFileEntry(file.Md5) == null)
                        {
                            // Blocks until ReplayParser reports a free queue slot before starting
                            // another parse.
                            ReplayParser.WaitForParserQueueSlot(logger);
                            logger.SetStatusBusy("Importing " + extension + " file " + increment + " of " + files.Count, false, true);

                            if (string.IsNullOrWhiteSpace(file.Md5))
                            {
                                throw new Exception("There's a file entry in database without md5!");
                            }

                            // The entry is stored and the change flag set before the parser is
                            // constructed, so a parser that throws still leaves the file recorded
                            // and the database marked as changed.
                            database.Files[file.Md5] = file;
                            databaseChanged = true;
                            var _unused_ = new ReplayParser(file, logger, true); // will queue team importing if possible
                        }
                        else if (updateRelPath)
                        {
                            database.Files[file.Md5].RelPath = file.RelPath;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error("Failed to import match: " + e.Message);
                        FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
                    }
                }

                // Waits for all queued parsers, so when this returns the imported matches are in
                // the database and the caller can save.
                ReplayParser.WaitForParsers(logger); // wait for team importing to finish
            }

            return databaseChanged;
        }

        /// <summary>
        /// Scans the directory tree once, then imports in two passes: all .bbrz replays first, then
        /// admin-result files, so admin results are parsed after the replays found in the same
        /// scan. The two change flags are OR-ed together.
        /// </summary>
        public bool ImportDirectoryAndParseMatches(String path, bool updateRelPath = false)
        {
            logger.SetStatusBusy("Importing directory: " + path, true, true);

            List<FileEntry> files = new List<FileEntry>();
            GetBbrzFiles(files, path);

            logger.Log("Found " + files.Count + " files", LogEntryType.Normal, "Normal", ThemeColour.Foreground);

            bool databaseChanged = false;
            databaseChanged |= ImportFileEntries(files, updateRelPath, ".bbrz");
            databaseChanged |= ImportFileEntries(files, updateRelPath, AdminResult.AdminResultExtension);
            return databaseChanged; // should learn how to do this properly, with list/map/collection/object.. don't know the proper name
        }

        /// <summary>
        /// Looks only at direct children of the user's Documents folder named BloodBowl2 and
        /// returns that folder's full path, or an empty string when it is absent.
        /// </summary>
        private String GetBB2DocDir()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            foreach (string dir in Directory.EnumerateDirectories(appData, "BloodBowl2"))
            {
                if (dir == appData + "\\BloodBowl2")
                {
                    return dir;
                }
            }
            return "";
        }

        /// <summary>
        /// Recursive search for .bbrz files in a directory
        /// Useful to automagically pick up manually downloaded replays located in the game doc folder
        /// </summary>
        /// <param name="files"></param>
        /// <param name="thisDir"></param>
        private void GetBbrzFiles(List<FileEntry> files, String thisDir)
        {
            bool updateList = false;
            // SearchOption.AllDirectories enumerates the whole tree in one call, so this method
            // does not call itself; the suffix test is done on the lower-cased path.
            foreach (string currentFile in Directory.GetFiles(thisDir, "*.*", SearchOption.AllDirectories).Where(file => file.ToLower().EndsWith(".bbrz") || file.ToLower().EndsWith(AdminResult.AdminResultExtension)).ToList())
            {
                bool ignore = false;
                FileListEntry fileEntry = this.FileList.GetFileListEntry(currentFile);
                
                // A cached league id of zero or less marks the file as skipped on every scan.
                if (fileEntry != null && fileEntry.LeagueId != null && (int)fileEntry.LeagueId <= 0)
                { // previously condemned to ignoredleagues ("Admin -pickup-replays <md5-or-path>" has forced import).
                    ignore = true;
                }
                // Files of leagues the user unsubscribed from are skipped as well, using the
                // league id cached in the file list.
                if (fileEntry != null && fileEntry.LeagueId != null && (settings.Current.LeagueUnSubscriptions.Contains((int)fileEntry.LeagueId)))
                {
                    ignore = true;
                }

                if (!ignore)
                {
                    string md5;
                    // A cached md5 avoids rehashing unchanged paths. Otherwise the file is hashed
                    // and recorded in the file list with any league id already known for that
                    // path.
                    if (fileEntry != null && !String.IsNullOrWhiteSpace(fileEntry.Md5))
                    {
                        md5 = fileEntry.Md5;
                    }
                    else
                    {
                        md5 = FileUtils.GetMd5SumStringOfFile(currentFile);
                        this.FileList.SetFileListEntry(currentFile, md5, fileEntry?.LeagueId);
                        updateList = true;
                    }
                    // RelPath is relative to the scanned root, so the same file found under the
                    // data directory and under the game folder gets different RelPaths.
                    FileEntry file = new FileEntry
                    {
                        Md5 = md5,
                        Path = currentFile,
                        RelPath = FileUtils.GetRelativePath(currentFile, thisDir),
                        FileName = Path.GetFileName(currentFile)
                    };

                    files.Add(file);
                }
            }
            // The file list is written back only when a new hash was recorded in this scan.
            if (updateList)
            {
                this.FileList.Save(logger, settings);
            }
        }

        /// <summary>
        /// The last-modified and last-imported times are only logged; the directory is always
        /// imported. updateRelPath is true here, so stored entries take their path relative to the
        /// data directory. The import time is then stamped with local time and settings are saved.
        /// </summary>
        public bool ImportDataDir()
        {
            DateTime lastModifiedTime = FileUtils.GetLastModifiedDirTime(settings.Current.DataDir, out String matchPath);
            logger.Log("Last modified replay in data dir: " + lastModifiedTime + " (" + matchPath + ")", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("Last imported time: " + settings.Current.DataDirLastImported, LogEntryType.Normal, "Normal", ThemeColour.Foreground);

            logger.Header("Looking for .bbrz files in BB2Replayer data directory: ");
            logger.Log(settings.Current.DataDir, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            // Returns whether the import added any file entry.
            bool databaseChanged = ImportDirectoryAndParseMatches(settings.Current.DataDir, true);

            settings.Current.DataDirLastImported = DateTime.Now;
            settings.Save();
            return databaseChanged;
        }

        /// <summary>
        /// Returns false without importing when no BloodBowl2 folder exists. updateRelPath stays
        /// false, so RelPaths recorded from the data directory are not replaced by paths relative
        /// to the game folder.
        /// </summary>
        private bool ImportBB2Dir()
        {
            var bb2DocDir = GetBB2DocDir();
            if (bb2DocDir.Length > 0)
            {
                logger.Header("Importing .bbrz files from BB2 doc dir: ");
                logger.Log(bb2DocDir, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                return ImportDirectoryAndParseMatches(bb2DocDir);
            }
            else
            {
                logger.Error("Failed to find BB2 document directory, has Blood Bowl 2 been played on this machine?");
                return false;
            }
        }

        /// <summary>
        /// Throws away the database and rebuilds it from local files only. Unlike OpenDatabase it
        /// does not run VerifyFileList, report regeneration or the dummy-team step, and every step
        /// has its own try so one failing import does not stop the save. Because SaveDatabase
        /// stamps the current report version, a later OpenDatabase will not run CreateAllWebReports
        /// for the rebuilt data.
        /// </summary>
        public void RebuildDatabase()
        {
            Benchmarker benchmark = new Benchmarker("Rebuilding database", true);

            // start from scratch
            try
            {
                logger.Log(" Rebuilding database.", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                database = new Database();
                settings.Current.DataDirLastImported = new DateTime(0); // make sure it's re-scanned
            }
            catch (Exception e)
            {
                logger.Error("Database rebuild failed: " + e.Message);
                FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
            }


            if (settings.Current.AutoDiscovery)
            {
                // reimport matches
                ReplayParser.SetMaxJobs(settings.Current.MaxJobs);
                try
                {
                    ImportDataDir();
                    benchmark.AddCheckpoint("Import DataDir");
                }
                catch (Exception e)
                {
                    logger.Log("Failed to verify data integrity: " + e.Message, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                    FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
                }

                try
                {
                    ImportBB2Dir();
                    benchmark.AddCheckpoint("Import BB2Dir");
                }
                catch (Exception e)
                {
                    logger.Log("Unexpected exception while importing matches from BB2 dir: " + e.Message, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                    FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
                }
            }
            else
            {
                logger.Log("Auto discovery turned off, not importing local directories", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }

            try
            {
                // The benchmark summary reports time per match using the match count after the
                // save.
                SaveDatabase();
                benchmark.StopAndSummarize(logger, "Saving database", "match", database.Matches.Count);
            }

            catch (Exception e)
            {
                logger.Error("Unexpected exception while saving database after rebuild: " + e.Message);
            }
        }

        /// <summary>
        /// Loads db.bin when both the meta file and the stored object carry databaseLogicVersion,
        /// and otherwise starts an empty database; every recovery branch also unsubscribes the
        /// ignored leagues and resets the last-import time. Then it cleans file entries, imports
        /// local replays when AutoDiscovery is on, regenerates reports on a report-version change,
        /// verifies the file list, ensures the dummy team exists, and saves only if one of those
        /// steps reported a change.
        /// </summary>
        private void OpenDatabase()
        {
            String path = settings.Current.DataDir + "\\" + databaseFile;
            string metaPath = settings.Current.DataDir + "\\" + databaseMetaFile;
            try
            {
                Directory.CreateDirectory(settings.Current.DataDir);
            }
            catch (Exception e)
            {
                UiUtils.ErrorMessage(logger, "Could not create directory " + settings.Current.DataDir + ":\n" + e.ToString());
                // Application.Shutdown returns to the caller, so execution continues into the load
                // attempt below.
                Application.Current.Shutdown();
                // exit
            }

            try
            {
                // A logic version of zero or less never reaches the file; the
                // ArgumentOutOfRangeException is caught by the matching handler below and starts
                // an empty database.
                if (databaseLogicVersion <= 0)
                {
                    throw new ArgumentOutOfRangeException("DEBUG - Rebuilding database");
                }

                // check database version
                int version = 0;
                // A missing meta file throws FileNotFoundException here, before db.bin is opened,
                // so that case takes the first-start branch even when db.bin exists.
                foreach (String line in File.ReadAllLines(metaPath))
                {
                    int pos = 0;
                    // pos is advanced by the StringUtils helpers; the inner loop reads name/value
                    // pairs until pos leaves the line or becomes negative.
                    while (pos >= 0 && pos < line.Length)
                    {
                        String name = StringUtils.GetSettingName(line.ToLower(), ref pos);
                        switch (name)
                        {
                            case "databaselogicversion":
                                // Example: the line "databaseLogicVersion=167;" written by
                                // SaveDatabase sets version to 167; a value that is not an integer
                                // makes int.Parse throw FormatException, which takes the rebuild
                                // branch.
                                version = int.Parse(StringUtils.GetSettingValue(line, ref pos));
                                break;
                            case "databasereportversion":
                                // The report version is read only to move pos past it; the value
                                // actually compared is database.ReportVersion from the
                                // deserialized object.
                                int _unused = int.Parse(StringUtils.GetSettingValue(line, ref pos)); // can't be bothered to return 3-5 tuple..
                                break;

                            default:
                                logger.Log("Unrecognized setting in database meta file: " + StringUtils.GetSettingName(line, ref pos), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                                break;
                        }
                    }
                }

                // Checking currentVersion is already loaded in memory, to avoid too much hassle during deserialization of incompatible changes
                if (version != databaseLogicVersion)
                {
                    // A meta file with no version entry leaves version at 0, which also lands
                    // here.
                    throw new FormatException("Incompatible database version " + version + " found in meta info, expected " + databaseLogicVersion);
                }

                // try deserialize database
                FileStream fs = null;
                try
                {
                    logger.Header("Opening database: ");
                    logger.Log(path, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                    // FileShare.Read allows other readers while the file is open.
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    database = MessagePackSerializer.Deserialize<Database>(fs);
                }
                catch
                {
                    // fs is null when the FileStream constructor itself failed, for instance when
                    // db.bin is missing; the rethrow hands the original exception to the handlers
                    // below.
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    throw;
                }
                fs.Close();

                // for old DBs without databaseLogicVersion
                if (database.Version != databaseLogicVersion)
                {
                    throw new FormatException("Incompatible database version " + database.Version + ", expected " + databaseLogicVersion);
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                logger.Error("DEBUG - Forcing database rebuild: " + e.Message);
                database = new Database();
                // Every fresh database also unsubscribes the ignored leagues and resets the
                // last-import time, so the next data-directory import treats everything as new.
                settings.UnsubscribeLeagues(FileUtils.IgnoredLeagues);
                settings.Current.DataDirLastImported = new DateTime(0); // make sure it's re-scanned
            }
            catch (FormatException e) // for old DBs without databaseLogicVersion
            {
                logger.Log(e.Message + ", Rebuilding database.", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                database = new Database();
                settings.UnsubscribeLeagues(FileUtils.IgnoredLeagues);
                settings.Current.DataDirLastImported = new DateTime(0); // make sure it's re-scanned
                UiUtils.AsyncMessageBox(logger, "It looks like your local database is out of date and needs rebuilding, probably because you've updated BB2Replayer. \n\nThis process may take a while.",
                    "Database needs rebuilding");
            }
            catch (FileNotFoundException e)
            {
                logger.Log("No database found with the name " + e.FileName + ", creating one from scratch.", LogEntryType.Normal, "Normal", ThemeColour.Foreground);

                database = new Database();
                settings.UnsubscribeLeagues(FileUtils.IgnoredLeagues);
                settings.Current.DataDirLastImported = new DateTime(0); // make sure it's re-scanned
                UiUtils.AsyncMessageBox(logger, "Hi, it looks like this is your first time starting BB2Replayer. Welcome!\n\nThe program needs to build up a local database of replay files, and synchronize with a BB2Replayer server. " +
                    "This process may take a while.\n\nYou will be automatically 'subscribed' to any leagues that BB2Replayer finds in your local replays. You may subscribe/unsubscribe to any leagues later using the 'Manage Leagues' command.",
                    "Welcome to BB2Replayer");
            }
            catch (Exception e)
            {
                logger.Log("Unable to open database file " + path + ":\n" + e.Message + "\n\nRebuilding from scratch.", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                database = new Database();
                settings.UnsubscribeLeagues(FileUtils.IgnoredLeagues);
                settings.Current.DataDirLastImported = new DateTime(0); // make sure it's re-scanned
                UiUtils.AsyncMessageBox(logger, "BB2Replayer was not able to open your local database file. \n\nThis may be because the file is corrupt, or more likely, because an update to BB2Replayer broke backwards compatibility.\n\n" +
                    "The database will now be rebuilt from scratch, which may take a while.", "Database needs rebuilding");
            }

            bool databaseChanged = false;

            try
            {
                // Runs before the imports, so entries removed here for missing files are found
                // again by the directory scans and re-imported, since GetFileEntry no longer knows
                // their md5.
                databaseChanged |= VerifyDatabaseFiles();
            }
            catch (Exception e)
            {
                logger.Log("Failed to verify database files: " + e.Message, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
            }

            if (settings.Current.AutoDiscovery)
            {
                // Same job limit as RebuildDatabase; each import has its own try so a failure in
                // the data directory still lets the game folder be scanned.
                ReplayParser.SetMaxJobs(settings.Current.MaxJobs);
                try
                {
                    databaseChanged |= ImportDataDir();
                }
                catch (Exception e)
                {
                    logger.Log("Failed to verify data integrity: " + e.Message, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                    FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
                }

                try
                {
                    databaseChanged |= ImportBB2Dir();
                }
                catch (Exception e)
                {
                    logger.Log("Unexpected exception while importing matches from BB2 dir: " + e.Message, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                    FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
                }
            }
            else
            {
                logger.Log("Auto discovery turned off, not importing local directories", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }

            try
            {
                // A freshly created database is compared here as well, so an empty rebuild can
                // also trigger report generation.
                if (database.ReportVersion != databaseReportVersion)
                {
                    logger.Header("Outdated reports version " + database.ReportVersion + ", expected " + databaseReportVersion + ", re-creating reports");
                    CreateAllWebReports();
                }
            }
            catch (Exception e)
            {
                logger.Error("Unexpected exception while creating web reports: " + e.Message);
            }

            try
            {
                databaseChanged |= this.FileList.VerifyFileList(logger, database, this); // this might add some matches that otherwise wasn't CreatewebReports
            }
            catch(Exception e)
            {
                logger.Error("Failed to verify File List: " + e.Message);
            }

            // Adding the dummy team counts as a change, so the first open after any rebuild always
            // saves.
            databaseChanged |= AddDummyTeam();

            // Only when an import, a repair or the dummy team changed something is db.bin rewritten. Otherwise the contents are only
            // logged, which SaveDatabase would also do through its own Log() call.
            if (databaseChanged)
            {
                SaveDatabase();
            }
            else
            {
                Log();
            }
        }

        /// <summary>
        /// Stored in database.Teams like any other team, so it also appears wherever Teams.Values
        /// is walked, such as CreateAllWebReports and LogLuckTypePerRace.
        /// </summary>
        private static readonly int _dummyTeamId = int.MaxValue;
        /// <summary>
        /// Returns true only when the team was added in this call, which OpenDatabase uses as a
        /// change flag.
        /// </summary>
        private bool AddDummyTeam()
        {
            if (database.Teams.ContainsKey(_dummyTeamId))
            {
                return false;
            }
            database.Teams[_dummyTeamId] = new Team() { CoachName = "Dummy", LobbyId = _dummyTeamId, Name = "Dummy Team" };
            return true;
        }
        /// <summary>
        /// Creates the team on demand, so it is available even before OpenDatabase has reached its
        /// dummy-team step.
        /// </summary>
        internal Team GetDummyTeam()
        {
            AddDummyTeam();
            return database.Teams[_dummyTeamId];
        }

        /// <summary>
        /// Walks a snapshot of the keys so entries can be removed during the loop. Returns true
        /// only for removals of blank keys or wrong extensions; an md5 repaired in place does not
        /// count.
        /// </summary>
        private bool VerifyDatabaseFiles()
        {
            bool databaseChanged = false;
            var dataDir = settings.Current.DataDir;
            foreach (String key in database.Files.Keys.ToList())
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    logger.Error("Empty key in files list, should never have happened, removing...");
                    database.Files.Remove(key);
                    databaseChanged = true;
                    continue;
                }
                FileEntry fileEntry = database.Files[key];

                // The dictionary key is treated as the authority and copied into the entry.
                if (string.IsNullOrWhiteSpace(fileEntry.Md5))
                {
                    logger.Error("File missing md5, but has valid key, which is definitely an error. Setting key as md5 for now");
                    fileEntry.Md5 = key;
                }

                String ext = Path.GetExtension(fileEntry.Path).ToLower();
                // An entry removed here still goes through the checks below; removing an already
                // removed key again does nothing.
                if (ext != ".bbrz" && ext != AdminResult.AdminResultExtension)
                {
                    logger.Error("File in database with invalid extension, this should never have happened. Removing: ");
                    logger.Error("  Path: " + fileEntry.Path);
                    logger.Error("  RelPath: " + fileEntry.RelPath);
                    database.Files.Remove(key);
                    databaseChanged = true;
                }

                // Entries with a blank RelPath, such as those created by ImportFile, skip the
                // existence check entirely.
                if (!String.IsNullOrWhiteSpace(fileEntry.RelPath))
                {
                    // Example: RelPath "League5/Competition12/Round3" and FileName "a.bbrz" give
                    // DataDir/League5/Competition12/Round3/a.bbrz.
                    var absolutePath = dataDir + "/" + fileEntry.RelPath + "/" + fileEntry.FileName;
                    // These removals and the one below leave databaseChanged unchanged, so on their
                    // own they do not cause a save.
                    if (!File.Exists(absolutePath))
                    {
                        logger.Error("Could not find file: " + absolutePath + ", removing from database");
                        database.Files.Remove(key);
                    }
                }

                // Entries that never got a MatchId are dropped so the next directory scan imports
                // the file again.
                if (String.IsNullOrWhiteSpace(fileEntry.MatchId))
                {
                    logger.Error("Could not find MatchId for file: " + fileEntry.FileName + ", removing from database");
                    database.Files.Remove(key);
                }
            }

            return databaseChanged;
        }

        /// <summary>
        /// Stamps both version numbers onto the database, writes db.bin and then the meta file,
        /// logs the content and refreshes the league list. Errors are shown to the user and not
        /// rethrown; the file list is saved afterwards even when the database write failed.
        /// </summary>
        public void SaveDatabase()
        {
            String path = settings.Current.DataDir + "\\" + databaseFile;
            string metaPath = settings.Current.DataDir + "\\" + databaseMetaFile;
            try
            {
                Directory.CreateDirectory(settings.Current.DataDir);
            }
            catch (Exception e)
            {
                UiUtils.ErrorMessage(logger, "Could not create directory " + settings.Current.DataDir + ":\n" + e.Message);
                // As in OpenDatabase, Shutdown returns and the write attempt below still runs.
                Application.Current.Shutdown();
                // exit
            }

            try
            {
                database.Version = databaseLogicVersion;
                database.ReportVersion = databaseReportVersion;

                // first save database
                logger.Header("Saving database");
                Byte[] serializedDatabase = MessagePackSerializer.Serialize(database);
                // Integer division by 1048576, so anything under one megabyte is reported as 0.
                logger.Log("It is now " + (serializedDatabase.Length / 1048576) + " megabytes", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                // db.bin is written before the meta file, so the meta file only carries the new
                // version numbers once the database bytes have been written.
                File.WriteAllBytes(path, serializedDatabase);

                // then save current version
                logger.Log("Saving version information", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                // Produces "databaseLogicVersion=167;" and "databaseReportVersion=11;" on two
                // lines, the exact form OpenDatabase parses.
                String meta = "databaseLogicVersion=" + databaseLogicVersion + ";";
                meta += Environment.NewLine;
                meta += "databaseReportVersion=" + databaseReportVersion + ";";

                File.WriteAllText(metaPath, meta);



                Log();
                logger.Log("Database saved", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                // Refreshing here keeps the league list in step with every save, including saves
                // after an admin result or an import.
                PopulateObservableLeagues();
            }
            catch (Exception e)
            {
                UiUtils.ErrorMessage(logger, "Unable to save database file " + path + ":\n" + e.ToString());
            }

            this.FileList.Save(logger, settings);
        }

        /// <summary>
        /// Logs per race the luck sum, the average and the count of one luck type, sorted by
        /// average from highest to lowest. The sum takes every value but the count only values
        /// whose size exceeds 0.001, so the average is over non-zero samples: values 0.5, 0 and
        /// -0.2 give sum 0.3, count 2, average 0.15.
        /// </summary>
        private void LogLuckTypePerRace(Types.LuckType lt, int minimumSamples = 10)
        {
            logger.Header("Database aggregate " + lt + " luck per race");
            Dictionary<Types.RaceType, double> sumOfLuckPerRace = new Dictionary<Types.RaceType, double>();
            Dictionary<Types.RaceType, int> countPerRace = new Dictionary<Types.RaceType, int>();
            // Every race is pre-seeded with zero so the indexing below never meets a missing key.
            foreach (Types.RaceType rt in Enum.GetValues(typeof(Types.RaceType)))
            {
                sumOfLuckPerRace.Add(rt, 0.0);
                countPerRace[rt] = 0;
            }

            foreach (Team team in database.Teams.Values)
            {
                Types.RaceType thisTeamRace = team.Race;
                foreach (TeamMatch teamMatch in team.TeamMatches.Values)
                {
                    if (teamMatch.Luck.ContainsKey(lt))
                    {
                        sumOfLuckPerRace[thisTeamRace] += teamMatch.Luck[lt];
                        if (Math.Abs(teamMatch.Luck[lt]) > 0.001)
                        {
                            countPerRace[thisTeamRace] += 1;
                        }
                    }
                }
            }

            Dictionary<Types.RaceType, double> luckPerRace = new Dictionary<Types.RaceType, double>();
            foreach (Types.RaceType rt in Enum.GetValues(typeof(Types.RaceType)))
            {
                // With a count of zero this is double division, giving NaN or an infinity; such
                // races are then filtered out by the sample threshold.
                luckPerRace[rt] = sumOfLuckPerRace[rt] / countPerRace[rt];
            }

            List<KeyValuePair<Types.RaceType, double>> luckList = luckPerRace.ToList();
            luckList.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));
            foreach (KeyValuePair<Types.RaceType, double> race in luckList)
            {
                Types.RaceType raceType = race.Key;
                // Strictly greater than, so with the default of 10 a race needs at least 11
                // non-zero samples to be printed.
                if (countPerRace[raceType] > minimumSamples)
                {
                    // The format "+0.00;-0.00; 0.00" prints an explicit plus sign for positives
                    // and a padded 0.00 for zero; the race label is right-aligned in 20
                    // characters.
                    logger.Log(string.Format($"[{raceType.GetLabel(),20}]: Sum: {sumOfLuckPerRace[raceType],6:+0.00;-0.00; 0.00} Average: {sumOfLuckPerRace[raceType] / countPerRace[raceType]:+0.00;-0.00; 0.00} Count: {countPerRace[raceType]}"), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                }
            }
        }

        /// <summary>
        /// Sums every luck type over all team-matches of non-admin matches and divides by the
        /// number of those team-matches, so a team-match without a given luck type still counts
        /// toward that type's average.
        /// </summary>
        private void LogLuck()
        {
            Dictionary<Types.LuckType, double> sumLuck = new Dictionary<Types.LuckType, double>();
            int count = 0;

            foreach (Types.LuckType lt in Enum.GetValues(typeof(Types.LuckType)))
            {
                sumLuck.Add(lt, 0);
            }



            foreach (var match in database.Matches.Values)
            {
                if ((match.CompletionStatus == Types.CompletionStatus.AdminResult))
                {
                    continue;
                }
                foreach (TeamMatch teamMatch in match.GetTeamMatches())
                {
                    // sumLuck is pre-filled with every luck type, so this is true whenever
                    // LuckType has any members and count becomes the number of team-matches
                    // walked.
                    if (sumLuck.Count > 0)
                    {
                        count++;
                    }
                    foreach (Types.LuckType lt in Enum.GetValues(typeof(Types.LuckType)))
                    {
                        if (teamMatch.Luck.ContainsKey(lt))
                        {
                            sumLuck[lt] += teamMatch.Luck[lt];
                        }
                    }
                }
            }
            logger.Header("Database aggregate luck (" + count + " team-matches)");
            foreach (Types.LuckType lt in Enum.GetValues(typeof(Types.LuckType)))
            {
                // With no team-matches count is 0 and the averages print as NaN, since the sums
                // are doubles.
                logger.Log(string.Format($"[{lt,8}]: Sum: {sumLuck[lt],8:+0.00;-0.00; 0.00}   Average: {sumLuck[lt] / count:+0.00;-0.00; 0.00}"), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }
        }

        /// <summary>
        /// Logs entry counts and the aggregate luck; any error is logged with an exception dump
        /// instead of propagating, so a logging failure never stops SaveDatabase or OpenDatabase.
        /// </summary>
        public void Log()
        {
            try
            {
                logger.Header("Database content");
                logger.Log("[Files]   " + database.Files.Count, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                logger.Log("[Players] " + database.Players.Count, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                logger.Log("[Matches] " + database.Matches.Count, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                logger.Log("[Leagues] " + database.Leagues.Count, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                logger.Log("[Reports] " + database.Reports.Count, LogEntryType.Normal, "Normal", ThemeColour.Foreground);

                LogLuck();
            }
            catch (Exception e)
            {
                logger.Error("Unexpected error during logging of database: " + e.Message);
                FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
            }
        }

        /* Heavy stuff, ca 2 Mb of model */
        public void LogVerbose()
        {
            // One try covers the whole listing, so an exception anywhere, for example from a match
            // whose GetFile returns null, ends the output at that point and is logged.
            try
            {
                logger.Header("Database list");

                logger.Bold("[Files]");
                foreach (KeyValuePair<string, FileEntry> Entry in database.Files)
                {
                    string fileMatch = "  [" + Entry.Value.Md5 + "][" + Entry.Value.RelPath + "] ";
                    if (Entry.Value.GetMatch() == null)
                    {
                        fileMatch += "Not associated with match stats";
                    }
                    else
                    {
                        fileMatch += Entry.Value.GetMatch().Name;
                    }

                    logger.Log(fileMatch, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                }

                logger.Bold("[Players]");
                foreach (KeyValuePair<int, ContentPlayer.Player> Entry in database.Players)
                {
                    logger.Log("  [" + Entry.Value.LobbyId + "] " + Entry.Value.Name, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                }

                logger.Bold("[Matches]");
                foreach (KeyValuePair<string, Match> Entry in database.Matches)
                {
                    logger.Log("  [" + Entry.Value.Id + "] " + Entry.Value.Name, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                }

                logger.Bold("[Leagues]");
                foreach (KeyValuePair<int, League> entry in database.Leagues)
                {
                    logger.Bold("  [" + entry.Value.Id + "] " + entry.Value.Name);
                    foreach (KeyValuePair<int, Competition> comp in entry.Value.Competitions)
                    {
                        logger.Bold("    [" + comp.Value.Id + "] " + comp.Value.Name);
                        // Rounds are listed in ascending round id; files, players and matches
                        // follow dictionary order.
                        foreach (KeyValuePair<int, ContentLeague.ContentCompetition.Round> round in comp.Value.Rounds.OrderBy(key => key.Key))
                        {
                            logger.Bold("      [round " + round.Value.Id + "]");
                            foreach (Match match in round.Value.GetMatches())
                            {
                                logger.Log("        [" + match.FileMd5 + "][" + match.Id + "][" + match.GetFile().RelPath + "] " + match.Name, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                            }
                        }
                    }
                }

                logger.Bold("[Reports]: " + database.Reports.Count);
            }
            catch (Exception e)
            {
                logger.Error("Unexpected error during logging of databse: " + e.Message);
                FileUtils.SaveExceptionLog(logger, e, logger.GetEntriesStringDump());
            }
        }

        /// <summary>
        /// Example: league 5, competition 12, round 3 gives "League5/Competition12/Round3"; a
        /// negative round drops the round level and gives "League5/Competition12".
        /// </summary>
        public String GetReplayRelPath(int league, int competition, int round)
        {
            String code = "League" + league + "/Competition" + competition;
            if (round >= 0)
            {
                code += "/Round" + round;
            }
            return code;
        }

        /// <summary>
        /// Competition reports and the team reports of that competition are only refreshed for
        /// subscribed leagues, while the match report is always created. The league table is
        /// computed once and shared by every team update. Errors are logged and shown in a message
        /// box.
        /// </summary>
        public void CreateWebReportsForMatch(Match match)
        {
            try
            {
                if (settings.Current.LeagueSubscriptions.Contains(match.LeagueId))
                {
                    Competition competition = match.GetCompetition();
                    BB2Replayer.Database.Reports.ReportCreator.CreateCompetitionReports(database, competition);

                    var leagueTable = BB2Replayer.Database.Reports.ReportHelpers.GetTeamStandings(competition);
                    foreach (Team team in competition.GetTeamsInCompetition())
                    {
                        BB2Replayer.Database.Reports.ReportCreator.UpdateTeamReportForCompetitionIfNecessary(logger, database, team, competition.Id, leagueTable);
                    }
                }
                BB2Replayer.Database.Reports.ReportCreator.CreateMatchReport(logger, database, match);
            }
            catch (Exception e)
            {
                logger.Error("Failed to create reports for match " + match.Name + ": " + e.Message);
                UiUtils.ErrorMessage(logger, "Failed to create match reports: " + e.Message);
            }
        }

        /// <summary>
        /// Competition reports are built for subscribed leagues only, whereas match and team
        /// reports are built for every match and team, the dummy team included. One try covers all
        /// three passes, so the first exception stops every remaining report.
        /// </summary>
        public void CreateAllWebReports()
        {
            try
            {

                logger.Log("Creating competition reports", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                foreach (League league in database.Leagues.Values)
                {
                    if (settings.Current.LeagueSubscriptions.Contains(league.Id))
                    {
                        foreach (Competition competition in league.Competitions.Values)
                        {
                            BB2Replayer.Database.Reports.ReportCreator.CreateCompetitionReports(database, competition);
                        }
                    }
                }

                logger.Log("Creating match reports", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                foreach (Match match in database.Matches.Values)
                {
                    BB2Replayer.Database.Reports.ReportCreator.CreateMatchReport(logger, database, match);
                }

                logger.Log("Creating team reports", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
                foreach (Team team in database.Teams.Values)
                {
                    BB2Replayer.Database.Reports.ReportCreator.CreateTeamReport(logger, database, team);
                }
            }
            catch (Exception e)
            {
                logger.Error("Failed to create all web reports: " + e.Message);
                UiUtils.ErrorMessage(logger, "Failed to create all web reports: " + e.Message);
            }
        }
    }
}
