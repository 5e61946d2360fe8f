/*
 * Pairs a file path with its MD5 string and an optional league id.
 */
namespace BB2Replayer.Database {
    public class FileListEntry {
        public string Path { get; set; } = "";
        public string Md5 { get; set; } = "";
        public int? LeagueId { get; set; }
    }

}
