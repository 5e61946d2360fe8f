/*
 * Checks three helpers by their results: that themes parsed from "Key:Value;" strings compare by
 * name and colours, that integer cell vectors act as equal keys in sets and lists, and that
 * relative folder paths are computed correctly.
 */
using System.Collections.Generic;
using System.IO;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using Xunit;

namespace BB2Replayer.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void Theme_EqualsNeedsTheSameColours()
        {
            var logger = ReplayTests.NewLogger(out _);
            var one = new Theme(logger, "Name:Mine;Foreground:#ff000000;");
            // The second theme adds a Background, which makes the two unequal in both directions.
            var two = new Theme(logger, "Name:Mine;Foreground:#FF000000;Background:#ff111111;");
            Assert.False(one.Equals(two));
            Assert.False(two.Equals(one));
            // Only the hex letter case differs here, and the themes still compare equal.
            Assert.True(one.Equals(new Theme(logger, "Name:Mine;Foreground:#FF000000;")));
        }

        [Fact]
        public void Vec2i_EqualCellsAreOneKey()
        {
            var cells = new HashSet<Vec2i> { new Vec2i(3, 4) };
            Assert.Contains(new Vec2i(3, 4), cells);
            // Swapping x and y gives a different key.
            Assert.DoesNotContain(new Vec2i(4, 3), cells);
            // IndexOf goes by Equals, so a new equal vector is found at index 1.
            Assert.Equal(1, new List<Vec2i> { new Vec2i(0, 0), new Vec2i(3, 4) }.IndexOf(new Vec2i(3, 4)));
        }

        [Fact]
        public void GetRelativePath_FromTheFolderToTheFilesFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "data");
            Assert.Equal(Path.Combine("League1", "Round2"), FileUtils.GetRelativePath(Path.Combine(root, "League1", "Round2", "m.bbrz"), root));
            // A file directly in the root folder gives an empty path.
            Assert.Equal("", FileUtils.GetRelativePath(Path.Combine(root, "m.bbrz"), root));
        }
    }
}
