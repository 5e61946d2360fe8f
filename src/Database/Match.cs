/*
 * Links a match to its file, league, competition, round and two teams, each held as an id and
 * resolved on demand. GetRound chains through GetCompetition and GetLeague, so any missing id
 * fails at the first lookup that needs it. Team-side methods index TeamLobbyIds by the TeamType
 * value. Per-match team and player records are found under this match's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.Database.ContentTeam;
using BB2Replayer.Database.Types;
using MessagePack;

namespace BB2Replayer.Database
{
    [Serializable]
    [MessagePackObject(false)]
    public class Match
    {
        [Key(0)]
        public string FileMd5 { get; set; } = "";
        [Key(1)]
        public string Id { get; set; } = "No_id";
        [Key(2)]
        public string Name { get; set; } = "No_name";
        [Key(3)]
        public int LeagueId { get; set; } = -1;
        [Key(4)]
        public int CompetitionId { get; set; } = -1;
        [Key(5)]
        public int             RoundId { get; set; }
        /// <summary>
        /// Sized to the number of TeamType values; GetTeam uses each TeamType's integer value as
        /// the index into this array.
        /// </summary>
        [Key(6)]
        public int[]           TeamLobbyIds { get; set; } = new int[Enum.GetValues(typeof(TeamType)).Length];
        [Key(7)]
        public Report          MatchReport { get; set; } = new Report();
        /// <summary>
        /// new DateTime(0) equals DateTime.MinValue, so in Round.GetMatches an unset time never
        /// beats a set one.
        /// </summary>
        [Key(8)]
        public DateTime      Finished { get; set; } = new DateTime(0);
        [Key(9)]
        public CompletionStatus      CompletionStatus { get; set; }
        [Key(10)]
        public AdminResults AdminResult { get; set; }
        /// <summary>
        /// Built on the first GetTeam call and shared by all Match instances; not serialized.
        /// </summary>
        [IgnoreMember]
        private static HashSet<TeamType> TeamTypes;

        public FileEntry GetFile()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetFileEntry(FileMd5);
        }
        
        public League GetLeague()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetLeague(LeagueId);
        }
        
        public virtual Competition GetCompetition()
        {
            return GetLeague().Competitions[CompetitionId];
        }

        public ContentLeague.ContentCompetition.Round GetRound()
        {
            return GetCompetition().Rounds[RoundId];
        }

        /// <summary>
        /// Throws for a value not defined in TeamType, and when the array is shorter than 2 or too
        /// short for the index. Example: a length-1 array throws even for Home's index.
        /// </summary>
        public Team GetTeam(TeamType type)
        {
            if (TeamTypes == null)
            {
                TeamTypes = new HashSet<TeamType>((TeamType[])Enum.GetValues(typeof(TeamType)));
            }
            if (!TeamTypes.Contains(type))
            {
                throw new Exception("Invalid TeamType in GetTeam(): " + type.ToString());
            }
            if (TeamLobbyIds.Length < 2 || (int)type >= TeamLobbyIds.Length)
            {
                throw new Exception("GetTeam could not find team " + ((int)type) + " in array of size " + TeamLobbyIds.Length);
            }
            var id   = TeamLobbyIds[(int)type];
            return ((App)System.Windows.Application.Current).DatabaseManager.GetTeamFromLobbyId(id);
        }

        public List< Team >     GetTeams()
        {
            return new List< Team >{ GetTeam( TeamType.Home ), GetTeam( TeamType.Away ) };
        }

        /// <summary>
        /// Throws when the team has no TeamMatch stored under this match's Id.
        /// </summary>
        public TeamMatch GetTeamMatch(TeamType type)
        {
            Team team = GetTeam(type);
            if (team.TeamMatches.ContainsKey(Id))
            {
                return team.TeamMatches[Id];
            }
            throw new Exception("Could not find TeamMatch for '" + Id + "' " + type.ToString());
        }

        public List< TeamMatch >     GetTeamMatches()
        {
            return new List< TeamMatch >{ GetTeamMatch( TeamType.Home ), GetTeamMatch( TeamType.Away ) };
        }

        /// <summary>
        /// Collects the records of both teams' players that have an entry under this match's Id;
        /// players without one are skipped.
        /// </summary>
        public HashSet< PlayerMatch >     GetPlayerMatches()
        {
            HashSet< PlayerMatch > ret = new HashSet< PlayerMatch >();
            foreach ( Team t in GetTeams() ) {
                foreach ( Player p in t.GetPlayers() )
                {
                    if ( p.PlayerMatches.ContainsKey( Id ) ) {
                        ret.Add( p.PlayerMatches[ Id ] );
                    }
                }
            }
            return ret;
        }
    }
}
