/*
 * Holds a league's id, name and competitions keyed by competition id. Match.GetCompetition indexes
 * this dictionary, so an absent id throws KeyNotFoundException.
 */
using BB2Replayer.Database.ContentLeague;
using MessagePack;
using System;
using System.Collections.Generic;
namespace BB2Replayer.Database
{
    [Serializable]
    [MessagePackObject(false)]
    public class League
    {
        [Key(0)]
        public int           Id { get; set; }
        [Key(1)]
        public string  Name { get; set; } = "No_name";
        [Key(2)]
        public Dictionary< int, Competition > Competitions { get; set; } = new Dictionary< int, Competition >();
    }
}
