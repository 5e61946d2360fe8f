using System.Collections.Generic;
using System.Globalization;
using BB2Replayer.Database.Reports;
using Xunit;

namespace BB2Replayer.Tests
{
    public class ReportTests
    {
        static TeamStanding Standing(int points, int tdiff, int tda, int played)
        {
            return new TeamStanding("t") { Points = points, TDiff = tdiff, TDA = tda, Played = played };
        }

        /// <summary>
        /// The standings order: points, then touchdown difference, then touchdowns against (more
        /// first), then fewer games played; each row the first rule that tells the two teams apart.
        /// </summary>
        [Theory]
        [InlineData(9, -5, 0, 9, 7, 10, 20, 1)]   // more points win over a better difference
        [InlineData(9, 3, 0, 9, 9, 2, 20, 1)]     // equal points: higher difference
        [InlineData(9, 3, 5, 9, 9, 3, 4, 1)]      // and equal difference: more touchdowns against
        [InlineData(9, 3, 5, 4, 9, 3, 5, 5)]      // and equal against: fewer games played
        public void StandingsRankTheFirstTeamAhead(int points, int tdiff, int tda, int played,
            int otherPoints, int otherTdiff, int otherTda, int otherPlayed)
        {
            TeamStanding first = Standing(points, tdiff, tda, played);
            TeamStanding second = Standing(otherPoints, otherTdiff, otherTda, otherPlayed);

            Assert.True(first.CompareTo(second) < 0);
            Assert.True(second.CompareTo(first) > 0);

            var list = new List<TeamStanding> { second, first };
            list.Sort((a, b) => a.CompareTo(b));
            Assert.Same(first, list[0]);
        }

        [Fact]
        public void StandingsFullTieComparesEqual()
        {
            Assert.Equal(0, Standing(9, 3, 5, 4).CompareTo(Standing(9, 3, 5, 4)));
        }

        /// <summary>
        /// The text of a one-table report: the script opening with the client version (three
        /// parts) and report version, the page header, a typed table, its alignments and bolds, a
        /// row whose cells are quoted with ", \ and $ escaped for PHP, and the closing lines.
        /// </summary>
        [Fact]
        public void SmallTableReportText()
        {
            var db = new BB2Replayer.Database.Database { ReportVersion = 7 };
            System.Version v = typeof(ReportBuilder).Assembly.GetName().Version;
            string clientVersion = v.Major + "." + v.Minor + "." + v.Build;

            var report = new ReportBuilder();
            report.ReportHeader(db, "Standings", "42");
            report.NewTable("NewRow");
            report.ColumnAlignments(0, 2);
            report.ColumnBolds(1, 0);
            report.NewRow("bold", 5, "a\"b$c\\d", 12);
            report.ReportFooter();

            string expected =
                "<?php\n" +
                "\n/* Standings report ID 42 */\n\n" +
                "ClientVersion( \"" + clientVersion + "\" );\n" +
                "DatabaseReportVersion( 7 );\n" +
                "PageHeader(\"Standings\");\n\n" +
                "\nNewTable();\n" +
                "SetTableType(\"NewRow\");\n" +
                "ColumnAlignments( array( \"0\", \"2\" ) );\n" +
                "ColumnBolds( array( \"1\", \"0\" ) );\n" +
                "NewRow( \"bold\" );\n" +
                "RowId( \"5\" );\n" +
                "CustomCells( \"a\\\"b\\$c\\\\d\", \"12\" );\n" +
                "\nRenderReport();\n" +
                "?>\n";
            Assert.Equal(expected, report.GetReportString());
        }

        /// <summary>
        /// Hall-of-fame tables: every third table starts a new line of tables ("NewRow" type) and
        /// tables in the same column position share a width group (10, 11, 12); a table takes
        /// three rows, a zero value writing a placeholder row that counts.
        /// </summary>
        [Fact]
        public void HallOfFameTablesWrapAfterThreeAndHoldThreeRows()
        {
            var report = new ReportBuilder();
            var entry = new KeyValuePair<int, TeamStanding>(8, new TeamStanding("Orcs") { Coach = "Bob", Played = 2 });
            int before = 0;
            string Added()
            {
                string all = report.GetReportString();
                string part = all.Substring(before);
                before = all.Length;
                return part;
            }

            for (int table = 0; table < 4; table++)
            {
                report.NewHoFTable("Team", "Coach", "Kills");
                string head = Added();
                Assert.Equal(table % 3 == 0, head.Contains("SetTableType(\"NewRow\");"));
                Assert.Contains("SetCellWidthGroup(" + (10 + table % 3) + ");", head);
            }

            Assert.False(report.NewTeamHoFRow(entry, 4));
            Assert.False(report.NewTeamHoFRow(entry, 0));
            Assert.Contains("RowId( \"-\" );\nCustomCells( \"-\", \"-\", \"-\" );", Added());
            Assert.True(report.NewTeamHoFRow(entry, 2));
        }

        /// <summary>
        /// The value cell of a hall-of-fame row: the average per game (whole above 100, two
        /// decimals otherwise; signed for luck values) before the total, the total alone when the
        /// table is not divided by games, and no row at all for a luck value above 9999.
        /// </summary>
        [Theory]
        [InlineData(7, true, "\"Orcs\", \"Bob\", \"(2.33) 7\"")]
        [InlineData(350, true, "\"Orcs\", \"Bob\", \"(117) 350\"")]
        [InlineData(7, false, "\"Orcs\", \"Bob\", \"7\"")]
        [InlineData(1.5, true, "\"Orcs\", \"Bob\", \"(+0.50) +1.50\"")]
        [InlineData(-1.5, false, "\"Orcs\", \"Bob\", \"-1.50\"")]
        [InlineData(10000.0, true, null)]
        public void HallOfFameValueCell(object value, bool divideByPlayed, string cells)
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var report = new ReportBuilder();
                var entry = new KeyValuePair<int, TeamStanding>(8, new TeamStanding("Orcs") { Coach = "Bob", Played = 3 });
                report.NewHoFTable("Team", "Coach", "Value", divideByPlayed);
                string head = report.GetReportString();

                if (value is int total)
                    report.NewTeamHoFRow(entry, total);
                else
                    report.NewTeamHoFRow(entry, (double)value);

                string row = report.GetReportString().Substring(head.Length);
                if (cells == null)
                    Assert.Equal("", row);
                else
                    Assert.Contains("RowId( \"8\" );\nCustomCells( " + cells + " );", row);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
