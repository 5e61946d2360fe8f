/*
 * Loads replay data into an XmlDocument from a zip archive, a plain XML file or a string, and
 * reads fixed values out of it by XPath or by tag name. Those values are the match id, the client
 * version, the finish time, the completion status, and a League/Competition/Round path.
 * GetReplayPath relies on GetRowId to pull the numeric part out of id strings. ParseIntsFromString
 * separately turns a parenthesised, comma-separated list into integers and logs the parts it
 * cannot convert. Most readers fail with an exception when the node they expect is absent, rather
 * than returning a default.
 */
using BB2Replayer.Database.Types;
using BB2Replayer.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.XPath;

namespace BB2Replayer.Utils
{
    class XmlUtils
    {
        /// <summary>
        /// Path.GetExtension returns the extension with its dot, and the match is case-sensitive,
        /// so ".BBRZ" takes the default branch. That branch first tries to open the file as a zip,
        /// and any exception there makes it fall back to loading plain XML.
        /// </summary>
        public static XmlDocument GetXmlDocFromFile(string filename)
        {
            XmlDocument doc;
            string extension = Path.GetExtension(filename);
            switch(extension)
            {
                case ".bbrz": doc = GetXmlDocFromBbrz(filename); break;
                case ".xml": doc = GetXmlDocFromXmlFile(filename); break;
                case ".bbr": doc = GetXmlDocFromXmlFile(filename); break;
                default:
                    try
                    {
                        doc = GetXmlDocFromBbrz(filename);
                    }
                    catch
                    {
                        doc = GetXmlDocFromXmlFile(filename);
                    }
                    break;
            }
            return doc;
        }

        private static XmlDocument GetXmlDocFromXmlFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Load(filename);
            return doc;
        }

