/*
 * Holds one team's league-table row: its name, coach and race, its results, its touchdowns and
 * points, and its match statistics. The numbers are filled in from outside the class. CompareTo
 * gives the overall table order, using points, then touchdown difference, then TDA, then games
 * played. Each Compare method for a single statistic goes through CompareInt, so every
 * per-statistic order puts the higher value first and then the team with fewer games played.
 */
using BB2Replayer.LoadFiles;
using System.Windows;

namespace BB2Replayer.Database.ReportHelpers {
    public class TeamStanding {
        /// <summary>
        /// Only the name is set here. Every counter starts at 0 and TeamInstance stays null until a
        /// caller assigns it.
        /// </summary>
        public TeamStanding(string _team) {
            Team = _team;
        }

        public Team TeamInstance { get; set; }
        public int Rank { get; set; }//Pozycja w tabeli
        public string Team { get; set; }//Nazwa drużyny
        public string Coach { get; set; }//Trener drużyny
        public string Race { get; set; }//Rasa drużyny
        public int Played { get; set; }//Liczba meczy
        public int Wins { get; set; } //Liczba wygranych meczy
        public int Draws { get; set; }//Liczba zremisowanych meczy
        public int Losses { get; set; }//Liczba przegranych meczy 
        public int TDF { get; set; } //Touch downs for - liczba strzelonych przyłożeń
        public int TDA { get; set; }//Touch downs against - liczba straconych przyłożeń
        public int TDiff { get; set; }//Touch downs diff = TDF - TDA[ranking]

        public int Points { get; set; }//Liczba punktów ogólna do zsumowania
            
        //Statystyki drużyny
        public int InflictedTackles { get; set; }//Tackle forced
        public int SustainedTackles { get; set; }//Tackle taken
        public int InflictedInjuries { get; set; }//Injury forced
        public int SustainedInjuries { get; set; }//Injury taken
        public int InflictedKO { get; set; }//KO forced
        public int SustainedKO { get; set; }//KO taken
        public int InflictedCasualties { get; set; }//CAS forced
        public int SustainedCasualties { get; set; }//CAS taken
        public int Kills { get; set; }//Kill forced
        public int Deaths { get; set; }//Kill taken
        public int MetersRunning { get; set; }//Metry biegnięte
        public int MetersPassing { get; set; }//Metry podawane
        public int Passes { get; set; }//Udane podania
        public int Catches { get; set; }//Udane przechwyty
        public int Interceptions { get; set; }//Udane przejęcia piłki
        public int Expulsions { get; set; }//Sędziowskie wykluczenia
        public int Possession { get; set; }//Posiadanie piłki w meczu
        public int CashEarned { get; set; }//Zarobiona gotówka

        /// <summary>
        /// Returns -1 when this team ranks above other, 1 when below, and 0 when all four keys are
        /// equal. For example, with Points 10 and 10 and TDiff 4 and 2, the points tie and the call
        /// returns -1 at the TDiff step.
        /// </summary>
        public int CompareTo(TeamStanding other) {
            //higher points goes up
            if (this.Points > other.Points) {
                return -1;
            } else if (this.Points < other.Points) {
                return 1;
            }
            //higher TD diff goes up
            if (this.TDiff > other.TDiff) {
                return -1;
            } else if (this.TDiff < other.TDiff) {
                return 1;
            }
            //higher TDA goes up
            if (this.TDA > other.TDA) {
                return -1;
            } else if (this.TDA < other.TDA) {
                return 1;
            }
            //less played goes up
            if (this.Played > other.Played) {
                return 1;
            } else if (this.Played < other.Played) {
                return -1;
            }
            // Teams that tie on all four keys compare as 0, so their relative order is left to the
            // sort routine that calls this method.
            return 0;
        }
        /// <summary>
        /// Puts the higher stat first, and on a tie puts the team with fewer games played first.
        /// With Kills 5 and 5 and Played 3 and 4, it returns -1, so this team goes first.
        /// </summary>
        private int CompareInt(int local, int other, int played, int otherPlayed) {
            if(local > other) { return -1; }
            if(local < other) { return 1; }
            if(played < otherPlayed) { return -1; }
            if(played > otherPlayed) { return 1; }
            return 0;
        }

