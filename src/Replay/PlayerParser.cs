/*
 * Holds one player's identity within a match plus sparse histories of board positions and
 * statuses, keyed by event id. Entries exist only for the event ids passed to the Add methods.
 * GetPosition and GetStatus answer for any event by scanning back to the nearest recorded event,
 * after seeding event 0 with (-1,-1) or Standing so the scan always finds something. The logging
 * methods print details from the Player's last PlayerMatch in three levels of detail.
 */
using System;
using System.Collections.Generic;
using BB2Replayer.Utils;
using BB2Replayer.Database;
using BB2Replayer.Database.ContentPlayer;
using BB2Replayer.UI;

namespace BB2Replayer.Replay
{
    public class PlayerParser
    {
        /// <summary>
        /// The id MatchParser.GetPlayerParser matches against when resolving players.
        /// </summary>
        public int MatchPlayerId { get; set; }
        public string LobbyId { get; set; } = "";
        public Player Player { get; set; } = new Player();
        public int TeamId { get; set; } = -1;
        /// <summary>
        /// Event id to position; a second write for the same event replaces the first.
        /// </summary>
        Dictionary<int, PositionEntry> positions = new Dictionary<int, PositionEntry>();
        /// <summary>
        /// Event id to status, filled and queried the same way as positions.
        /// </summary>
        Dictionary<int, PlayerStatus> statuses = new Dictionary<int, PlayerStatus>();
        public PlayerParser()
        {

        }

        public void AddPositionEvent(int eventId, Vec2i pos)
        {
            AddPositionEvent(eventId, pos.X, pos.Y);
        }
        public void AddPositionEvent(int eventId, int _x, int _y)
        {
            // Overwrites any entry already stored for eventId.
            positions[eventId] = new PositionEntry(eventId, _x, _y);
        }
        /// <summary>
        /// Walks back from eventId to the nearest recorded event. For example, with entries at 3
        /// and 7, GetPosition(5) checks 5 and 4 and returns event 3's position, while
        /// GetPosition(2) reaches the seeded (-1,-1) at 0. Cost grows with the gap to the nearest
        /// entry.
        /// </summary>
        public Vec2i GetPosition(int eventId)
        {
            if (eventId < 0)
            {
                throw new Exception("Invalid eventId " + eventId + " passed to PlayerParser.GetPosition()");
            }
            // Seeding changes the dictionary on the first query; a later AddPositionEvent at event
            // 0 replaces the seed.
            if (!positions.ContainsKey(0))
            {
                positions[0] = new PositionEntry(0, -1, -1);
            }
            for(int i = eventId; i >= 0; i--)
            {
                if(positions.ContainsKey(i))
                {
                    return positions[i].Pos;
                }
            }
            // Not reached while eventId is non-negative, because key 0 is present by this point.
            throw new Exception("Internal logic error in PlayerParser.GetPosition()");
        }

        public void AddStatusEvent(int eventId, PlayerStatus status)
        {
            statuses[eventId] = status;
        }
        /// <summary>
        /// Same backward scan as GetPosition; events before the first recorded status report
        /// Standing.
        /// </summary>
        public PlayerStatus GetStatus(int eventId)
        {
            if(eventId<0)
            {
                throw new Exception("Invalid eventId " + eventId + " passed to PlayerParser.GetPosition()");
            }
            if(!statuses.ContainsKey(0))
            {
                // Players with no status recorded at or before the queried event count as
                // standing.
                statuses[0] = PlayerStatus.Standing;
            }
            for(int i = eventId; i>=0; i--)
            {
                if(statuses.ContainsKey(i))
                {
                    return statuses[i];
                }
            }
            throw new Exception("Internal logic error in PlayerParser.GetPosition()");
        }
        /// <summary>
        /// Writes a compact entry: the match id padded to two digits (7 becomes "07"), name and
        /// type, end-of-match stats, skills and casualties only when there are any, and then a
        /// blank line.
        /// </summary>
        public void Log(Logger logger)
        {
            var pm = Player.GetLastPlayerMatch();
            logger.Log(MatchPlayerId.ToString("D2") + ": " + Player.Name + " (" + Player.Type.GetLabel() + "). ", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("MA" + pm.StatsEnd.MA + " ST" + pm.StatsEnd.ST + " AG" + pm.StatsEnd.AG + " AV" + pm.StatsEnd.AV + ". ", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            if(pm.Skills.Count > 0)
            {
                logger.Log(pm.GetSkillsString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }
            if (pm.StatsEnd.Casualties.Count > 0)
            {
                logger.Log(pm.StatsEnd.GetCasualtiesString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }
            logger.Log("\n", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }
        /// <summary>
        /// Like Log but without padding, indented, and with type, match id, roster number and lobby
        /// id added at the end.
        /// </summary>
        public void LongLog(Logger logger)
        {
            var pm = Player.GetLastPlayerMatch();
            logger.Log(Player.Name + " (" + Player.Type.GetLabel() + ")", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" MA" + pm.StatsEnd.MA + " ST" + pm.StatsEnd.ST + " AG" + pm.StatsEnd.AG + " AV" + pm.StatsEnd.AV, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            if (pm.Skills.Count > 0)
            {
                logger.Log(" " + pm.GetSkillsString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }
            if (pm.StatsEnd.Casualties.Count > 0)
            {
                logger.Log(pm.StatsEnd.GetCasualtiesString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }
            logger.Log(" Types: " + Player.Type.GetLabel() + ", MatchId: " + MatchPlayerId + ", Number: " + Player.RosterNr, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" LobbyId: " + LobbyId, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }
        /// <summary>
        /// Prints identity and skills, then the start and end stats of the last PlayerMatch side by
        /// side; injury lines are written even when empty, unlike the other two log methods.
        /// </summary>
        public void LogBeforeAfter(Logger logger)
        {
            var pm = Player.GetLastPlayerMatch();
            logger.Log(Player.Name + " (" + Player.Type.GetLabel() + ")", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" MatchId: " + MatchPlayerId + ", Number: " + Player.RosterNr, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" LobbyId: " + LobbyId, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            if (pm.Skills.Count > 0)
            {
                logger.Log(" " + pm.GetSkillsString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            }
            logger.Log(" [Before]", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("  MA" + pm.StatsStart.MA + " ST" + pm.StatsStart.ST + " AG" + pm.StatsStart.AG + " AV" + pm.StatsStart.AV, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("  SPP: " + pm.StatsStart.SPP + ", Level:" + pm.StatsStart.Level, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("  Injuries: " + pm.StatsStart.GetCasualtiesString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" [After]", LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("  MA" + pm.StatsEnd.MA + " ST" + pm.StatsEnd.ST + " AG" + pm.StatsEnd.AG + " AV" + pm.StatsEnd.AV, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("  SPP: " + pm.StatsEnd.SPP + ", Level:" + pm.StatsEnd.Level, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log("  Injuries: " + pm.StatsEnd.GetCasualtiesString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }
    }
}
