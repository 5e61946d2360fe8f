using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using BB2Replayer.Replay;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using Xunit;

namespace BB2Replayer.Tests
{
    public class ReplayTests
    {
        static Logger NewLogger()
        {
            var l = (Logger)RuntimeHelpers.GetUninitializedObject(typeof(Logger));
            var f = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(Logger).GetField("queueLock", f).SetValue(l, new object());
            typeof(Logger).GetField("entryQueue", f).SetValue(l, new List<LogEntry>());
            typeof(Logger).GetProperty("Entries").SetValue(l, new ObservableCollection<LogEntry>());
            return l;
        }

        [Fact]
        public void Probe()
        {
            var doc = XmlUtils.GetXmlDocFromFile("Data/sample_match.xml");
            var mp = new MatchParser(doc, NewLogger());
            Assert.NotNull(mp);
        }
    }
}
