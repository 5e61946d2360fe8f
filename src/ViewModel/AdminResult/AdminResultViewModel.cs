/*
 * A bindable form model for entering an admin result: league, competition, the team and round
 * lists to pick from, the chosen home and away teams, the round and the outcome. Each setter
 * stores its value and raises PropertyChanged with the property's name. Until set, the text fields
 * read "ERROR", the round is -1 and the result is HomeWin.
 */
using BB2Replayer.Database.Types;
using BB2Replayer.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BB2Replayer.ViewModel.AdminResult
{
  public class AdminResultViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the caller's name when none is given, but every setter here passes
    /// its name explicitly.
    /// </summary>
    public void NotifyPropertyChanged([CallerMemberName] string name = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    string _league = "ERROR";
    string _competition = "ERROR";
    List<string> _teams = new List<string>();
    List<int> _rounds = new List<int>();

    string _homeTeam = "ERROR";
    string _awayTeam = "ERROR";
    int _round = -1;
    AdminResults _result = AdminResults.HomeWin;


    public string League
    {
      get { return _league; }
      set { _league = value; NotifyPropertyChanged("League"); }
    }

    public string Competition
    {
      get { return _competition; }
      set { _competition = value; NotifyPropertyChanged("Competition"); }
    }

    /// <summary>
    /// Only assigning a new list raises a change; adding to or removing from the existing List does
    /// not notify bindings.
    /// </summary>
    public List<string> Teams
    {
      get { return _teams; }
      set { _teams = value; NotifyPropertyChanged("Teams"); }
    }

    public List<int> Rounds
    {
      get { return _rounds; }
      set { _rounds = value; NotifyPropertyChanged("Rounds"); }
    }

    public string HomeTeam
    {
      get { return _homeTeam; }
      set { _homeTeam = value; NotifyPropertyChanged("HomeTeam"); }
    }

    public string AwayTeam
    {
      get { return _awayTeam; }
      set { _awayTeam = value; NotifyPropertyChanged("AwayTeam"); }
    }

    public int Round
    {
      get { return _round; }
      set { _round = value; NotifyPropertyChanged("Round"); }
    }

    public AdminResults Result
    {
      get { return _result; }
      set { _result = value; NotifyPropertyChanged("Result"); }
    }

  }


}
