/*
 * Records an administrative result between two teams in one round of a competition. The
 * constructor copies team names, with a dummy entry, and round ids into AdminResultViewModel,
 * keeping its own sorted Team and Round lists. OKCommand_Executed maps the chosen name and id back
 * to those objects and rejects any pairing that clashes with the round's existing matches. It then
 * passes the result to DatabaseManager.CreateAdminResult and closes; any rejection shows an error
 * and leaves the window open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using BB2Replayer.Replay;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using BB2Replayer.ViewModel.AdminResult;

using BB2Replayer.Database;
using BB2Replayer.Database.ContentLeague;
using BB2Replayer.Database.ContentLeague.ContentCompetition;
using BB2Replayer.Database.Types;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Interaction logic for AdminResultWindow.xaml
    /// </summary>
    public partial class AdminResultWindow : Window
    {
        private Logger _logger;
        /// <summary>
        /// Sorted by name; it is used to turn the selected team names back into Team objects.
        /// </summary>
        private List<Team> _teams;
        /// <summary>
        /// Sorted by Id; it is used to find the Round whose Id the view model holds.
        /// </summary>
        private List<Round> _rounds;
        private League _league;
        private Competition _competition;

        public AdminResultViewModel ViewModel { get; private set; }

        /// <summary>
        /// Appended after the real teams; no Team in _teams has this name.
        /// </summary>
        private readonly string _dummyTeamName = "[Dummy Team]";

        public AdminResultWindow(Logger logger, Competition competition)
        {
            this.InitializeComponent();

            ViewModel = new AdminResultViewModel();
            DataContext = ViewModel;

            _logger = logger;
            _competition = competition;

            var defaultDatabase = (Application.Current as App).DatabaseManager;

            // The league supplies the displayed league name and the Id passed on creation.
            _league = defaultDatabase.GetLeagueFromCompetition(competition);

            _teams = competition.GetTeamsInCompetition().OrderBy(c => c.Name).ToList();

            foreach (var t in _teams)
            {
                ViewModel.Teams.Add(t.Name);
            }

            // Because the dummy is always last, home defaults to the alphabetically first team and
            // away to the dummy. With no teams, both default to the dummy, and OK rejects them as
            // the same team.
            ViewModel.Teams.Add(_dummyTeamName);
            ViewModel.HomeTeam = ViewModel.Teams.First();
            ViewModel.AwayTeam = ViewModel.Teams.Last();

            _rounds = competition.Rounds.Values.OrderBy(c => c.Id).ToList();

            // Round is overwritten on each pass, so the highest Id ends up preselected.
            foreach (Round r in _rounds)
            {
                ViewModel.Rounds.Add(r.Id);
                ViewModel.Round = r.Id;
            }

            ViewModel.Competition = competition.Name;
            ViewModel.League = _league.Name;
        }

        private void OKCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Teams are compared by name, the only form the view model holds.
            if (ViewModel.HomeTeam == ViewModel.AwayTeam)
            {
                UiUtils.ErrorMessage(_logger, "Home and away team can't be the same!");
                return;
            }

            // Requires a round with the selected Id, which a competition without rounds lacks.
            Round round = _rounds.FirstOrDefault(r => r.Id == ViewModel.Round);
            if (round == null)
            {
                UiUtils.ErrorMessage(_logger, "Competition " + ViewModel.Competition + " has no round " + ViewModel.Round + "!");
                return;
            }

            var matches = round.GetMatches();

            // The header string depends on home and away order, so this check catches only the
            // same pairing the same way round.
            string matchName = MatchParser.GetMatchHeaderString(ViewModel.HomeTeam, ViewModel.AwayTeam);

            if (matches.Any(m => m.Name == matchName))
            {
                UiUtils.ErrorMessage(_logger, "Match '" + matchName + "' already exists in round " + round.Id + "!");
                return;
            }
            
            // Together with the three checks below, this ensures that neither selected team
            // already plays in this round on either side.
            if (matches.Any(m => m.GetTeam(TeamType.Home).Name == ViewModel.HomeTeam))
            {
                UiUtils.ErrorMessage(_logger, "Team " + ViewModel.HomeTeam + " already has a home game in round " + round.Id + "!");
                return;
            }

            if (matches.Any(m => m.GetTeam(TeamType.Away).Name == ViewModel.AwayTeam))
            {
                UiUtils.ErrorMessage(_logger, "Team " + ViewModel.AwayTeam + " already has an away game in round " + round.Id + "!");
                return;
            }

            if (matches.Any(m => m.GetTeam(TeamType.Away).Name == ViewModel.HomeTeam))
            {
                UiUtils.ErrorMessage(_logger, "Team " + ViewModel.HomeTeam + " already has an away game in round " + round.Id + "!");
                return;
            }

            if (matches.Any(m => m.GetTeam(TeamType.Home).Name == ViewModel.AwayTeam))
            {
                UiUtils.ErrorMessage(_logger, "Team " + ViewModel.AwayTeam + " already has a home game in round " + round.Id + "!");
                return;
            }

            // The dummy selection matches no Team and gives null, which is passed on to
            // CreateAdminResult as is.
            Team homeTeam = _teams.FirstOrDefault(t => t.Name == ViewModel.HomeTeam);
            Team awayTeam = _teams.FirstOrDefault(t => t.Name == ViewModel.AwayTeam);

            var database = (Application.Current as App).DatabaseManager;

            database.CreateAdminResult(_league.Id, _competition.Id, round.Id, homeTeam, awayTeam, ViewModel.Result);

            Close();
        }

        private void CancelCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void OKCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is always enabled; all validation happens in OKCommand_Executed and is reported
            // through error messages.
            e.CanExecute = true;
        }

        private void CancelCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window without creating anything, the same as Cancel.
            if (e.Key == Key.Escape)
                Close();
        }
    }
}
