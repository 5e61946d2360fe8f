/*
 * Loads replay and admin-result files into the application's match store, one parser object per
 * file, optionally on thread-pool threads. Static counters throttle the work: parsersInFlight
 * counts every parser from construction until its load ends, parsersBeingProcessed counts those
 * actually loading, and callers block on them with WaitForParserQueueSlot and WaitForParsers. A
 * replay is parsed from XML without holding the shared lock, then copied into the data directory
 * and written to the store under it. An admin result is read as JSON and turned into a match entry
 * under the same lock, and each parser's own logger is merged into the application logger when its
 * load ends.
 */
using BB2Replayer.Database;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.Database.Types;
using BB2Replayer.Storage;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Xml;
using System.Windows;
using AdminResults = BB2Replayer.Database.Types.AdminResults;

namespace BB2Replayer.Replay
{
    public class ReplayParser
    {
        /// <summary>
        /// Set by ParseFile and read afterwards by LoadFile and UpdateDatabase; it stays null for
        /// admin-result files.
        /// </summary>
        public MatchParser MatchParser { get; private set; }
        private Logger replayLogger = new Logger();
        /// <summary>
        /// Created per replay load in LoadFile before ParseFile adds checkpoints to it.
        /// </summary>
        private Benchmarker benchmark;

        /// <summary>
        /// Sets the processing cap and makes the in-flight cap twice that, so 4 gives 8; the new
        /// values apply to checks made after the call.
        /// </summary>
        public static void SetMaxJobs(int max_jobs)
        {
            maxParsersBeingProcessed = max_jobs;
            maxParsersInFlight = maxParsersBeingProcessed * 2;
        }

        private static int ParsersInFlight
        {
            get
            {
                // Value and comparand are both 0, so this can only write 0 over 0 and never
                // changes the counter.
                Interlocked.CompareExchange(ref parsersInFlight, 0, 0);
                return parsersInFlight;
            }
        }

        private static int ParsersBeingProcessed
        {
            get
            {
                Interlocked.CompareExchange(ref parsersBeingProcessed, 0, 0);
                return parsersBeingProcessed;
            }
        }

        /// <summary>
        /// Polls once a second until every constructed parser has finished, logging both counters
        /// on each pass.
        /// </summary>
        public static void WaitForParsers(Logger logger)
        {
            while (ParsersInFlight > 0)
            {
                logger.Header("Waiting for parsers to complete");
                logger.Log("ReplayParsers in flight: " + ParsersInFlight);
                logger.Log("ReplayParsers being processed: " + ParsersBeingProcessed);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Lets a producer wait, polling once a second, until fewer parsers are in flight than the
        /// cap before it constructs another.
        /// </summary>
        public static void WaitForParserQueueSlot(Logger logger)
        {
            while (ParsersInFlight >= maxParsersInFlight)
            {
                logger.Log("Waiting for parser queue slot");
                logger.Log("ReplayParsers in flight: " + ParsersInFlight);
                logger.Log("ReplayParsers being processed: " + ParsersBeingProcessed);
                Thread.Sleep(1000);
            }
        }

        public ReplayParser(FileEntry file, Logger applicationLogger, bool asynchronously)
        {
            // Counted before any work is queued, so WaitForParsers sees this parser even while it
            // waits for a pool thread.
            Interlocked.Increment(ref parsersInFlight);

            if (asynchronously)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
                {
                    // Reserves a processing slot by incrementing first; if that overshoots the
                    // cap, the slot is given back and the loop retries after two seconds. Example:
                    // with a cap of 4 and four loads running, a fifth sees 5, drops back to 4 and
                    // sleeps.
                    while (Interlocked.Increment(ref parsersBeingProcessed) > maxParsersBeingProcessed)
                    {
                        Interlocked.Decrement(ref parsersBeingProcessed);
                        Thread.Sleep(2000);
                    }
                    LoadFile(file);
                    // Merging before the decrements means that once WaitForParsers sees zero in
                    // flight, every finished parser's log lines are already in the application
                    // logger.
                    applicationLogger.Merge(replayLogger);
                    Interlocked.Decrement(ref parsersBeingProcessed);
                    Interlocked.Decrement(ref parsersInFlight);
                }));
            }
            else
            {
                // The inline path takes a processing slot without checking the cap and runs on the
                // caller's thread.
                Interlocked.Increment(ref parsersBeingProcessed);
                LoadFile(file);
                applicationLogger.Merge(replayLogger);
                Interlocked.Decrement(ref parsersBeingProcessed);
                Interlocked.Decrement(ref parsersInFlight);
            }
        }

