/*
 * Defines the root record persisted with MessagePack: two version numbers plus dictionaries of
 * files, leagues, matches, players, reports and teams. Each integer Key fixes a member's position
 * in the serialized form, so changing or reusing a key would break reading data already written.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Storage;
using MessagePack;

namespace BB2Replayer.Database {
  [MessagePackObject, System.Serializable]
  public class Database {

    [Key(0)]
    public int Version { get; set; }

    [Key(1)]
    public int ReportVersion { get; set; }

    /// <summary>
    /// Each collection starts empty rather than null.
    /// </summary>
    [Key(2)]
    public Dictionary<string, FileEntry> Files { get; set; } = new Dictionary<string, FileEntry>();

    [Key(3)]
    public Dictionary<int, League> Leagues { get; set; } = new Dictionary<int, League>();

    [Key(4)]
    public Dictionary<string, Match> Matches { get; set; } = new Dictionary<string, Match>();

    [Key(5)]
    public Dictionary<int, Player> Players { get; set; } = new Dictionary<int, Player>();

    [Key(6)]
    public Dictionary<string, Report> Reports { get; set; } = new Dictionary<string, Report>();

    [Key(7)]
    public Dictionary<int, Team> Teams { get; set; } = new Dictionary<int, Team>();
  }
}