        public int CompareTouchdowns(TeamStanding other) {
            // Ranks teams by TDF alone. TDA and Points play no part here, unlike in CompareTo.
            return CompareInt(this.TDF, other.TDF, this.Played, other.Played);
        }

        /// <summary>
        /// Each Compare method below follows the same pattern: it passes one statistic of both
        /// teams, plus Played, to CompareInt.
        /// </summary>
        public int CompareInflictedTackles(TeamStanding other) {
            return CompareInt(this.InflictedTackles, other.InflictedTackles, this.Played, other.Played);            
        }
        /// <summary>
        /// Taken statistics also sort with the highest value first, because CompareInt always
        /// orders values in descending order.
        /// </summary>
        public int CompareSustainedTackles(TeamStanding other) {
            return CompareInt(this.SustainedTackles, other.SustainedTackles, this.Played, other.Played);
        }
        public int CompareInflictedCasualties(TeamStanding other) {
            return CompareInt(this.InflictedCasualties, other.InflictedCasualties, this.Played, other.Played);
        }
        public int CompareSustainedCasualties(TeamStanding other) {
            return CompareInt(this.SustainedCasualties, other.SustainedCasualties, this.Played, other.Played);
        }
        public int CompareInflictedInjuries(TeamStanding other) {
            return CompareInt(this.InflictedInjuries, other.InflictedInjuries, this.Played, other.Played);
        }
        public int CompareSustainedInjuries(TeamStanding other) {
            return CompareInt(this.SustainedInjuries, other.SustainedInjuries, this.Played, other.Played);
        }
        public int CompareInflictedKO(TeamStanding other) {
            return CompareInt(this.InflictedKO, other.InflictedKO, this.Played, other.Played);
        }
        public int CompareSustainedKO(TeamStanding other) {
            return CompareInt(this.SustainedKO, other.SustainedKO, this.Played, other.Played);
        }
        public int CompareKills(TeamStanding other) {
            return CompareInt(this.Kills, other.Kills, this.Played, other.Played);
        }
        public int CompareMetersRunning(TeamStanding other) {
            return CompareInt(this.MetersRunning, other.MetersRunning, this.Played, other.Played);
        }
        public int CompareMetersPassing(TeamStanding other) {
            return CompareInt(this.MetersPassing, other.MetersPassing, this.Played, other.Played);
        }
        public int ComparePasses(TeamStanding other) {
            return CompareInt(this.Passes, other.Passes, this.Played, other.Played);
        }
        public int CompareCatches(TeamStanding other) {
            return CompareInt(this.Catches, other.Catches, this.Played, other.Played);
        }
        /// <summary>
        /// As with Kills, more Deaths ranks higher, and equal counts fall back to fewer games
        /// played.
        /// </summary>
        public int CompareDeaths(TeamStanding other) {
            return CompareInt(this.Deaths, other.Deaths, this.Played, other.Played);
        }
        public int CompareInterceptions(TeamStanding other) {
            return CompareInt(this.Interceptions, other.Interceptions, this.Played, other.Played);
        }
        public int CompareExpulsions(TeamStanding other) {
            return CompareInt(this.Expulsions, other.Expulsions, this.Played, other.Played);
        }
        public int ComparePossession(TeamStanding other) {
            return CompareInt(this.Possession, other.Possession, this.Played, other.Played);
        }
        /// <summary>
        /// CashEarned uses the same descending order with the Played tie-break as every other
        /// single-statistic comparison.
        /// </summary>
        public int CompareCashEarned(TeamStanding other) {
            return CompareInt(this.CashEarned, other.CashEarned, this.Played, other.Played);
        }
    }
}