        /// <summary>
        /// Both caps default to the processor count, with twice as many parsers allowed in flight
        /// as loading.
        /// </summary>
        private static int maxParsersBeingProcessed = Environment.ProcessorCount;
        private static int maxParsersInFlight = Environment.ProcessorCount * 2;
        private static int parsersInFlight = 0;
        private static int parsersBeingProcessed = 0;
        /// <summary>
        /// Used only as the object of lock statements, so its monitor serialises store access
        /// across all parser instances.
        /// </summary>
        private static Mutex dbMutex = new Mutex();

        /// <summary>
        /// The extension match ignores case. Replay XML is parsed outside the lock so several
        /// replays can parse in parallel, and only the store update is serialised. Every exception
        /// is caught and logged here, so none escapes onto a pool thread.
        /// </summary>
        private void LoadFile(FileEntry file)
        {
            try
            {
                string extension = Path.GetExtension(file.FileName).ToLower();
                if ((extension == ".bbrz") || (extension == ".xml"))
                {
                    // Titled with the match id for now; UpdateTitle renames it to the match header
                    // once the replay is parsed.
                    benchmark = new Benchmarker("ReplayParser: " + file.MatchId, true);
                    XmlDocument doc = ParseFile(file);
                    lock (dbMutex)
                    {
                        UpdateDatabase(file, doc);
                        benchmark.UpdateTitle(MatchParser.GetMatchHeaderString());
                        benchmark.StopAndSummarize(replayLogger, "Housekeeping");
                    }
                }
                else if (extension == AdminResult.AdminResultExtension)
                {
                    // The whole admin-result import runs under the lock, and its own handler logs
                    // failures with an admin-specific message.
                    lock (dbMutex)
                    {
                        replayLogger.Log("Parsing admin result " + file.FileName);
                        try
                        {
                            AddAdminResult(file);
                        }
                        catch (Exception e)
                        {
                            replayLogger.Error("Could not add admin result: " + e.Message);
                        }
                    }
                }
                else
                {
                    lock (dbMutex)
                    {
                        replayLogger.Error("LoadFile got unexpected file extension: " + extension);
                    }
                }
            }
            catch (Exception e)
            {
                replayLogger.Error("LoadFile " + file.FileName + " failed: " + e.Message);
            }
        }

