/*
 * Holds a file entry with its MD5 string, paths, file name and the id of its match. Match.GetFile
 * finds the entry by MD5, and GetMatch resolves MatchId through the DatabaseManager.
 */
using System;
using MessagePack;

namespace BB2Replayer.Database
{
    [Serializable]
    [MessagePackObject(false)]
    public class FileEntry
    {
        [Key(0)]
        public string Md5 { get; set; } = "";
        [Key(1)]
        public string Path { get; set; } = "";
        [Key(2)]
        public string RelPath { get; set; } = "";
        [Key(3)]
        public string FileName { get; set; } = "";
        [Key(4)]
        public string MatchId { get; set; } = "";

        public Match GetMatch()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetMatchFromId(MatchId);
        }
    }
}
