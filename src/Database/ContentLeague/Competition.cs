/*
 * Holds one competition with its rounds keyed by round id and five report slots, each starting as
 * an empty Report, all stored by MessagePack under fixed integer keys. GetTeamsInCompetition walks
 * each round's filtered match set and adds the home and away team of every match to one HashSet.
 */
using System;
using System.Collections.Generic;
using BB2Replayer.Database.ContentLeague.ContentCompetition;
using MessagePack;

namespace BB2Replayer.Database.ContentLeague
{
    [Serializable]
    [MessagePackObject(false)]
    public class Competition
    {
        /// <summary>
        /// MessagePack key numbers fix each member's position in serialized data, so changing or
        /// reusing one stops previously stored data from reading back correctly.
        /// </summary>
        [Key(0)]
        public int Id { get; set; }
        [Key(1)]
        public string Name { get; set; } = "No_name";
        [Key(2)]
        public Dictionary< int, Round > Rounds { get; set; } = new Dictionary< int, Round >();
        [Key(3)]
        public Report StandingsReport { get; set; } = new Report();
        [Key(4)]
        public Report MatchesReport { get; set; } = new Report();
        [Key(5)]
        public Report PlayerHallOfFameReport { get; set; } = new Report();
        [Key(6)]
        public Report TeamHallOfFameReport { get; set; } = new Report();
        [Key(7)]
        public Report GraveyardReport { get; set; } = new Report();

        /// <summary>
        /// Each match adds its Home and Away team. Match.GetTeam throws when a match's TeamLobbyIds
        /// has fewer than two entries, so one malformed match aborts the whole call.
        /// </summary>
        public HashSet< Team > GetTeamsInCompetition()
        {
            HashSet< Team > teams = new HashSet< Team >();
            foreach (var round in Rounds.Values)
            {
                foreach ( var match in round.GetMatches() )
                {
                    teams.Add( match.GetTeam( Types.TeamType.Home ) );
                    teams.Add( match.GetTeam( Types.TeamType.Away ) );
                }
            }
            return teams;
        }
    }
}
