/*
 * Builds the timeline of one match from its replay XML by running an event parser and then a luck
 * parser in the constructor; afterwards entries are read by index. The event parser gets the
 * shared Ball and MatchState, so once construction returns they hold per-event state alongside the
 * Events list. The luck parser gets the same Events collection together with LuckEvents.
 */
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.UI;
using System.Collections.ObjectModel;
using System.Xml;

namespace BB2Replayer.Replay
{
    public class EventLog
    {
        public ObservableCollection<EventEntries.EventEntry> Events { get; private set; } = new ObservableCollection<EventEntries.EventEntry>();
        public ObservableCollection<EventEntries.LuckEvent> LuckEvents { get; private set; } = new ObservableCollection<EventEntries.LuckEvent>();
        public MatchState MatchState { get; private set; }
        private Logger logger;
        private MatchParser match;
        private EventParser eventParser;
        private LuckParser luckParser;

        public Ball ball;

        public EventLog(XmlDocument doc, MatchParser _match)
        {
            match = _match;
            logger = match.Logger;

            ball = new Ball();
            MatchState = new MatchState();

            logger.Log("Parsing event log for " + match.GetMatchHeaderString());
            eventParser = new EventParser(doc, Events, match, MatchState, ball);

            logger.Log("Parsing luck events for " + match.GetMatchHeaderString());
            luckParser = new LuckParser(doc, logger, Events, LuckEvents, match);
        }
        /// <summary>
        /// Returns null for an id at or past the end; a negative id passes the check and the
        /// collection indexer throws.
        /// </summary>
        public EventEntry GetEvent(int EventId)
        {
            if (Events.Count > EventId)
            {
                return Events[EventId];
            }
            return null;
        }
        public LuckEvent GetLuckEvent(int LuckEventId)
        {
            if (LuckEvents.Count > LuckEventId)
            {
                return LuckEvents[LuckEventId];
            }
            return null;
        }
        /// <summary>
        /// Indexes by event id, not luck id, and returns the LuckEvent attached to that event.
        /// </summary>
        public LuckEvent GetLuckEventFromEventId(int EventId)
        {
            if (Events.Count > EventId)
            {
                return Events[EventId].LuckEvent;
            }
            return null;
        }
    }
}
