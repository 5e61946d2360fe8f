/*
 * Round-trips the stored data through its two serializers and checks two readers. A hand-built
 * Database graph goes through MessagePack. An AdminResult goes through Json.NET with its result
 * written as a name. Raw PlayerType codes map to descriptions, and FileList turns key=value lines
 * into entries. The round trip takes its match id and finish time from the shared XML fixture, and
 * the FileList test borrows the queue-only Logger from ReplayTests and works in a throwaway temp
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using BB2Replayer.Database;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentLeague.ContentCompetition;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.Database.Types;
using BB2Replayer.Storage;
using BB2Replayer.Utils;
using MessagePack;
using Newtonsoft.Json;
using Xunit;

namespace BB2Replayer.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Fills every nested collection once, each keyed by the fixture's match id, so a member
        /// the serializer loses shows up below as a missing key or a default value.
        /// </summary>
        [Fact]
        public void Database_MessagePackRoundTrip_AsDbBin()
        {
            // The fixture's match id is "5e6f", which is the literal used by the round's MatchIds
            // and by the lookups on the copy.
            var doc = XmlUtils.GetXmlDocFromFile(ReplayTests.Fixture);
            var db = new Database.Database { Version = 5, ReportVersion = 2 };
            var competition = new Competition { Id = 34, Name = "Test Cup" };
            // Rounds, Competitions, TeamMatches, PlayerMatches and the other dictionaries are
            // written through indexers and collection initializers, so each must already exist on
            // a freshly constructed object.
            competition.Rounds[2] = new Round { Id = 2, MatchIds = { "5e6f" } };
            db.Leagues[12] = new League { Id = 12, Name = "Test League", Competitions = { [34] = competition } };
            // Conceded and AwayWin are chosen instead of default values, so an enum that came back
            // unset cannot pass.
            var match = new Match
            {
                Id = XmlUtils.GetMatchId(doc), LeagueId = 12, CompetitionId = 34, RoundId = 2,
                Finished = XmlUtils.GetFinished(doc), CompletionStatus = CompletionStatus.Conceded,
                AdminResult = AdminResults.AwayWin, TeamLobbyIds = new[] { 501, 502 },
                MatchReport = new Report { Type = ReportType.Match, Id = "5e6f", Text = "r" },
            };
            db.Matches[match.Id] = match;
            var team = new Team { LobbyId = 501, Name = "Home Hawks", CoachName = "alice", PlayerLobbyIds = { 1001 } };
            team.TeamMatches[match.Id] = new TeamMatch { MatchId = match.Id, TeamLobbyId = 501, InflictedTouchdowns = 1 };
            db.Teams[501] = team;
            var pm = new PlayerMatch { MatchId = match.Id, PlayerLobbyId = 1001, InflictedTouchdowns = 1 };
            pm.StatsEnd.SPP = 9;
            // Casualties and skills go in through their Add methods, and each is expected back as
            // the single entry in StatsEnd.Casualties and Skills.
            pm.StatsEnd.AddCasualty(CasualtyType.BrokenRibs);
            pm.AddSkill(SkillType.Stunty);
            db.Players[1001] = new Player { LobbyId = 1001, Name = "Anna Swift", Type = PlayerType.Lineman, TeamLobbyId = 501, PlayerMatches = { [match.Id] = pm } };
            db.Files["md5"] = new FileEntry { Md5 = "md5", Path = "/x/m.bbrz", FileName = "m.bbrz", MatchId = match.Id };

            // DatabaseManager writes db.bin with the default serializer options.
            var back = MessagePackSerializer.Deserialize<Database.Database>(MessagePackSerializer.Serialize(db));

            // Tuples compare element by element, so one failing Assert.Equal shows every
            // mismatched field together.
            Assert.Equal((5, 2), (back.Version, back.ReportVersion));
            Assert.Equal("5e6f", Assert.Single(back.Leagues[12].Competitions[34].Rounds[2].MatchIds));
            var m = back.Matches["5e6f"];
            Assert.Equal((12, 34, 2, CompletionStatus.Conceded, AdminResults.AwayWin), (m.LeagueId, m.CompetitionId, m.RoundId, m.CompletionStatus, m.AdminResult));
            Assert.Equal(new[] { 501, 502 }, m.TeamLobbyIds);
            Assert.Equal((ReportType.Match, "r"), (m.MatchReport.Type, m.MatchReport.Text));
            // The instant survives; MessagePack hands it back as UTC.
            Assert.Equal(match.Finished.ToUniversalTime(), m.Finished.ToUniversalTime());
            var t = back.Teams[501];
            // Assert.Single inside the tuple also fails when the team's player list comes back
            // with more or fewer than one id.
            Assert.Equal(("alice", 1001, 1), (t.CoachName, Assert.Single(t.PlayerLobbyIds), t.TeamMatches["5e6f"].InflictedTouchdowns));
            var p = back.Players[1001].PlayerMatches["5e6f"];
            Assert.Equal((PlayerType.Lineman, 1, 9, CasualtyType.BrokenRibs, SkillType.Stunty),
                (back.Players[1001].Type, p.InflictedTouchdowns, p.StatsEnd.SPP, Assert.Single(p.StatsEnd.Casualties), Assert.Single(p.Skills)));
            Assert.Equal("/x/m.bbrz", back.Files["md5"].Path);
        }

        /// <summary>
        /// Checks the JSON layout an admin result is saved in, and that a result name outside
        /// AdminResults is rejected on reading.
        /// </summary>
        [Fact]
        public void AdminResult_JsonRoundTripWithResultByName()
        {
            var result = new AdminResult { MatchId = "m1", HomeLobbyId = 501, AwayLobbyId = 502, LeagueId = 12, CompetitionId = 34, RoundId = 2, MatchFinished = "2026-03-14 20:15:00", Result = AdminResults.AwayWin };
            string json = JsonConvert.SerializeObject(result, Formatting.Indented);   // as CreateAdminResult writes it
            // The exact spacing comes from Formatting.Indented, and the quotes around the value
            // show the enum is written as its name, not its number.
            Assert.Contains("\"Result\": \"AwayWin\"", json);

            var back = JsonConvert.DeserializeObject<AdminResult>(json);
            Assert.Equal((result.MatchId, 501, 502, 12, 34, 2, result.MatchFinished, AdminResults.AwayWin),
                (back.MatchId, back.HomeLobbyId, back.AwayLobbyId, back.LeagueId, back.CompetitionId, back.RoundId, back.MatchFinished, back.Result));
            // An unknown result name is a bad file, which ReplayParser reports.
            Assert.ThrowsAny<JsonException>(() => JsonConvert.DeserializeObject<AdminResult>(json.Replace("AwayWin", "Forfeit")));
        }

        [Fact]
        public void PlayerType_ACodeFromAReplayNamesOneStar()
        {
            // A replay stores the player type as a plain integer, so this cast is how such codes
            // reach PlayerType and its description.
            Assert.Equal("Morg 'n' Thorg", ((PlayerType)53).GetDescription());
            Assert.Equal("Ripper", ((PlayerType)41).GetDescription());
        }

        [Fact]
        public void FileList_ReadsItsLines()
        {
            // A unique folder name keeps parallel or repeated runs from reading each other's
            // filelist.txt.
            string dir = Path.Combine(Path.GetTempPath(), "bb2r-filelist-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Settings without its constructor (which reads the user's Documents folder).
            var settings = (Settings)RuntimeHelpers.GetUninitializedObject(typeof(Settings));
            // SettingsFolder is the only member given a value; every other field of the
            // uninitialized object stays at its default, so Open here can rely only on this
            // folder.
            typeof(Settings).GetProperty("SettingsFolder").SetValue(settings, dir);
            var logger = ReplayTests.NewLogger(out var queued);
            File.WriteAllLines(Path.Combine(dir, "filelist.txt"), new[]
            {
                "Path=C:/A/one.bbrz;LeagueId=12;MD5=AbC;",
                "path=C:/A/two.bbrz;md5=def;",                // names in any case, no league
                "Path=C:/A/bad.bbrz;Colour=red;MD5=x;",        // unknown setting: line dropped
                "Path=C:/A/bad2.bbrz;LeagueId=x;MD5=y;",       // league not a number: line dropped
                "Path=C:/A/nomd5.bbrz;LeagueId=3;",            // no MD5: not kept
                "Path=C:/A/one.bbrz;LeagueId=13;MD5=AbD;",     // the later line for a path wins
            });

            var list = new FileList();
            list.Open(logger, settings);

            var one = list.GetFileListEntry("C:/A/one.bbrz");
            // Both lines for this path are well formed. The later one's MD5 "AbD" and league 13
            // replace the earlier "AbC" and 12, and the MD5 keeps its letter case.
            Assert.Equal(("AbD", 13), (one.Md5, one.LeagueId));
            var two = list.GetFileListEntry("C:/A/two.bbrz");
            // A line without LeagueId still produces an entry, with LeagueId left null.
            Assert.Equal(("def", (int?)null), (two.Md5, two.LeagueId));
            Assert.Null(list.GetFileListEntry("C:/A/bad.bbrz"));
            Assert.Null(list.GetFileListEntry("C:/A/bad2.bbrz"));
            Assert.Null(list.GetFileListEntry("C:/A/nomd5.bbrz"));
            // Two Error entries are expected from the rejected lines, so a line that logs more or
            // less changes this count.
            Assert.Equal(2, queued.FindAll(e => e.Type == UI.LogEntryType.Error).Count);

            // A missing file is only logged, and the list keeps what it had.
            File.Delete(Path.Combine(dir, "filelist.txt"));
            // Reopening after the delete must not clear the entries read before.
            list.Open(logger, settings);
            Assert.NotNull(list.GetFileListEntry("C:/A/one.bbrz"));
            Directory.Delete(dir, true);
        }
    }
}
