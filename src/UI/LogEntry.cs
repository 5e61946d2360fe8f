namespace BB2Replayer.UI
{
    public enum LogEntryType
    {
        Normal,
        Header,
        Error,
        Bold
    }

    /// <summary>
    /// One line of the log. Id is the line's position in the log; FontWeight holds a FontWeight
    /// name such as "Bold", and ThemeCol names the theme colour the text is drawn in.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
        public string Timestamp { get; set; }
        public string Text { get; set; }
        public string FontWeight { get; set; }
        public ThemeColour ThemeCol { get; set; }
        public LogEntryType Type { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