        /// <summary>
        /// Turns an admin-result JSON file into a match with no replay behind it. If the match id
        /// is already stored, only the file-list entry is refreshed; otherwise the league,
        /// competition and round must already exist, and a fixed score is recorded by result type.
        /// </summary>
        private void AddAdminResult(FileEntry file)
        {
            AdminResult result;
            var databaseManager = (Application.Current as App).DatabaseManager;
            if (databaseManager == null)
            {
                throw new Exception("DatabaseManager reference is null!");
            }

            // A vanished file also loses its file-list entry, keyed by its MD5, before the
            // exception is raised.
            if (!File.Exists(file.Path))
            {
                string errMsg = "Could not find file " + file.Path;
                (Application.Current as App).DatabaseManager.RemoveFileEntry(file.Md5);
                throw new FileNotFoundException(errMsg);
            }

            string resultText = File.ReadAllText(file.Path);

            try
            {
                result = JsonConvert.DeserializeObject<AdminResult>(resultText);
            }
            catch
            {
                replayLogger.Error("Failed to deserialize admin result file: " + file.Path);
                // Rethrown after logging so the caller's handler also reports the failure and
                // nothing is added.
                throw;
            }

            Match match = databaseManager.GetMatchFromId(result.MatchId);
            if (match != null)
            {
                replayLogger.Log("Database already contains match, but make sure file info is up-to-date anyway");
                file.MatchId = match.Id;
                databaseManager.FileList.SetFileListEntry(file.Path, file.Md5, result.LeagueId);
                return;
            }

            League league = databaseManager.GetLeague(result.LeagueId);
            if (league == null)
            {
                throw new Exception("Can't add admin result, cannot find league with id " + result.LeagueId);
            }

            // First throws InvalidOperationException when no competition or round has the given
            // id, which aborts the import before anything is written.
            Database.ContentLeague.ContentCompetition.Round round = (league.Competitions.Values.First(c => c.Id == result.CompetitionId).Rounds.Values.First(r => r.Id == result.RoundId));

            match = new Match();

            Team homeTeam = databaseManager.GetTeamFromLobbyId(result.HomeLobbyId);
            Team awayTeam = databaseManager.GetTeamFromLobbyId(result.AwayLobbyId);
            // A lobby id with no stored team falls back to the dummy team, so an unknown side can
            // still be given a result.
            if (homeTeam == null)
                homeTeam = databaseManager.GetDummyTeam();
            if (awayTeam == null)
                awayTeam = databaseManager.GetDummyTeam();
            // Compares references, so this throws whenever both lookups yield the same Team
            // object.
            if (homeTeam == awayTeam)
            {
                throw new Exception("Can't add admin result for team facing itself: " + homeTeam.Name);
            }

            match.TeamLobbyIds[(int)TeamType.Home] = result.HomeLobbyId;
            match.TeamLobbyIds[(int)TeamType.Away] = result.AwayLobbyId;
            match.LeagueId = result.LeagueId;
            match.CompetitionId = result.CompetitionId;
            match.RoundId = result.RoundId;
            match.Id = result.MatchId;
            match.Name = MatchParser.GetMatchHeaderString(homeTeam.Name, awayTeam.Name);
            match.CompletionStatus = CompletionStatus.AdminResult;
            // DateTime.Parse uses the current culture and throws FormatException on a date it
            // cannot read, which LoadFile's admin handler logs.
            match.Finished = DateTime.Parse(result.MatchFinished);
            match.FileMd5 = file.Md5;

            //Create team match entries, to be able to figure out score
            TeamMatch homeMatch = new TeamMatch();
            TeamMatch awayMatch = new TeamMatch();
            // Keyed by match id in each team's TeamMatches, so an earlier entry for the same match
            // is replaced.
            homeTeam.TeamMatches[match.Id] = homeMatch;
            awayTeam.TeamMatches[match.Id] = awayMatch;

            homeMatch.TeamLobbyId = homeTeam.LobbyId;
            awayMatch.TeamLobbyId = awayTeam.LobbyId;
            homeMatch.MatchId = match.Id;
            awayMatch.MatchId = match.Id;
            // Every accepted case adds the match, refreshes the file-list entry, lists the match
            // in its round and writes web reports. The cases differ only in the touchdowns stored:
            // home win 2-0, away win 0-2, draw 1-1, deleted 0-0.
            switch (result.Result)
            {
                case AdminResults.Deleted:
                    match.AdminResult = result.Result;
                    // AddMatch returns the id the store assigns to the match, which becomes the
                    // file's match id.
                    file.MatchId = databaseManager.AddMatch(match, file);
                    databaseManager.FileList.SetFileListEntry(file.Path, file.Md5, result.LeagueId);
                    round.MatchIds.Add(result.MatchId);
                    databaseManager.CreateWebReportsForMatch(match);
                    break;
                case AdminResults.HomeWin:
                    homeMatch.InflictedTouchdowns = 2;
                    match.AdminResult = result.Result;
                    file.MatchId = databaseManager.AddMatch(match, file);
                    databaseManager.FileList.SetFileListEntry(file.Path, file.Md5, result.LeagueId);
                    round.MatchIds.Add(result.MatchId);
                    databaseManager.CreateWebReportsForMatch(match);
                    break;
                case AdminResults.AwayWin:
                    awayMatch.InflictedTouchdowns = 2;
                    match.AdminResult = result.Result;
                    file.MatchId = databaseManager.AddMatch(match, file);
                    databaseManager.FileList.SetFileListEntry(file.Path, file.Md5, result.LeagueId);
                    round.MatchIds.Add(result.MatchId);
                    databaseManager.CreateWebReportsForMatch(match);
                    break;
                case AdminResults.Draw:
                    homeMatch.InflictedTouchdowns = 1;
                    awayMatch.InflictedTouchdowns = 1;
                    match.AdminResult = result.Result;
                    file.MatchId = databaseManager.AddMatch(match, file);
                    databaseManager.FileList.SetFileListEntry(file.Path, file.Md5, result.LeagueId);
                    round.MatchIds.Add(result.MatchId);
                    databaseManager.CreateWebReportsForMatch(match);
                    break;
                default:
                    throw new Exception("Unexpected admin result type " + result.Result);
            }
        }

