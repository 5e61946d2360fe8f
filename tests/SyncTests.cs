using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BB2Replayer.Database;
using BB2Replayer.Storage;
using Xunit;

namespace BB2Replayer.Tests
{
    /// <summary>
    /// The messages the client builds, read back by the layout their receivers read: a 14-byte
    /// header (int32 id 1379025474, uint16 version 1, int32 type, int32 payload size, little
    /// endian, no padding) and then the payload.
    /// </summary>
    public class SyncTests
    {
        const int HeaderSize = 14;
        const string Md5A = "00112233445566778899aabbccddeeff";
        const string Md5B = "f0e1d2c3b4a5968778695a4b3c2d1e0f";

        /// <summary>Checks the header of a built message and returns a reader of its payload.</summary>
        static BinaryReader Frame(Message msg, MsgType type)
        {
            byte[] buf = msg.GetMessageBuffer();
            Assert.True(buf.Length >= HeaderSize);
            Assert.Equal(1379025474, BitConverter.ToInt32(buf, 0));
            Assert.Equal((ushort)1, BitConverter.ToUInt16(buf, 4));
            Assert.Equal((int)type, BitConverter.ToInt32(buf, 6));
            Assert.Equal(buf.Length - HeaderSize, BitConverter.ToInt32(buf, 10));
            return new BinaryReader(new MemoryStream(buf, HeaderSize, buf.Length - HeaderSize), Encoding.UTF8);
        }

        static string Md5(BinaryReader r) => Convert.ToHexStringLower(r.ReadBytes(16));

        static void AssertEnd(BinaryReader r) => Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);

        [Theory]
        [InlineData(nameof(Message.CreateHello), MsgType.Hello)]
        [InlineData(nameof(Message.CreateGoodbye), MsgType.Goodbye)]
        [InlineData(nameof(Message.CreateRequestLeagues), MsgType.RequestLeagues)]
        public void HeaderOnlyMessages(string create, MsgType type)
        {
            var msg = new Message();
            typeof(Message).GetMethod(create).Invoke(msg, null);
            AssertEnd(Frame(msg, type));
        }

        /// <summary>
        /// What Connection.ReceiveMessage does with a server's header: reads GetHeaderSize bytes,
        /// then the type and the payload size from them.
        /// </summary>
        [Fact]
        public void ClientReadsServerHeader()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(1379025474);
            w.Write((ushort)1);
            w.Write((int)MsgType.WantReports);
            w.Write(48);

