/*
 * Holds one player's record for one match: stats at start and end, skills, and counters of
 * inflicted and sustained events. The player and the match are looked up by id through the
 * application's DatabaseManager on every call. NewerThan returns a comparer-style result, ordering
 * records by the referenced match's competition id, then round id.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using BB2Replayer.Database.Types;
using BB2Replayer.Utils;
using BB2Replayer.Database;

namespace BB2Replayer.Database.ContentPlayer
{
    [Serializable]
    [MessagePackObject(false)]
    public class PlayerMatch
    {
        [Key(0)]
        public int           PlayerLobbyId { get; set; }
        /// <summary>
        /// This is the key under which Player.PlayerMatches stores the record, and
        /// Match.GetPlayerMatches looks records up by it.
        /// </summary>
        [Key(1)]
        public string         MatchId { get; set; } = "";
        [Key(2)]
        public PlayerMatchStats StatsStart { get; set; } = new PlayerMatchStats();
        [Key(3)]
        public PlayerMatchStats StatsEnd { get; set; } = new PlayerMatchStats();
        [Key(4)]
        public List< SkillType > Skills { get; set; } = new List< SkillType >();
        [Key(5)]
        public int      InflictedTouchdowns { get; set; }
        [Key(6)]
        public int  InflictedTackles { get; set; }
        [Key(7)]
        public int  SustainedTackles { get; set; }
        [Key(8)]
        public int InflictedInjuries { get; set; }
        [Key(9)]
        public int   SustainedInjuries { get; set; }
        [Key(10)]
        public int       InflictedKO { get; set; }
        [Key(11)]
        public int        SustainedKO { get; set; }
        [Key(12)]
        public int      InflictedCasualties { get; set; }
        [Key(13)]
        public int       SustainedCasualties { get; set; }
        [Key(14)]
        public int          InflictedDead { get; set; }
        [Key(15)]
        public int   SustainedDead { get; set; }
        [Key(16)]
        public int InflictedMetersPassing { get; set; }
        [Key(17)]
        public int InflictedMetersRunning { get; set; }
        [Key(18)]
        public int           InflictedPasses { get; set; }
        [Key(19)]
        public int     InflictedCatches { get; set; }
        [Key(20)]
        public int InflictedInterceptions { get; set; }
        [Key(21)]
        public int SustainedExpulsions { get; set; }
        [Key(22)]
        public int MatchPlayed { get; set; }

        public Player GetPlayer()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetPlayerFromLobbyId(PlayerLobbyId);
        }

        public Match GetMatch()
        {
            return ((App)System.Windows.Application.Current).DatabaseManager.GetMatchFromId(MatchId);
        }

        public bool HasSkill(SkillType skill)
        {
            if (Skills.Contains(skill))
                return true;
            return false;
        }

        /// <summary>
        /// The linear scan keeps Skills free of duplicates and preserves the order of first
        /// addition, which is also the display order in GetSkillsString.
        /// </summary>
        public void AddSkill(SkillType new_skill)
        {
            foreach (SkillType skill in Skills)
            {
                if (new_skill == skill)
                    return;
            }
            Skills.Add(new_skill);
        }

        /// <summary>
        /// Joins full labels with ", "; if the result is longer than 40 characters, it rebuilds
        /// from short labels instead, with no further truncation. No skills gives an empty string.
        /// Example: labels totalling 45 characters with separators switch to the short form.
        /// </summary>
        public string GetSkillsString()
        {
            string skills_str = "";
            foreach (SkillType skill in Skills)
            {
                if (skills_str.Length > 0)
                    skills_str += ", ";
                skills_str += skill.GetLabel();
            }
            if (skills_str.Length > 40)
            {
                skills_str = "";
                foreach (SkillType skill in Skills)
                {
                    if (skills_str.Length > 0)
                        skills_str += ", ";
                    skills_str += skill.GetShortLabel();
                }
            }
            return skills_str;
        }

        /// <summary>
        /// Returns -1 when this record's match lies in an earlier competition, or in the same
        /// competition and an earlier round; 1 for the reverse; 0 when both competition and round
        /// match, even for different matches. Example: competition 3 round 2 against competition 3
        /// round 5 gives -1. Each comparison repeats the GetMatch lookups.
        /// </summary>
        public int NewerThan(PlayerMatch other)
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