        /// <summary>
        /// Runs outside the lock, except to drop a missing file's entry. The MatchParser
        /// constructor does the whole parse, and the file takes the match id from the result.
        /// </summary>
        private XmlDocument ParseFile(FileEntry file)
        {
            replayLogger.Log("Loading replay " + file.Path);
            if (!File.Exists(file.Path))
            {
                string errMsg = "Could not find file " + file.Path;
                // The store is shared, so dropping the entry takes the lock that ParseFile
                // otherwise does not hold.
                lock (dbMutex)
                {
                    (Application.Current as App).DatabaseManager.RemoveFileEntry(file.Md5);
                }
                throw new FileNotFoundException(errMsg);
            }
            XmlDocument doc = XmlUtils.GetXmlDocFromFile(file.Path);
            benchmark.AddCheckpoint("Load file");
            // Assigns the property that UpdateDatabase and the benchmark title read after this
            // returns, so ParseFile must run before them.
            MatchParser = new MatchParser(doc, replayLogger);
            benchmark.AddCheckpoint("Parse match");

            file.MatchId = MatchParser.Match.Id;

            replayLogger.Log("Match parsed: " + MatchParser.GetMatchHeaderString());
            return doc;
        }

        /// <summary>
        /// Runs under the lock. Copies the replay into the data directory under a path read from
        /// the XML. For a match not yet stored, it then adds the match, its league, competition and
        /// round, both teams and their players. Web reports are written whether or not the match
        /// was new.
        /// </summary>
        private void UpdateDatabase(FileEntry file, XmlDocument doc)
        {
            try
            {
                DatabaseManager dbMgr = (Application.Current as App).DatabaseManager;
                if (dbMgr == null)
                {
                    throw new Exception("DatabaseManager reference is null!");
                }

                Settings settings = (Application.Current as App).Settings;

                string dataDir = settings.Current.DataDir;
                string fileName = Path.GetFileName(file.Path);

                string relPath;
                try
                {
                    relPath = XmlUtils.GetReplayPath(doc);
                }
                catch (Exception e)
                {
                    replayLogger.Log("Failed to get replay path: " + e.Message);
                    // The file is still listed, with league id -1, before the failure is raised as
                    // a generic exception.
                    dbMgr.FileList.SetFileListEntry(file.Path, file.Md5, -1);
                    throw new Exception("Failed to get replay path from league and competition IDs");
                }

                replayLogger.Log("Path: " + relPath);

                string dir = dataDir + "/" + relPath;

                Directory.CreateDirectory(dir);
                string dest = dir + "/" + fileName;
                // An existing copy is kept as is; a failed copy is only logged, and the update
                // continues and still records relPath on the file entry.
                if (!File.Exists(dest))
                {
                    try
                    {
                        File.Copy(file.Path, dir + "/" + fileName, false);
                    }
                    catch (Exception e)
                    {
                        replayLogger.Error("Failed to topy file to " + dest + ": " + e.Message);
                    }
                }

                file.RelPath = relPath;

                // An already stored match skips every add below and goes straight to the web
                // reports.
                Match match = dbMgr.GetMatchFromId(MatchParser.Match.Id);
                if (match != null)
                {
                    replayLogger.Log("Database already contains match");
                }
                else
                {
                    match = MatchParser.Match;
                    replayLogger.Log("Adding match to file");
                    file.MatchId = dbMgr.AddMatch(match, file);

                    replayLogger.Log("Adding league to db");

                    int LeagueId = MatchParser.GetLeagueId();
                    dbMgr.FileList.SetFileListEntry(file.Path, file.Md5, LeagueId);

                    // Subscribes only to a league that is not ignored, not yet in the store and
                    // not explicitly unsubscribed. Because this check runs before AddLeague, the
                    // first match seen from a new league triggers the subscription.
                    if (!FileUtils.IgnoredLeagues.Contains(LeagueId) && !dbMgr.ContainsLeagueId(LeagueId) && !settings.Current.LeagueUnSubscriptions.Contains(LeagueId))
                    {
                        settings.SubscribeLeague(LeagueId);
                    }

                    // Each of the next three adds stores its returned id on the match before the
                    // following line calls match.GetLeague() or match.GetCompetition(), so this
                    // order has to be kept.
                    match.LeagueId = dbMgr.AddLeague(MatchParser.GetLeague());
                    replayLogger.Log("Added league " + match.LeagueId + " to db");
                    replayLogger.Log("Adding competition to db");

                    match.CompetitionId = dbMgr.AddCompetition(match.GetLeague(), MatchParser.GetCompetition());
                    replayLogger.Log("Added competition " + match.CompetitionId + " to db");
                    replayLogger.Log("Adding round to db");

                    match.RoundId = dbMgr.AddRound(match.GetCompetition(), MatchParser.GetRound());
                    replayLogger.Log("Added round " + match.RoundId + " to db");

                    match.GetRound().MatchIds.Add(match.Id);

                    // i is 0 for home and 1 for away, matching both the TeamType cast and the
                    // TeamLobbyIds index.
                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            Team team = MatchParser.GetTeamParser(i).Team;
                            match.TeamLobbyIds[i] = dbMgr.AddTeam(match, team);
                        }
                        catch (Exception e)
                        {
                            // A team failure aborts the whole update with the side index in the
                            // message, while a player failure below only skips that player.
                            throw new Exception("Could not add team " + i + ": " + e.Message);
                        }

                        foreach (var player in MatchParser.GetPlayers(i))
                        {
                            Player data = player.Player;
                            Team playerTeam = MatchParser.Match.GetTeam((TeamType)i);
                            // Players with a lobby id of 0 or less are not added to the store.
                            if (data.LobbyId > 0)
                            {
                                try
                                {
                                    dbMgr.AddPlayer(match, playerTeam, data);
                                }
                                catch (Exception e)
                                {
                                    replayLogger.Error("Not adding player " + data.Name + " on team " + playerTeam.Name + ", exception: " + e.Message);
                                }
                            }
                        }
                    }
                }

                //All done, write web reports for match
                replayLogger.Log("Creating web reports for match " + match.Name);
                dbMgr.CreateWebReportsForMatch(match);
            }
            catch (Exception e)
            {
                // Swallowed after logging, so a failed store update still lets LoadFile record its
                // housekeeping timing.
                replayLogger.Error("Match not added to stats database: " + e.Message);
            }
        }
    }
}
