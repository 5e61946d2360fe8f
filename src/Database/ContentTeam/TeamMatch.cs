/*
 * Holds a team's record for one match: event counters, occupation, possession, cash, popularity,
 * team value and a luck value per luck type. Team.TeamMatches stores it under the match id, and
 * Match.GetTeamMatch finds it there. Team and match are resolved through the DatabaseManager.
 * CompareTo orders records by competition id, then round id, and Team.GetLastTeamMatch sorts with
 * it.
 */
using System;
using System.Collections.Generic;
using BB2Replayer.Database.Types;
using MessagePack;

namespace BB2Replayer.Database.ContentTeam
{
    [Serializable]
    [MessagePackObject(false)]
    public class TeamMatch
    {
        [Key(0)]
        public int TeamLobbyId { get; set; }
        [Key(1)]
        public string MatchId { get; set; } = "";
        [Key(2)]
        public int InflictedTouchdowns { get; set; }
        [Key(3)]
        public int InflictedTackles { get; set; }
        [Key(4)]
        public int SustainedTackles { get; set; }
        [Key(5)]
        public int InflictedInjuries { get; set; }
        [Key(6)]
        public int SustainedInjuries { get; set; }
        [Key(7)]
        public int InflictedKO { get; set; }
        [Key(8)]
        public int SustainedKO { get; set; }
        [Key(9)]
        public int InflictedCasualties { get; set; }
        [Key(10)]
        public int SustainedCasualties { get; set; }
        [Key(11)]
        public int InflictedDead { get; set; }
        [Key(12)]
        public int SustainedDead { get; set; }
        [Key(13)]
        public int InflictedMetersPassing { get; set; }
        [Key(14)]
        public int InflictedMetersRunning { get; set; }
        [Key(15)]
        public int InflictedPasses { get; set; }
        [Key(16)]
        public int InflictedCatches { get; set; }
        [Key(17)]
        public int InflictedInterceptions { get; set; }
        [Key(18)]
        public int SustainedExpulsions { get; set; }
        [Key(19)]
        public int OccupationOwn { get; set; }
        [Key(20)]
        public int OccupationTheir { get; set; }
        [Key(21)]
        public int PossessionBall { get; set; }
        [Key(22)]
        public int CashEarned { get; set; }
        [Key(23)]
        public int PopularityGain { get; set; }
        [Key(24)]
        public int TeamValue { get; set; }
        /// <summary>
        /// Luck starts empty and holds only the types that were set, so readers must check for a
        /// key before indexing.
        /// </summary>
        [Key(25)]
        public Dictionary< LuckType, double > Luck { get; set; } = new Dictionary< LuckType, double >();

        public Team GetTeam()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetTeamFromLobbyId(TeamLobbyId);
        }

        public Match GetMatch()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetMatchFromId(MatchId);
        }
        
        /// <summary>
        /// This uses the same ordering as PlayerMatch.NewerThan: -1 for an earlier competition, or
        /// the same competition and an earlier round; 1 for the reverse; 0 for the same round. The
        /// class does not implement IComparable, so sorting needs a lambda, as
        /// Team.GetLastTeamMatch uses.
        /// </summary>
        public int CompareTo(TeamMatch other)
        {
            if (GetMatch().CompetitionId < other.GetMatch().CompetitionId)
            {
                return -1;
            }
            if (GetMatch().CompetitionId > other.GetMatch().CompetitionId)
            {
                return 1;
            }
            if (GetMatch().RoundId < other.GetMatch().RoundId)
            {
                return -1;
            }
            if (GetMatch().RoundId > other.GetMatch().RoundId)
            {
                return 1;
            }
            return 0;
        }
    }
}