            var msg = new Message();
            Assert.Equal(HeaderSize, msg.GetHeaderSize());
            msg.SetHeader(stream.ToArray());
            Assert.Equal(MsgType.WantReports, msg.GetMsgType());
            Assert.Equal(48, msg.GetPayloadSize());
        }

        [Fact]
        public void ClientVersionCarriesThreeVersionParts()
        {
            var msg = new Message();
            msg.CreateClientVersion();
            BinaryReader r = Frame(msg, MsgType.ClientVersion);
            Version v = typeof(Message).Assembly.GetName().Version;
            Assert.Equal(new[] { v.Major, v.Minor, v.Build }, new[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32() });
            AssertEnd(r);
        }

        /// <summary>Hash i as its 16 raw bytes at offset 16*i, nothing else.</summary>
        [Theory]
        [InlineData(nameof(Message.CreateMyFiles), MsgType.MyFiles)]
        [InlineData(nameof(Message.CreateMyReports), MsgType.MyReports)]
        [InlineData(nameof(Message.CreateWantFiles), MsgType.WantFiles)]
        public void Md5ListMessages(string create, MsgType type)
        {
            var msg = new Message();
            typeof(Message).GetMethod(create).Invoke(msg, new object[] { new List<string> { Md5A, Md5B } });
            BinaryReader r = Frame(msg, type);
            Assert.Equal(Md5A, Md5(r));
            Assert.Equal(Md5B, Md5(r));
            AssertEnd(r);
        }

        /// <summary>
        /// Count, then per league its id, the byte length of its name and the UTF-8 name (read so
        /// by the server and, from the server, by Connection.ReceiveMyLeagueNames).
        /// </summary>
        [Fact]
        public void LeagueNamesMessage()
        {
            var msg = new Message();
            msg.CreateMyLeagueNames(new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(70000, "Liga Ünd Süd"),
                new KeyValuePair<int, string>(3, "ab"),
            });
            BinaryReader r = Frame(msg, MsgType.MyLeagueNames);
            Assert.Equal(2, r.ReadInt32());
            foreach (var (id, name) in new[] { (70000, "Liga Ünd Süd"), (3, "ab") })
            {
                Assert.Equal(id, r.ReadInt32());
                int length = r.ReadInt32();
                Assert.Equal(name, Encoding.UTF8.GetString(r.ReadBytes(length)));
            }
            AssertEnd(r);
        }

        [Fact]
        public void LeagueIdsMessage()
        {
            var msg = new Message();
            msg.CreateRequestLeagueFiles(new List<int> { 3, 70000, 258 });
            BinaryReader r = Frame(msg, MsgType.RequestLeagueFiles);
            Assert.Equal(new[] { 3, 70000, 258 }, new[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32() });
            AssertEnd(r);
        }

        /// <summary>
        /// md5, league, competition and round ids, byte length and UTF-8 bytes of the file name,
        /// then the file contents to the end.
        /// </summary>
        [Fact]
        public void SendFileMessage()
        {
            byte[] contents = { 1, 2, 3, 0, 255 };
            var msg = new Message();
            msg.CreateSendFile(Md5A, 11, 22, 33, "Spiel ä.bbrz", contents);
            BinaryReader r = Frame(msg, MsgType.SendFile);
            Assert.Equal(Md5A, Md5(r));
            Assert.Equal(new[] { 11, 22, 33 }, new[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32() });
            Assert.Equal("Spiel ä.bbrz", Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())));
            Assert.Equal(contents, r.ReadBytes(100));
            AssertEnd(r);
        }

        /// <summary>
        /// A file the server sends in that layout, taken in as Connection.ReceiveMessage and
        /// ConnectionFiles do (header, then a payload buffer of the header's size, then ReadSendFile).
        /// </summary>
        [Fact]
        public void ClientReadsSentFile()
        {
            var payload = new MemoryStream();
            var w = new BinaryWriter(payload);
            w.Write(Convert.FromHexString(Md5B));
            w.Write(11);
            w.Write(22);
            w.Write(33);
            byte[] name = Encoding.UTF8.GetBytes("Spiel ä.bbrz");
            w.Write(name.Length);
            w.Write(name);
            w.Write(new byte[] { 9, 8, 7 });

            var header = new MemoryStream();
            var hw = new BinaryWriter(header);
            hw.Write(1379025474);
            hw.Write((ushort)1);
            hw.Write((int)MsgType.SendFile);
            hw.Write((int)payload.Length);

            var msg = new Message();
            msg.SetHeader(header.ToArray());
            byte[] buffer = msg.AllocateNewPayloadBuffer(msg.GetPayloadSize());
            payload.ToArray().CopyTo(buffer, 0);

            byte[] contents = msg.ReadSendFile(out string md5, out int league, out int competition, out int round, out string fileName);
            Assert.Equal(Md5B, md5);
            Assert.Equal((11, 22, 33), (league, competition, round));
            Assert.Equal("Spiel ä.bbrz", fileName);
            Assert.Equal(new byte[] { 9, 8, 7 }, contents);
        }

        /// <summary>
        /// md5, then byte length and UTF-8 bytes of the report key (type name and id), then byte
        /// length and UTF-8 bytes of the text.
        /// </summary>
        [Fact]
        public void SendReportMessage()
        {
            var report = new Report { Md5 = Md5B, Type = ReportType.Match, Id = "123", Text = "<?php CustomCells( \"Müller\" ); ?>" };
            var msg = new Message();
            msg.CreateSendReport(report);
            BinaryReader r = Frame(msg, MsgType.SendReport);
            Assert.Equal(Md5B, Md5(r));
            Assert.Equal("Match123", Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())));
            Assert.Equal(report.Text, Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())));
            AssertEnd(r);
        }
    }
}
