/*
 * Holds a player keyed by lobby id, with per-match records keyed by match id. Team lookups go
 * through the application's DatabaseManager. Both "last match" methods sort the records with
 * PlayerMatch.NewerThan, which orders by competition id, then round id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.Database.Types;
using MessagePack;

namespace BB2Replayer.Database.ContentPlayer
{
    [Serializable]
    [MessagePackObject(false)]
    public class Player
    {
        [Key(0)]
        public int LobbyId { get; set; } = -1;
        [Key(1)]
        public string Name { get; set; } = "No_name";
        [Key(2)]
        public int                  RosterNr { get; set; }
        [Key(3)]
        public PlayerType           Type { get; set; }
        [Key(4)]
        public int TeamLobbyId { get; set; }
        [Key(5)]
        public Dictionary< string, PlayerMatch > PlayerMatches { get; set; } = new Dictionary<string, PlayerMatch>();

        public Team GetTeam()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetTeamFromLobbyId(TeamLobbyId);
        }
        
        /// <summary>
        /// The ascending sort puts the newest record last, and that one is returned; an empty
        /// dictionary gives null. Records in the same competition and round compare equal, and
        /// List.Sort is unstable, so which of them is returned is unspecified.
        /// </summary>
        public PlayerMatch GetLastPlayerMatch()
        {
            if (PlayerMatches.Count == 0)
            {
                return null;
            }
            List<KeyValuePair<string, PlayerMatch>> pairs = PlayerMatches.ToList<KeyValuePair<string, PlayerMatch>>();
            pairs.Sort((KeyValuePair<string, PlayerMatch> pair1, KeyValuePair<string, PlayerMatch> pair2) => { return pair1.Value.NewerThan(pair2.Value); });
            return pairs[pairs.Count - 1].Value;
        }

        public PlayerMatch GetLastPlayerMatchInCompetition(Competition competition)
        {
            if (PlayerMatches.Count == 0)
            {
                return null;
            }
            List<KeyValuePair<string, PlayerMatch>> pairs = PlayerMatches.ToList<KeyValuePair<string, PlayerMatch>>();
            // Negating the comparison sorts newest first, so the first record whose match belongs
            // to competition.Id is the most recent one there. Null is returned when none does.
            pairs.Sort((KeyValuePair<string, PlayerMatch> pair1, KeyValuePair<string, PlayerMatch> pair2) => { return -1 * pair1.Value.NewerThan(pair2.Value); });
            foreach (KeyValuePair<string, PlayerMatch> pair in pairs)
            {
                if (pair.Value.GetMatch().CompetitionId == competition.Id)
                {
                    return pair.Value;
                }
            }
            return null;
        }
    }

}
