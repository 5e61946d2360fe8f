/*
 * Holds a team keyed by lobby id, listing its players by lobby id and its per-match records by
 * match id. GetPlayers resolves each player id through the DatabaseManager. GetLastTeamMatch sorts
 * the records with TeamMatch.CompareTo. Its properties are virtual, so subclasses can override
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.Database.Types;
using MessagePack;

namespace BB2Replayer.Database
{
    [Serializable]
    [MessagePackObject(false)]
    public class Team
    {
        [Key(0)]
        public virtual int LobbyId { get; set; }
        [Key(1)]
        public virtual string Name { get; set; } = "No_name";
        [Key(2)]
        public virtual string CoachName { get; set; } = "Unknown_coach";
        [Key(3)]
        public virtual RaceType Race { get; set; }
        [Key(4)]
        public virtual HashSet< int > PlayerLobbyIds { get; set; } = new HashSet< int >();
        [Key(5)]
        public virtual Dictionary< string, TeamMatch > TeamMatches { get; set; } = new Dictionary< string, TeamMatch >();
        [Key(6)]
        public virtual Report TeamReport { get; set; } = new Report();

        /// <summary>
        /// Makes one DatabaseManager lookup per id and adds whatever it returns; the HashSet then
        /// applies Player equality.
        /// </summary>
        public HashSet<Player> GetPlayers()
        {
            App app = (App)System.Windows.Application.Current;
            HashSet<Player> ret = new HashSet<Player>();
            foreach (int playerId in PlayerLobbyIds)
            {
                ret.Add(app.DatabaseManager.GetPlayerFromLobbyId(playerId));
            }
            return ret;
        }

        /// <summary>
        /// The ascending sort puts the latest competition and round last; no records gives null.
        /// Records in the same round compare equal and the sort is unstable, so which one is
        /// returned among them is unspecified.
        /// </summary>
        public TeamMatch GetLastTeamMatch()
        {
            if (TeamMatches.Count == 0)
            {
                return null;
            }
            List<KeyValuePair<string, TeamMatch>> pairs = TeamMatches.ToList<KeyValuePair<string, TeamMatch>>();
            pairs.Sort((pair1, pair2) => { return pair1.Value.CompareTo(pair2.Value); });
            return pairs[pairs.Count - 1].Value;
        }

    }
}