        private static XmlDocument GetXmlDocFromBbrz(string filename)
        {
            // The DTD is parsed inline, but the null resolver stops external parts from loading.
            // Comments, processing instructions and whitespace-only text are dropped, so later
            // tree walks see no whitespace text nodes.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse,
                XmlResolver = null,
                Async = true,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
                IgnoreWhitespace = true,
                ValidationType = ValidationType.None
            };
            XmlDocument doc = new XmlDocument();
            using (ZipArchive archive = ZipFile.OpenRead(filename))
            {
                // Only the first entry is read; the break below stops the loop. An archive with no
                // entries returns an empty document with no root element.
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // There is only 1 entry in this file
                    XmlReader reader = XmlReader.Create(entry.Open(), settings);
                    doc.Load(reader);
                    reader.Close();
                    break;
                }
            }

            return doc;
        }

        public static XmlDocument GetXmlDocFromString(string xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse,
                XmlResolver = null,
                ConformanceLevel = ConformanceLevel.Fragment
            };
            XmlDocument xmlDoc = new XmlDocument();
            // Uses the same DTD and resolver settings as the file loaders, with the reader set to
            // fragment conformance rather than full-document conformance.
            XmlReader reader = XmlReader.Create(new StringReader(xml), settings);
            xmlDoc.Load(reader);
            reader.Close();
            return xmlDoc;
        }

        /// <summary>
        /// Appends a bracketed text tree to xmlString, indenting two spaces per level. Attributes
        /// are not printed. For example, &lt;A&gt;&lt;B&gt;5&lt;/B&gt;&lt;C/&gt;&lt;/A&gt; at level
        /// 0 appends "[A]\n  [B]5[/B]\n  [C/]\n[/A]\n".
        /// </summary>
        public static void GetXmlTreeString(ref string xmlString, XmlNode node, int level = 0)
        {
            if (node.HasChildNodes)
            {
                for (int stack = 0; stack < level; ++stack)
                {
                    xmlString += "  ";
                }
                // An element whose only child is text is printed on one line, with the text
                // between its open and close tags.
                if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Name == "#text")
                {
                    xmlString += "[" + node.Name + "]";
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        GetXmlTreeString(ref xmlString, childNode, level + 1);
                    }
                    xmlString += "[/" + node.Name + "]\n";
                }
                else
                {
                    xmlString += "[" + node.Name + "]\n";
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        GetXmlTreeString(ref xmlString, childNode, level + 1);
                    }
                    for (int stack = 0; stack < level; ++stack)
                    {
                        xmlString += "  ";
                    }
                    xmlString += "[/" + node.Name + "]\n";
                }

            }
            else
            {
                // Text nodes append their raw text with no indent or newline, so they continue the
                // line of the enclosing tag.
                if (node.Name == "#text")
                {
                    xmlString += node.InnerText;
                }
                else
                {
                    for (int stack = 0; stack < level; ++stack)
                    {
                        xmlString += "  ";
                    }
                    xmlString += "[" + node.Name + "/]\n";
                }
            }
        }

        /// <summary>
        /// Indents with tabs and writes the XML declaration. CloseOutput makes writer.Close also
        /// close the file.
        /// </summary>
        public static void ExportXmlDoc(XmlDocument doc, string filename)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "\t",
                NewLineOnAttributes = false,
                OmitXmlDeclaration = false,
                Async = false,
                CloseOutput = true
            };

            XmlWriter writer = XmlWriter.Create(filename, settings);
            doc.WriteTo(writer);
            writer.Close();
        }

        /// <summary>
        /// Returns the integer between the first ':' and the first '-'; for example, "X:42-Y" gives
        /// 42. With no ':' it returns -1, and with a ':' but no '-' it throws. Non-numeric text
        /// between them makes Int32.Parse throw.
        /// </summary>
        public static int GetRowId(string str)
        {
            int startIndex = str.IndexOf(':');
            if (startIndex < 0)
            {
                return -1;
            }
            int endIndex = str.IndexOf('-');
            if (endIndex < 0)
            {
                throw new Exception("Couldn't find last instance of paranthesis in string, something's up! instring was " + str);
            }

            return Int32.Parse(str.Substring(startIndex + 1, endIndex - startIndex - 1));
        }

        /// <summary>
        /// Reads the first matching GameInfos Id and keeps only the text after its last dash; for
        /// example, "a-b-c1" gives "c1", and text without a dash is returned whole. A missing node
        /// causes a NullReferenceException.
        /// </summary>
        public static string GetMatchId(XmlDocument doc)
        {
            string selectorString = "/Replay/ReplayStep/GameInfos/Id";
            string matchGuid = doc.CreateNavigator().SelectSingleNode(selectorString).InnerXml;
            int dashPosition = matchGuid.LastIndexOf('-');
            if (dashPosition >= 0)
            {
                // Keep only the part after the last dash
                matchGuid = matchGuid.Substring(dashPosition + 1);
            }
            return matchGuid;
        }

        public static string GetClientVersion(XmlDocument doc)
        {
            string selectorString = "/Replay/ClientVersion";
            return doc.CreateNavigator().SelectSingleNode(selectorString).InnerXml;
        }

        public static DateTime GetFinished(XmlDocument doc)
        {
            string selectorString = "/Replay/ReplayStep/RulesEventGameFinished/MatchResult/Row/Finished";
            // DateTime.Parse reads the text using the current culture's date format.
            return DateTime.Parse(doc.CreateNavigator().SelectSingleNode(selectorString).InnerXml);
        }

        /// <summary>
        /// A missing node counts as 0, which is then checked like any parsed value. A number that
        /// is not defined in CompletionStatus throws, so the initial Completed value is either
        /// overwritten or never returned.
        /// </summary>
        public static CompletionStatus GetCompletionStatus(XmlDocument doc)
        {
            CompletionStatus status = CompletionStatus.Completed;
            int completionStatusInt = 0;
            string selectorString = "/Replay/ReplayStep/RulesEventGameFinished/MatchResult/CompletionStatus";
            XPathNavigator node = doc.CreateNavigator().SelectSingleNode(selectorString);
            if(node != null)
            {
                completionStatusInt = Int32.Parse(node.InnerXml);
            }
            if(Enum.IsDefined(typeof(CompletionStatus), completionStatusInt))
            {
                status = (CompletionStatus)completionStatusInt;
            }
            else
            {
                throw new Exception("Unexpected CompletionStatus " + completionStatusInt);
            }
            return status;
        }

        /// <summary>
        /// Builds the path from the first RowLeague and the first RowCompetition anywhere in the
        /// document. For example, league id "x:3-a", competition id "y:7-b" and CurrentRound 2 give
        /// "League3/Competition7/Round2". It throws when the league id is absent or contains
        /// "LOCAL-StoreName". An id without ':' makes GetRowId return -1, which produces segments
        /// such as "League-1".
        /// </summary>
        public static string GetReplayPath(XmlDocument doc)
        {
            XmlNodeList nl = doc.GetElementsByTagName("RowLeague");
            if (nl.Count < 1)
            {
                throw new Exception("No RowLeague entries");
            }
            string replayPath;
            XmlNode node = nl[0];
            if (node["Id"] == null)
            {
                throw new Exception("Not part of a league");
            }
            if (node["Id"]["Value"] == null)
            {
                throw new Exception("Not part of a league");
            }
            string leagueID = node["Id"]["Value"].InnerText;
            if(leagueID.Contains("LOCAL-StoreName"))
            {
                throw new Exception("Local game");
            }
            replayPath = "League" + XmlUtils.GetRowId(leagueID);

            nl = doc.GetElementsByTagName("RowCompetition");
            if (nl.Count < 1)
            {
                throw new Exception("No RowCompetition entries");
            }
            node = nl[0];
            if(node["Id"] == null)
            {
                throw new Exception("RowCompetition does not contain Id tag");
            }
            if(node["Id"]["Value"] == null)
            {
                throw new Exception("RowCompetition Id does not contain Value");
            }
            string competitionID = node["Id"]["Value"].InnerText;
            replayPath += "/Competition" + XmlUtils.GetRowId(competitionID);

            // The round segment is optional and is left off when the competition has no
            // CurrentRound element.
            if(node["CurrentRound"] != null)
            {
                replayPath += "/Round" + node["CurrentRound"].InnerText;
            }

            return replayPath;
        }

        /// <summary>
        /// Parses the comma-separated integers between the first '(' and the last ')'. For example,
        /// "(1,2,x,4)" gives [1, 2, 4] and logs an error for "x". An empty part ends parsing, so
        /// "(1,,3)" gives [1]. "()" or input without parentheses gives an empty list. Int32.Parse
        /// accepts surrounding spaces, so "(1, 2)" gives [1, 2].
        /// </summary>
        public static List<int> ParseIntsFromString(Logger logger, string instring)
        {
            List<int> vals = new List<int>();
            int start = instring.IndexOf('(');
            if (start < 0)
            {
                return vals;
            }
            int end = instring.LastIndexOf(')');
            if (end < 0)
            {
                return vals;
            }
            int offset = start;
            // The loop cap means at most 25 values are returned, however long the list is.
            for (int i = 0; i < 25; ++i)
            {
                int comma = instring.IndexOf(',', offset + 1);
                if (comma < 0)
                {
                    // With no further comma, the last element runs up to the closing parenthesis.
                    comma = end;
                }
                int substrSize = comma - offset - 1;
                if (substrSize <= 0)
                {
                    break;
                }

                string formattedSubstring = instring.Substring(offset + 1, substrSize);
                try
                {
                    vals.Add(Int32.Parse(formattedSubstring));
                }
                catch (Exception e)
                {
                    logger.Error("Could not convert string '" + formattedSubstring + "' of length " + substrSize + " to int: " + e.Message);
                }
                offset = comma;
                // Reaching the closing parenthesis means the last element has been consumed.
                if (comma == end)
                {
                    break;
                }
            }
            return vals;
        }
    }
}
