/*
 * Stores the ids of a round's matches and resolves them through the application's DatabaseManager.
 * GetMatches keeps one match per match name, chosen by completion status and finish time. It then
 * drops any match whose admin result is Deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using BB2Replayer.Database.Types;

namespace BB2Replayer.Database.ContentLeague.ContentCompetition
{
    [Serializable]
    [MessagePackObject(false)]
    public class Round
    {
        [Key(0)]
        public int Id { get; set; }
        [Key(1)]
        public HashSet<string> MatchIds { get; set; } = new HashSet< string >();
        
        /// <summary>
        /// When two ids resolve to the same match name, the first branch decides which one stays.
        /// Example: a stored normal match finished at 10:00 and a new normal one at 11:00 leaves
        /// the new one. If the new one is AdminResult instead, the stored one is kept.
        /// </summary>
        public HashSet<Match> GetMatches()
        {
            App app = (App)System.Windows.Application.Current;
            Dictionary<string, Match> team_match = new Dictionary<string, Match>();
            foreach (string match_id in MatchIds)
            {
                Match match     = app.DatabaseManager.GetMatchFromId(match_id);
                string match_name = match.Name;
                Match prev_match = team_match.ContainsKey(match_name) ? team_match[match_name] : null;
                if (prev_match != null)
                {
                    // A stored non-admin match is never replaced by an AdminResult one. A stored
                    // AdminResult match is always replaced by a non-admin one. Otherwise the later
                    // or equal Finished time wins.
                    if (!(prev_match.CompletionStatus != CompletionStatus.AdminResult && match.CompletionStatus == CompletionStatus.AdminResult))
                    {
                        if (prev_match.CompletionStatus == CompletionStatus.AdminResult && match.CompletionStatus != CompletionStatus.AdminResult)
                        {
                            team_match[match_name] = match;
                        }
                        else if ( match.Finished >= prev_match.Finished ) 
                        {
                            team_match[match_name] = match;
                        }
                    }
                }
                else
                {
                    team_match[match_name] = match;
                }
            }
            // Deleted matches are removed only after the pick, so a Deleted winner removes that
            // name entirely rather than falling back to an earlier match.
            return team_match.Select(kvp => kvp.Value).Where(m => m.AdminResult != AdminResults.Deleted).ToHashSet<Match>();
        }
    }
}
