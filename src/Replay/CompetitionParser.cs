/*
 * Reads the first RowCompetition element of an XML document into flat properties and into a
 * Competition and Round object, then writes a short or verbose summary to a logger. The
 * constructor does all of the parsing, so Log and VerboseLog only read values that already exist.
 * When a child element is missing, its property keeps its default: "no_id" for string ids and zero
 * for numbers.
 */
using System;
using System.Xml;
using BB2Replayer.Utils;
using BB2Replayer.UI;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentLeague.ContentCompetition;

namespace BB2Replayer.Replay
{
    public class CompetitionParser
    {
        /// <summary>
        /// Competition and Round are created here, so the constructor can set Name, Id and Round.Id
        /// without first checking for null.
        /// </summary>
        public Competition      Competition         { get; set; } = new Competition();
        public Round            Round               { get; set; } = new Round();
        public int              IdOwner             { get; set; }
        /// <summary>
        /// "no_id" marks an id that the XML did not supply; LobbyId keeps it when Id/Value is
        /// absent.
        /// </summary>
        public string           IdPreviousEdition   { get; set; } = "no_id";
        public string           LobbyId             { get; set; } = "no_id";
        public int              LeaguePhase         { get; set; }
        public string           IdLeague            { get; set; } = "no_id";
        public int              PrematchEvents      { get; set; }
        public int              IdCompetitionTypes  { get; set; }
        public int              RegistrationMode    { get; set; }
        public int              NbRounds            { get; set; }
        public int              NbTeamsMax          { get; set; }
        public int              CompetitionStatus   { get; set; }
        public int              LeagueEdition       { get; set; }
        public int              NbRegisteredTeams   { get; set; }
        public int              AcceptTicketRequest { get; set; }
        public int              TurnDuration        { get; set; }



        /// <summary>
        /// Only the first RowCompetition is read, and any later ones are ignored. The indexer
        /// node["X"] returns the first child element named X, or null when there is none. int.Parse
        /// throws on empty or non-numeric text, and nothing here catches that, so construction
        /// fails.
        /// </summary>
        public CompetitionParser(XmlDocument doc)
        {
            XmlNodeList listCompetitionTag = doc.GetElementsByTagName("RowCompetition");
            if (listCompetitionTag.Count < 1)
            {
                throw new Exception("Could not find <RowCompetition> tag in XML!");
            }
            XmlElement node = (XmlElement)listCompetitionTag[0];

            // Id-type fields hold their text in a nested Value child, while numeric fields are
            // read from the element's own InnerText.
            if (node["IdPreviousEdition"] != null &&
                 node["IdPreviousEdition"]["Value"] != null)
            {
                IdPreviousEdition = node["IdPreviousEdition"]["Value"].InnerText;
            }
            if (node["IdOwner"] != null) IdOwner = int.Parse(node["IdOwner"].InnerText);

            if (node["Id"] != null &&
                node["Id"]["Value"] != null)
            {
                LobbyId = node["Id"]["Value"].InnerText;
            }
            if (node["LeaguePhase"] != null) LeaguePhase = int.Parse(node["LeaguePhase"].InnerText);
            if (node["IdLeague"] != null && node["IdLeague"]["Value"] != null)
            {
                IdLeague = node["IdLeague"]["Value"].InnerText;
            }
            if (node["PrematchEvents"] != null) PrematchEvents = int.Parse(node["PrematchEvents"].InnerText);
            if (node["IdCompetitionTypes"] != null) IdCompetitionTypes = int.Parse(node["IdCompetitionTypes"].InnerText);
            if (node["RegistrationMode"] != null) RegistrationMode = int.Parse(node["RegistrationMode"].InnerText);
            if (node["NbRounds"] != null) NbRounds = int.Parse(node["NbRounds"].InnerText);
            if (node["NbTeamsMax"] != null) NbTeamsMax = int.Parse(node["NbTeamsMax"].InnerText);
            if (node["CompetitionStatus"] != null) CompetitionStatus = int.Parse(node["CompetitionStatus"].InnerText);
            if (node["LeagueEdition"] != null) LeagueEdition = int.Parse(node["LeagueEdition"].InnerText);
            if (node["NbRegisteredTeams"] != null) NbRegisteredTeams = int.Parse(node["NbRegisteredTeams"].InnerText);
            if (node["AcceptTicketRequest"] != null) AcceptTicketRequest = int.Parse(node["AcceptTicketRequest"].InnerText);
            if (node["TurnDuration"] != null) TurnDuration = int.Parse(node["TurnDuration"].InnerText);

                //get the id of the current round
            if (node["CurrentRound"] != null) Round.Id = int.Parse(node["CurrentRound"].InnerText);
            // Trimming removes surrounding whitespace, so "  Cup  " is stored as "Cup".
            if (node["Name"] != null) Competition.Name = node["Name"].InnerText.Trim();

            // Only the id conversion is guarded: if GetRowId throws for any reason, including a
            // LobbyId left as "no_id", Competition.Id becomes 0, so 0 means no usable id.
            try
            {//The Id might be "no_id", because only saved lobbies have valid ids
                Competition.Id = XmlUtils.GetRowId(LobbyId);
            } catch {
                Competition.Id = 0;
            }
        }
        
        public void Log(Logger logger)
        {
            logger.Log("Competition name: " + Competition.Name, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }

        /// <summary>
        /// Repeats the name line from Log and adds indented Id, IdLeague and IdOwner lines;
        /// IdLeague prints as "no_id" when the XML lacked it.
        /// </summary>
        public void VerboseLog(Logger logger)
        {
            logger.Log("Competition name: " + Competition.Name, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" Id: " + Competition.Id.ToString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" IdLeague: " + IdLeague, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
            logger.Log(" IdOwner: " + IdOwner.ToString(), LogEntryType.Normal, "Normal", ThemeColour.Foreground);
        }
    }
}
