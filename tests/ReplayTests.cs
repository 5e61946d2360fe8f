/*
 * Exercises the replay-reading helpers that run without a UI. These are XmlUtils' file loading and
 * header readers, LeagueParser and CompetitionParser, the dice-list parser, LuckParser's dice
 * helpers, block player setup, the pitch invasion text, MatchState halves, and EventBoardAction's
 * roll rules and texts. Shared helpers build an uninitialized Logger whose Log only fills a list,
 * temp folders, zips holding the fixture as replay.xml, and small XML documents. The Roll helper
 * assembles a BoardActionResult from a roll type, a requirement, dice, one modifier and an
 * optional first skill. Both file-based tests make their own temp folder and delete it at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.Types;
using BB2Replayer.Replay;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay.Types;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using Xunit;

namespace BB2Replayer.Tests
{
    /// <summary>
    /// ReplayParser holds a UI.Logger (a DispatcherTimer), and MatchParser's team and event steps
    /// (TeamParser, EventParser, EventBoardActionParser) name UiUtils or Application.Current, so
    /// neither runs off Windows. These tests take the steps beneath them that MatchParser runs
    /// first, in the same way, plus the pure roll rules.
    /// </summary>
    public class ReplayTests
    {
        /// <summary>
        /// Resolved against the test output folder, so the sample replay must be copied to Data
        /// beside the test assembly; DatabaseTests reads it too.
        /// </summary>
        internal static readonly string Fixture = Path.Combine(AppContext.BaseDirectory, "Data", "sample_match.xml");

        /// <summary>A Logger without its constructor (no DispatcherTimer); Log only queues.</summary>
        internal static Logger NewLogger(out List<LogEntry> queued)
        {
            // GetUninitializedObject skips the constructor and its DispatcherTimer. The private
            // fields set next by name must match Logger's, or GetField returns null and SetValue
            // throws.
            var logger = (Logger)RuntimeHelpers.GetUninitializedObject(typeof(Logger));
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The caller gets the very list installed as entryQueue, so each logged entry can be
            // counted and inspected.
            queued = new List<LogEntry>();
            typeof(Logger).GetField("queueLock", flags).SetValue(logger, new object());
            typeof(Logger).GetField("entryQueue", flags).SetValue(logger, queued);
            typeof(Logger).GetProperty("Entries").SetValue(logger, new ObservableCollection<LogEntry>());
            return logger;
        }

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bb2r-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The using block disposes the archive before the path is returned, which writes the zip's
        /// central directory; reading the file before that would fail.
        /// </summary>
        static string ZipOf(string xmlPath, string zipPath)
        {
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                zip.CreateEntryFromFile(xmlPath, "replay.xml");
            return zipPath;
        }

        static XmlDocument Doc(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void ReplayFile_ZipAndXmlGiveTheSameDocument()
        {
            string dir = TempDir();
            string bbrz = ZipOf(Fixture, Path.Combine(dir, "m.bbrz"));
            // Comparing the root element's OuterXml ignores the XML declaration and anything
            // outside the root.
            string plain = XmlUtils.GetXmlDocFromFile(Fixture).DocumentElement.OuterXml;

            Assert.Equal(plain, XmlUtils.GetXmlDocFromFile(bbrz).DocumentElement.OuterXml);
            // Other extensions (the match is case-sensitive) try the zip first, then plain XML.
            Assert.Equal(plain, XmlUtils.GetXmlDocFromFile(ZipOf(Fixture, Path.Combine(dir, "m.dat"))).DocumentElement.OuterXml);
            File.Copy(Fixture, Path.Combine(dir, "m.XML"));
            Assert.Equal(plain, XmlUtils.GetXmlDocFromFile(Path.Combine(dir, "m.XML")).DocumentElement.OuterXml);
            // ".bbrz" has no fallback: plain XML under that name is not a zip.
            File.Copy(Fixture, Path.Combine(dir, "plain.bbrz"));
            // InvalidDataException is what System.IO.Compression raises for a file that is not a
            // zip archive.
            Assert.ThrowsAny<InvalidDataException>(() => XmlUtils.GetXmlDocFromFile(Path.Combine(dir, "plain.bbrz")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Fixture_MatchHeaderLeagueAndCompetition()
        {
            string dir = TempDir();
            // The header is read from the zipped copy, the same way a stored .bbrz replay is
            // loaded.
            var doc = XmlUtils.GetXmlDocFromFile(ZipOf(Fixture, Path.Combine(dir, "m.bbrz")));
            var logger = NewLogger(out _);

            // The order MatchParser reads them in.
            Assert.Equal("5e6f", XmlUtils.GetMatchId(doc));
            Assert.Equal("1.2.3.4", XmlUtils.GetClientVersion(doc));
            Assert.Equal(CompletionStatus.Completed, XmlUtils.GetCompletionStatus(doc));
            // DateTime equality compares ticks only, so this checks the clock value read, whatever
            // its Kind.
            Assert.Equal(new DateTime(2026, 3, 14, 20, 15, 0), XmlUtils.GetFinished(doc));
            var league = new LeagueParser(doc, logger);
            Assert.Equal((12, "Test League", 3), (league.League.Id, league.League.Name, league.Edition));
            var competition = new CompetitionParser(doc);
            Assert.Equal((34, "Test Cup", 2), (competition.Competition.Id, competition.Competition.Name, competition.Round.Id));
            // IdLeague keeps the raw row text; GetRowId on it gives 12, the league id read above.
            Assert.Equal("Row:12-League", competition.IdLeague);
            // Where ReplayParser files the replay.
            Assert.Equal("League12/Competition34/Round2", XmlUtils.GetReplayPath(doc));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GetRowId_ParsesBetweenColonAndFirstDash()
        {
            // The number is the text between ':' and the first '-', here "42".
            Assert.Equal(42, XmlUtils.GetRowId("Row:42-Name-x"));
            Assert.Equal(-1, XmlUtils.GetRowId("NoColon-7"));
            Assert.ThrowsAny<Exception>(() => XmlUtils.GetRowId("Row:42"));                      // no dash
            // The first '-' sits before the ':', so the span between them has negative length, and
            // an ArgumentException or a subclass of it is expected.
            Assert.ThrowsAny<ArgumentException>(() => XmlUtils.GetRowId("LOCAL-StoreName:5-x")); // dash before colon
            // The span "x" is found but is not an integer, so parsing it throws FormatException.
            Assert.Throws<FormatException>(() => XmlUtils.GetRowId("Row:x-y"));
        }

        /// <summary>
        /// These are format templates: {0} is the league id text, and {1} is any extra children of
        /// the competition row, such as CurrentRound.
        /// </summary>
        const string LeagueXml = "<RowLeague><Id><Value>{0}</Value></Id></RowLeague>";
        const string CompXml = "<RowCompetition><Id><Value>Row:34-C</Value></Id>{1}</RowCompetition>";

        /// <summary>
        /// Builds a replay holding both rows. The default round is 2, and passing an empty string
        /// leaves out CurrentRound.
        /// </summary>
        static XmlDocument LeagueDoc(string leagueId, string round = "<CurrentRound>2</CurrentRound>") =>
            Doc("<Replay>" + string.Format(LeagueXml + CompXml, leagueId, round) + "</Replay>");

        [Fact]
        public void LeagueIds_LocalStoreAndUnusableIds()
        {
            var logger = NewLogger(out _);
            // A local game is not filed; its league id falls back to -1.
            var local = LeagueDoc("LOCAL-StoreName:5-x");
            // GetReplayPath refuses a local store id, and the exception carries the message "Local
            // game".
            Assert.Equal("Local game", Assert.ThrowsAny<Exception>(() => XmlUtils.GetReplayPath(local)).Message);
            // GetRowId throws on this id, yet LeagueParser is expected to settle on -1 instead of
            // failing.
            Assert.Equal(-1, new LeagueParser(local, logger).League.Id);
            // No ':' gives -1, which the path keeps; no CurrentRound leaves out the round.
            Assert.Equal("League-1/Competition34", XmlUtils.GetReplayPath(LeagueDoc("NoColon", "")));
            // An unreadable competition id gives 0; none at all ("no_id") gives -1 through GetRowId.
            // Either way it is not positive, so AddCompetition refuses it.
            Assert.Equal(0, new CompetitionParser(Doc("<RowCompetition><Id><Value>Row:x-y</Value></Id></RowCompetition>")).Competition.Id);
            Assert.True(new CompetitionParser(Doc("<RowCompetition><Name>x</Name></RowCompetition>")).Competition.Id <= 0);
            // A replay with a league row but no competition row has no path.
            Assert.ThrowsAny<Exception>(() => XmlUtils.GetReplayPath(Doc("<Replay>" + string.Format(LeagueXml, "Row:1-L") + "</Replay>")));
            Assert.ThrowsAny<Exception>(() => new LeagueParser(Doc("<Replay/>"), logger));
            // A null logger throws even for the local id, so callers must pass one.
            Assert.ThrowsAny<Exception>(() => new LeagueParser(local, null));
        }

        [Fact]
        public void CompletionStatusAndMatchId_Defaults()
        {
            const string path = "<Replay><ReplayStep><RulesEventGameFinished><MatchResult>{0}</MatchResult></RulesEventGameFinished></ReplayStep></Replay>";
            // An empty MatchResult reads as Completed. Code 1 is Conceded, while 5 is outside the
            // enum and throws.
            Assert.Equal(CompletionStatus.Completed, XmlUtils.GetCompletionStatus(Doc(string.Format(path, ""))));
            Assert.Equal(CompletionStatus.Conceded, XmlUtils.GetCompletionStatus(Doc(string.Format(path, "<CompletionStatus>1</CompletionStatus>"))));
            Assert.ThrowsAny<Exception>(() => XmlUtils.GetCompletionStatus(Doc(string.Format(path, "<CompletionStatus>5</CompletionStatus>"))));
            // An id with no dash comes back whole.
            Assert.Equal("nodash", XmlUtils.GetMatchId(Doc("<Replay><ReplayStep><GameInfos><Id>nodash</Id></GameInfos></ReplayStep></Replay>")));
        }

        [Theory]
        [InlineData("(3, 5,8)", new[] { 3, 5, 8 })]
        [InlineData("no list", new int[0])]
        [InlineData("(1,2", new int[0])]
        [InlineData("(1,,2)", new[] { 1 })]
        public void ParseIntsFromString_ReadsDiceLists(string text, int[] expected)
        {
            // With no logger, the cases above show that a list needs both parentheses and that
            // spaces around items are dropped. An empty item ends the list at the numbers read so
            // far, so "(1,,2)" gives [1].
            Assert.Equal(expected, XmlUtils.ParseIntsFromString(null, text));
        }

        [Fact]
        public void ParseIntsFromString_SkipsAndLogsBadItems_StopsAt25()
        {
            var logger = NewLogger(out var queued);
            // With a logger, the bad item "x" is skipped, one Error is queued, and reading goes on
            // to 3.
            Assert.Equal(new[] { 1, 3 }, XmlUtils.ParseIntsFromString(logger, "(1,x,3)"));
            Assert.Equal(LogEntryType.Error, Assert.Single(queued).Type);
            string many = "(" + string.Join(",", Enumerable.Range(1, 30)) + ")";
            // Thirty items give only the first 25.
            Assert.Equal(Enumerable.Range(1, 25), XmlUtils.ParseIntsFromString(logger, many));
        }

        [Fact]
        public void LuckParser_DiceHelpers()
        {
            Assert.Equal(7, LuckParser.GetDiceSum(new List<int> { 3, 4 }));
            Assert.Equal(0, LuckParser.GetDiceSum(new List<int>()));
            // ValidateD6 returns the number of dice once each is from 1 to 6; a 0 or a 7 throws.
            Assert.Equal(2, LuckParser.ValidateD6(new List<int> { 1, 6 }));
            Assert.ThrowsAny<Exception>(() => LuckParser.ValidateD6(new List<int> { 3, 0 }));
            Assert.ThrowsAny<Exception>(() => LuckParser.ValidateD6(new List<int> { 7 }));
            // Block dice: the first half of the list holds the faces, the rest is not checked.
            var pow = (int)BlockDiceType.Pow;
            var push = (int)BlockDiceType.Push;
            // Four values make two faces, Pow and Push, so the count is 2, and the 99s in the
            // second half are ignored.
            Assert.Equal(2, LuckParser.ValidateBlockDice(new List<int> { pow, push, 99, 99 }));
            // Here the first half is the single 99, which is not a face.
            Assert.ThrowsAny<Exception>(() => LuckParser.ValidateBlockDice(new List<int> { 99, pow }));
            // The faces of the first half are joined with '+', so {pow, 99} gives just "[Pow]".
            Assert.Equal("[Pow]+[Push]", LuckParser.GetBlockDiceString(new List<int> { pow, push, 0, 0 }));
            Assert.Equal("[Pow]", LuckParser.GetBlockDiceString(new List<int> { pow, 99 }));
            Assert.ThrowsAny<Exception>(() => LuckParser.GetBlockDiceString(new List<int> { -1, pow }));
        }

        [Fact]
        public void BlockPlayer_BlitzIsABlock_MightyBlowCountsForBlocksOnly()
        {
            // MightyBlow is given through a PlayerMatch entry, so the player holds it in one
            // match.
            var player = new PlayerParser();
            var playerMatch = new PlayerMatch();
            playerMatch.Skills.Add(SkillType.MightyBlow);
            player.Player.PlayerMatches["m"] = playerMatch;
            // EventBoardActionParser makes a block player for every blitz.
            Assert.True(new BlockPlayerInstance(player, BoardActionType.Blitz).MightyBlowSkill);
            Assert.False(new BlockPlayerInstance(player, BoardActionType.Foul).MightyBlowSkill);
            // Move is not a block action, so building a block player for it throws.
            Assert.ThrowsAny<Exception>(() => new BlockPlayerInstance(player, BoardActionType.Move));
        }

        [Fact]
        public void PitchInvasion_StunnedOnlyWhenTheRollSaysSo()
        {
            var player = new PlayerParser();
            player.Player.Name = "Ann";
            // A 3 fails the 6+ roll. The text reports the die and the outcome, and Stunned decides
            // whether the stun sentence follows.
            var roll = new EventPlayerInvaded { PlayerParser = player, Die = 3, Stunned = 0 };
            Assert.Equal("Pitch invasion roll for Ann 6+: [3], Failure!", roll.GetText());
            roll.Die = 6;
            roll.Stunned = 1;
            Assert.Equal("Pitch invasion roll for Ann 6+: [6], Success! Ann is stunned.", roll.GetText());
        }

        [Fact]
        public void MatchState_FirstHalfUntilHalfTimeTurnEnd()
        {
            var state = new MatchState();
            Assert.Equal(0, state.GetCurrentHalf(40));
            // Steps before the half-time turn end stay in half 0, and the step passed to EndTurn
            // (30) starts half 1, as the checks on either side show.
            state.EndTurn(30, 0, (int)TurnType.HALF, 0);
            Assert.Equal(0, state.GetCurrentHalf(29));
            Assert.Equal(1, state.GetCurrentHalf(30));
        }

        /// <summary>
        /// Builds a roll for the rule helpers. The EventBoardAction only gives the result an owner,
        /// and the dice go in as the coach's dice list. A nonzero modifier becomes one
        /// SkillModifier, and the optional skill is placed first in the coach's skill list, where
        /// the injury cases below expect Stunty.
        /// </summary>
        static BoardActionResult Roll(RollType type, int requirement, int[] dice, int modifier = 0, SkillType? firstSkill = null)
        {
            var res = new BoardActionResult(new EventBoardAction(0, null, null))
            {
                RollType = type,
                Requirement = requirement,
            };
            res.CoachChoices.ListDices = dice.ToList();
            if (modifier != 0)
                res.ListModifiers.Add(new DiceModifier { Type = DiceModifierType.SkillModifier, Value = modifier });
            if (firstSkill.HasValue)
                res.CoachChoices.ListSkills.Add(new SkillInfo { SkillId = firstSkill.Value });
            return res;
        }

        /// <summary>
        /// Worked cases: a Dodge of 4 with -1 is 3, which meets 3+, while a natural 1 fails and a
        /// natural 6 succeeds whatever the modifier. For Throw, a modified 1 (2-1) or a natural 1
        /// is a fumble, a natural 6 is accurate despite -3, and 3+1 reaches 4+.
        /// </summary>
        [Theory]
        [InlineData(RollType.Dodge, 3, new[] { 4 }, -1, true, "3+: [4]-1 (success)")]
        [InlineData(RollType.Dodge, 3, new[] { 3 }, -1, false, "3+: [3]-1 (failure)")]
        [InlineData(RollType.Dodge, 2, new[] { 1 }, 3, false, "2+: [1]+3 (failure)")]   // natural 1
        [InlineData(RollType.Dodge, 6, new[] { 6 }, -2, true, "6+: [6]-2 (success)")]   // natural 6
        [InlineData(RollType.ArmourBreak, 2, new[] { 1, 5 }, 0, true, "2+: [1][5] (success)")]  // a 1 on two dice is no natural 1
        [InlineData(RollType.Throw, 4, new[] { 2 }, -1, false, "4+: [2]-1 (fumble)")]  // modified 1
        [InlineData(RollType.Throw, 2, new[] { 1 }, 3, false, "2+: [1]+3 (fumble)")]
        [InlineData(RollType.Throw, 4, new[] { 6 }, -3, true, "4+: [6]-3 (accurate)")]
        [InlineData(RollType.Throw, 4, new[] { 3 }, 0, false, "4+: [3] (inaccurate)")]
        [InlineData(RollType.Throw, 4, new[] { 3 }, 1, true, "4+: [3]+1 (accurate)")]
        public void D6Roll_SuccessRuleAndItsText(RollType type, int requirement, int[] dice, int modifier, bool success, string text)
        {
            var res = Roll(type, requirement, dice, modifier);
            // Success and text are checked on the same roll, so the word in brackets agrees with
            // the rule.
            Assert.Equal(success, EventBoardAction.IsD6RollSuccessful(res));
            Assert.Equal(text, EventBoardAction.GetD6RollString(res));
        }

        [Fact]
        public void D6Roll_RejectsNoRequirementAndBadDice()
        {
            // A requirement of 0 gives no target to test against, and 7 is not a D6 face; both
            // throw.
            Assert.ThrowsAny<Exception>(() => EventBoardAction.IsD6RollSuccessful(Roll(RollType.Dodge, 0, new[] { 4 })));
            Assert.ThrowsAny<Exception>(() => EventBoardAction.IsD6RollSuccessful(Roll(RollType.Dodge, 3, new[] { 7 })));
            // Without a requirement the text has the dice only, and no dice gives no text.
            Assert.Equal("[4][2]", EventBoardAction.GetD6RollString(Roll(RollType.Injury, 0, new[] { 4, 2 })));
            // An empty dice list gives empty text even with a requirement set.
            Assert.Equal("", EventBoardAction.GetD6RollString(Roll(RollType.Dodge, 3, new int[0])));
        }

        /// <summary>
        /// Worked sums: 3+3 and 4+3 are Stunned, 4+3+1 is 8 and KO'd, 5+4 is 9 and KO'd, and 6+4 is
        /// 10 and a Casualty. Stunty as the first skill moves 7 up to KO'd and 9 up to Casualty.
        /// </summary>
        [Theory]
        [InlineData(new[] { 3, 3 }, 0, null, "Stunned")]
        [InlineData(new[] { 4, 3 }, 0, null, "Stunned")]
        [InlineData(new[] { 4, 3 }, 0, SkillType.Stunty, "KO'd (stunty)")]
        [InlineData(new[] { 4, 3 }, 1, null, "KO'd")]                    // modifier counts
        [InlineData(new[] { 5, 4 }, 0, null, "KO'd")]
        [InlineData(new[] { 5, 4 }, 0, SkillType.Stunty, "Casualty (stunty)")]
        [InlineData(new[] { 6, 4 }, 0, null, "Casualty")]
        public void InjuryRoll_Outcome(int[] dice, int modifier, SkillType? firstSkill, string expected)
        {
            Assert.Equal(expected, EventBoardAction.GetInjuryRollString(Roll(RollType.Injury, 0, dice, modifier, firstSkill)));
        }

        [Fact]
        public void CasualtyRoll_TableAndText()
        {
            // Codes 11 to 38 give BadlyHurt, 41 gives BrokenRibs, 58 gives SmashedCollarBone, and
            // 61 to 69 give Dead.
            Assert.Equal(CasualtyType.BadlyHurt, EventBoardAction.GetCasualtyType(11));
            Assert.Equal(CasualtyType.BadlyHurt, EventBoardAction.GetCasualtyType(38));
            Assert.Equal(CasualtyType.BrokenRibs, EventBoardAction.GetCasualtyType(41));
            Assert.Equal(CasualtyType.SmashedCollarBone, EventBoardAction.GetCasualtyType(58));
            Assert.Equal(CasualtyType.Dead, EventBoardAction.GetCasualtyType(61));
            Assert.Equal(CasualtyType.Dead, EventBoardAction.GetCasualtyType(69));
            // Each rejected code ends in 0 or 9 or starts with 7.
            foreach (int bad in new[] { 10, 19, 39, 40, 49, 59, 70 })
                Assert.ThrowsAny<Exception>(() => EventBoardAction.GetCasualtyType(bad));

            string ribs = CasualtyType.BrokenRibs.GetLabel();
            // Two dice make one casualty; the text shows the first value and its label, not the 4.
            var one = Roll(RollType.Casualty, 0, new[] { 41, 4 });
            Assert.Equal("[41]: " + ribs, EventBoardAction.GetCasualtyRollString(one));
            // TeamReRolled adds the apothecary note.
            one.RollStatus = RollStatusType.TeamReRolled;
            Assert.Equal("[41]: " + ribs + " (Re-rolled with apothecary)", EventBoardAction.GetCasualtyRollString(one));
            one.CoachChoices.Reroll = 1;   // a pending apothecary choice wins over the status
            Assert.Equal("[41]: " + ribs + " (Deciding whether to use apothecary)", EventBoardAction.GetCasualtyRollString(one));
            // Four dice mean a choice, and the first two values, 41 and 62, are named as
            // BrokenRibs or Dead.
            Assert.Equal("Choosing between " + ribs + " or " + CasualtyType.Dead.GetLabel(),
                EventBoardAction.GetCasualtyRollString(Roll(RollType.Casualty, 0, new[] { 41, 62, 4, 6 })));
            // Three dice do not throw; the returned text itself reports the count.
            Assert.Equal("UNEXPECTED NUMBER OF DICES: 3", EventBoardAction.GetCasualtyRollString(Roll(RollType.Casualty, 0, new[] { 41, 4, 1 })));
        }
    }
}
