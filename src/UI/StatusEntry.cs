/*
 * Pairs a status text with a Busy or Ready kind and has no behaviour of its own.
 */
namespace BB2Replayer.UI
{
    public enum StatusEntryType
    {
        Busy,
        Ready
    }

    public class StatusEntry
    {
        public string Text { get; set; }
        public StatusEntryType Type { get; set; }
    }
}
