/*
 * Builds the text of a PHP script that renders a report, by appending PHP function calls to one
 * StringBuilder that GetReportString returns. A report opens with ReportHeader, which writes the
 * opening PHP tag, then gets tables and rows, and ends with ReportFooter, which writes
 * RenderReport and the closing tag. String arguments are escaped to fit inside double-quoted PHP
 * literals. The hall-of-fame methods share two counters: col places tables in groups of three, and
 * listindex counts rows in the current table.
 */
using System.Collections.Generic;
using System.Text;


namespace BB2Replayer.Database.ReportHelpers
{
    class ReportBuilder
    {
        /// <summary>
        /// Row count at which NewPlayerHoFRow and NewTeamHoFRow start returning true.
        /// </summary>
        private static int MaxTopListEntries { get; } = 4;
        private const int columns = 3;
        private StringBuilder strb = new StringBuilder();
        /// <summary>
        /// Rows written to the current hall-of-fame table; NewHoFTable resets it to 0.
        /// </summary>
        private int listindex = 0;
        /// <summary>
        /// Position, 0 to 2, of the next hall-of-fame table within its group of three.
        /// </summary>
        private int col = 0;


        public string GetReportString()
        {
            return strb.ToString();
        }


        public void ReportHeader(Database db, string type, string id, bool pageHeader = true)
        {
            strb.Append( "<?php\n" );
            strb.Append( "\n/* " + type + " report ID " + id + " */\n\n" );
            strb.Append( "DatabaseReportVersion( " + db.reportVersion + " );\n" );
            // Passing false leaves out the PageHeader call.
            if ( pageHeader )
            {
                strb.Append( "PageHeader(\"" + EscapePhpString( type ) + "\");\n\n" );
            }
        }


        public void ReportFooter()
        {
            strb.Append( "\nRenderReport();\n" );
            strb.Append( "?>\n" );
        }


        public void NewTable(string type = "")
        {
            strb.Append( "\nNewTable();\n" );
            // An empty type writes no SetTableType call.
            if ( type.Length > 0 )
            {
                strb.Append( "SetTableType(\"" + EscapePhpString( type ) + "\");\n" );
            }
        }


        public void SetSymmetrical()
        {
            strb.Append( "SetSymmetrical();\n" );
        }


        public void SetCellWidthGroup( int groupId )
        {
            strb.Append( "SetCellWidthGroup(" + groupId.ToString() + ");\n" );
        }


        public void SetTableCenterStart()
        {
            strb.Append( "SetTableCenterStart();\n" );
        }


        public void SetTableCenterEnd()
        {
            strb.Append( "SetTableCenterEnd();\n" );
        }


        /// <summary>
        /// Writes the style and id, then each extra argument as a quoted, escaped string,
        /// comma-separated; for example, args 1 and "a" give CustomCells( "1", "a" ).
        /// </summary>
        public void NewRow( string style , object id , params object[] args ) {
            bool first = true;

            strb.Append( "NewRow( \"" + EscapePhpString( style ) + "\" );\n" );    
            strb.Append( "RowId( \"" + EscapePhpString( id.ToString() ) + "\" );\n" );    
            strb.Append( "CustomCells( " );

            foreach ( object o in args )
            {
                string value = EscapePhpString( o.ToString() );

                if ( first )
                {
                    first = false;
                }  else {
                    strb.Append(", ");
                }
                strb.Append("\"" + value + "\"");
            }
            strb.Append(" );\n");
        }


        /// <summary>
        /// Integers are written as quoted strings inside a PHP array; for example, (0, 0, 2) gives
        /// ColumnAlignments( array( "0", "0", "2" ) ).
        /// </summary>
        public void ColumnAlignments( params int[] args)
        {
            bool first = true;

            strb.Append( "ColumnAlignments( array( " );
            foreach ( int o in args )
            {
                string value = o.ToString();

                if ( first )
                {
                    first = false;
                }  else {
                    strb.Append(", ");
                }
                strb.Append("\"" + value + "\"");
            }
            strb.Append(" ) );\n");
        }


        public void ColumnBolds( params int[] args)
        {
            bool first = true;

            strb.Append( "ColumnBolds( array( " );
            foreach ( int o in args )
            {
                string value = o.ToString();

                if ( first )
                {
                    first = false;
                }  else {
                    strb.Append(", ");
                }
                strb.Append("\"" + value + "\"");
            }
            strb.Append(" ) );\n");
        }


        public void NewHoFTable(string name, string owner, string merit)
        {
            listindex = 0;

            // Only the first table of each group of three gets table type NewRow.
            if ( ( col % columns ) == 0)
            {
                NewTable("NewRow");
            }  else {
                NewTable();
            }

            ColumnAlignments(0, 0, 2);
            // Tables at the same position in their group share a width group: 10, 11 or 12.
            SetCellWidthGroup( col + 10 );
            
            NewRow( "bold" , "ID",  name, owner, merit);

            // col cycles 0, 1, 2, 0, so every fourth table starts a new group.
            col++;
            col %= columns;
        }


        /// <summary>
        /// Writes one standing row, or a row of dashes when value is 0. It returns true once the
        /// table holds MaxTopListEntries rows, which is on the fourth call after NewHoFTable.
        /// </summary>
        public bool NewPlayerHoFRow( KeyValuePair<int, PlayerStanding> entry, int value)
        {
            bool limit = false;

            if ( value == 0 )
            {
                // A value of 0 writes dashes and never reaches GetValueString.
                NewRow( "normal" , "-",  "-", "-", "-");
            }  else {
                NewRow( "normal" , entry.Key, entry.Value.Name, entry.Value.Team, GetValueString(value, entry.Value.Played));
            }

            if ( ++listindex >= MaxTopListEntries )
            {
                limit = true;
            }

            return limit;
        }


        public bool NewTeamHoFRow( KeyValuePair<int, TeamStanding> entry, int value)
        {
            bool limit = false;

            if ( value == 0 )
            {
                NewRow( "normal" , "-",  "-", "-", "-");
            }  else {
                NewRow( "normal" , entry.Key, entry.Value.Team, entry.Value.Coach, GetValueString(value, entry.Value.Played));
            }

            if ( ++listindex >= MaxTopListEntries )
            {
                limit = true;
            }

            return limit;
        }


        /// <summary>
        /// Backslashes are doubled first, so the backslashes added before quotes and dollar signs
        /// are not doubled again. Escaping $ stops PHP from reading variables inside double-quoted
        /// strings. A null input is returned unchanged.
        /// </summary>
        private static string EscapePhpString(string s)
        {
            if ( s == null )
            {
                return s;
            }
            return s.Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ).Replace( "$", "\\$" );
        }


        /// <summary>
        /// Writes the average per game in parentheses, then the total. For example, total 250 and
        /// played 2 give "(125) 250", and total 15 and played 4 give "(3.75) 15". When played is 0,
        /// decimal.Divide throws DivideByZeroException.
        /// </summary>
        private string GetValueString(int total, int played)
        {
            decimal divided = decimal.Divide(total, played);
            string res = "";

            res += "(";

            // Averages above 100 are rounded to whole numbers; all others get two decimals.
            if (divided > 100)
            {
                res += string.Format("{0:0}", divided);
            }  else {
                res += string.Format("{0:0.00}", divided);
            }

            res += ") ";
            res += total;

            return res;
        }
    }
}
