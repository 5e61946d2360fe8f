/*
 * Holds a player's MA, ST, AG, AV, level and star player points at one point of a match, plus the
 * casualties recorded on them. Level starts at 1.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using BB2Replayer.Utils;
using BB2Replayer.Database.Types;

namespace BB2Replayer.Database.ContentPlayer
{
    [Serializable]
    [MessagePackObject(false)]
    public class PlayerMatchStats
    {
        [Key(0)]
        public int MA { get; set; }
        [Key(1)]
        public int ST { get; set; }
        [Key(2)]
        public int AG { get; set; }
        [Key(3)]
        public int AV { get; set; }
        [Key(4)]
        public int Level { get; set; } = 1;
        [Key(5)]
        public int SPP { get; set; }
        [Key(6)]
        public List<CasualtyType> Casualties { get; set; } = new List<CasualtyType>();

        /// <summary>
        /// BadlyHurt is never recorded, and every other casualty type is stored at most once, in
        /// order of first addition.
        /// </summary>
        public void AddCasualty(CasualtyType new_casualty)
        {
            if (new_casualty == CasualtyType.BadlyHurt)
                return;

            foreach (CasualtyType casualty in Casualties)
            {
                if (new_casualty == casualty)
                    return;
            }
            Casualties.Add(new_casualty);
        }

        /// <summary>
        /// Joins short labels with ", "; no casualties gives an empty string.
        /// </summary>
        public string GetCasualtiesString()
        {
            string casualties_str = "";
            foreach (CasualtyType casualty in Casualties)
            {
                if (casualties_str.Length > 0)
                    casualties_str += ", ";
                casualties_str += casualty.GetShortLabel();
            }
            return casualties_str;
        }
    }
}
