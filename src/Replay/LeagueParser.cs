/*
 * Reads league settings from the first <RowLeague> element of a replay XML document into
 * properties, and builds a League holding the trimmed name and a numeric id converted from the
 * lobby id. All parsing happens in the constructor, so the object is complete once built. Log and
 * VerboseLog only write the collected values through the logger given at construction.
 */
using BB2Replayer.Database;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using System;
using System.Xml;
using Json = Newtonsoft.Json.JsonConvert;
using System.Linq;
namespace BB2Replayer.Replay
{
    /// <summary>
    /// Each property keeps its initial value when the matching child element is absent, so partial
    /// league rows still parse.
    /// </summary>
    class LeagueParser
    {
        public League League { get; set; } = new League();
        public int FreshTeams { get; set; }
        public int Edition { get; set; }
        public int IdOwner { get; set; }
        /// <summary>
        /// These placeholder strings remain when the element is missing; the int properties stay 0
        /// in that case.
        /// </summary>
        public string EmailContacts { get; set; } = "no@email.given";
        public string Logo { get; set; } = "no_logo";
        public string Description { get; set; } = "no_description";
        public int Phase { get; set; }
        public string Websites { get; set; } = "no_websites";
        public string LobbyId { get; set; } = "no_id";
        public int NoRegisteredTeams { get; set; }
        public int Flags { get; set; }

        private Logger logger;
        public LeagueParser(XmlDocument doc, Logger _logger)
        {
            logger = _logger;
            // Checked before any parsing because Log and VerboseLog call the logger without
            // checking it again.
            if(logger == null)
            {
                throw new Exception("No valid logger given!");
            }
            XmlNodeList rowNodes = doc.GetElementsByTagName("RowLeague");
            if (rowNodes.Count < 1)
            {
                throw new Exception("LeagueParser: Could not find <RowLeague> tag in XML!");
            }
            // Only the first <RowLeague> is read; any later ones are ignored.
            XmlNode rowLeague = rowNodes[0];
            if (rowLeague["EmailContacts"] != null)
                EmailContacts = rowLeague["EmailContacts"].InnerText;
            // int.Parse throws on non-numeric or out-of-range text, and that exception leaves the
            // constructor unhandled.
            if (rowLeague["FreshTeams"] != null)
                FreshTeams = int.Parse(rowLeague["FreshTeams"].InnerText);
            if (rowLeague["Edition"] != null)
                Edition = int.Parse(rowLeague["Edition"].InnerText);
            if (rowLeague["IdOwner"] != null)
                IdOwner = int.Parse(rowLeague["IdOwner"].InnerText);
            if (rowLeague["Logo"] != null)
                Logo = rowLeague["Logo"].InnerText;
            // The lobby id sits one level deeper, in <Id><Value>; if either element is missing,
            // LobbyId stays "no_id".
            if (rowLeague["Id"] != null && rowLeague["Id"]["Value"] != null)
                LobbyId = rowLeague["Id"]["Value"].InnerText;
            if (rowLeague["Description"] != null)
                Description = rowLeague["Description"].InnerText;
            if (rowLeague["Phase"] != null)
                Phase = int.Parse(rowLeague["Phase"].InnerText);
            if (rowLeague["Websites"] != null)
                Websites = rowLeague["Websites"].InnerText;
            if (rowLeague["NoRegisteredTeams"] != null)
                NoRegisteredTeams = int.Parse(rowLeague["NoRegisteredTeams"].InnerText);
            if (rowLeague["Flags"] != null)
                Flags = int.Parse(rowLeague["Flags"].InnerText);
            if (rowLeague["Name"] != null)
                League.Name = rowLeague["Name"].InnerText.Trim();
            // Any exception thrown while converting LobbyId is caught and the id becomes -1, so a
            // league whose id cannot be converted still parses.
            try
            {
                League.Id = XmlUtils.GetRowId(LobbyId);
            }
            catch (Exception)
            {
                League.Id = -1;
            }
           
  }
    public void Log()
        {
            logger.Log("League name: " + League.Name, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }
        /// <summary>
        /// Writes the name line from Log, then one line each for description, registered-team
        /// count, edition, phase, owner and converted id.
        /// </summary>
        public void VerboseLog()
        {
            logger.Log("League name: " + League.Name, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" Description: " + Description, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" Leagues: " + NoRegisteredTeams, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" Edition: " + Edition, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" Phase: " + Phase, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" IdOwner: " + IdOwner, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" Id: " + League.Id, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }
    }
}
