/*
 * Keeps the ball's position and the player holding it as sparse entries keyed by event id, written
 * only at events where they change. Each lookup walks back from the requested id to the nearest
 * recorded entry, so any event id yields the state in force at that point.
 */
using BB2Replayer.Utils;
using System;
using System.Collections.Generic;

namespace BB2Replayer.Replay
{
    public class BallPossessionEvent
    {
        public BallPossessionEvent(int _eventId, PlayerParser _player)
        {
            EventId = _eventId;
            Player = _player;
        }

        public int EventId { get; set; }
        public PlayerParser Player { get; set; }
    }
    public class Ball
    {
        private Dictionary<int, BallPossessionEvent> possessions = new Dictionary<int, BallPossessionEvent>();
        private Dictionary<int, PositionEntry> positions = new Dictionary<int, PositionEntry>();
        public void AddPositionEvent(int eventId, Vec2i pos)
        {
            AddPositionEvent(eventId, pos.X, pos.Y);
        }
        public void AddPositionEvent(int eventId, int _x, int _y)
        {
            // Indexer assignment, so a second entry for the same event id replaces the first
            // instead of throwing.
            positions[eventId] = new PositionEntry(eventId, _x, _y);
        }
        public Vec2i GetPosition(int eventId)
        {
            if (eventId < 0)
            {
                throw new Exception("Invalid eventId " + eventId + " passed to Ball.GetPosition()");
            }
            // Seeding event 0 with (-1, -1) gives the backward walk a floor, so a query before the
            // first recorded position returns (-1, -1); a later AddPositionEvent at 0 replaces the
            // seed.
            if (!positions.ContainsKey(0))
            {
                positions[0] = new PositionEntry(0, -1, -1);
            }
            // Example: with entries at 0, 3 and 10, GetPosition(7) probes 7, 6, 5 and 4, then
            // returns the entry at 3; the cost grows with the gap back to the previous entry.
            for (int i = eventId; i >= 0; i--)
            {
                if (positions.ContainsKey(i))
                {
                    return positions[i].Pos;
                }
            }
            throw new Exception("Internal logic error in Ball.GetPosition()");
        }
        public void AddPossessionEvent(int eventId, PlayerParser player)
        {
            possessions[eventId] = new BallPossessionEvent(eventId, player);
        }
        public PlayerParser GetPossession(int eventId)
        {
            if (eventId < 0)
            {
                throw new Exception("Invalid eventId " + eventId + " passed to Ball.GetPossession()");
            }
            if (!possessions.ContainsKey(0))
            {
                // Same floor as for positions: before any possession is recorded, the result is
                // null.
                possessions[0] = new BallPossessionEvent(0, null);
            }
            for (int i = eventId; i >= 0; i--)
            {
                if (possessions.ContainsKey(i))
                {
                    return possessions[i].Player;
                }
            }
            throw new Exception("Internal logic error in Ball.GetPossession()");
        }
    }
}
