/*
 * Holds the bindable state of the replay view. This covers team brushes and short names; score,
 * turn, reroll, fame, babes, wizard, bribes, apothecaries, pop, cheer and assist counters for both
 * teams; weather and half labels; clicked cell and player details; window and status text; and the
 * current event id and playback speed. Every setter stores the value and raises PropertyChanged
 * with a literal property name, even when the value is unchanged. The initial values are
 * placeholders that remain on screen until an owner assigns real data.
 */
using BB2Replayer.Replay;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace BB2Replayer.ViewModel
{
    public class ReplayViewModelProperties : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the literal name that each setter passes. A string that does not match the
        /// property name leaves bound controls stale.
        /// </summary>
        public void NotifyPropertyChanged(string PropertyText)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyText));
        }

        /// <summary>
        /// The selected-team brush starts transparent (alpha 0) and paints nothing until it is
        /// assigned.
        /// </summary>
        private Brush _selectedTeamBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
        public Brush SelectedTeamBrush
        {
            get => _selectedTeamBrush;
            set
            {
                _selectedTeamBrush = value;
                NotifyPropertyChanged("SelectedTeamBrush");
            }
        }

        /// <summary>
        /// The active-team brush has the same transparent default as the selected-team brush.
        /// </summary>
        private Brush _activeTeamBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
        public Brush ActiveTeamBrush
        {
            get => _activeTeamBrush;
            set
            {
                _activeTeamBrush = value;
                NotifyPropertyChanged("ActiveTeamBrush");
            }
        }

        /// <summary>
        /// The green channel is written as 0x0, which equals 0x00, so this is the same transparent
        /// default as the other brushes.
        /// </summary>
        private Brush _homeTeamBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x0, 0x00));
        public Brush HomeTeamBrush
        {
            get => _homeTeamBrush;
            set
            {
                _homeTeamBrush = value;
                NotifyPropertyChanged("HomeTeamBrush");
            }
        }

        /// <summary>
        /// The away brush is also transparent until it is assigned.
        /// </summary>
        private Brush _awayTeamBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
        public Brush AwayTeamBrush
        {
            get => _awayTeamBrush;
            set
            {
                _awayTeamBrush = value;
                NotifyPropertyChanged("AwayTeamBrush");
            }
        }

        /// <summary>
        /// "ERROR" stays visible if short names are never supplied; the away short name has the
        /// same default.
        /// </summary>
        private string _homeShortName = "ERROR";
        public string HomeShortName
        {
            get => _homeShortName;
            set
            {
                _homeShortName = value;
                NotifyPropertyChanged("HomeShortName");
            }
        }

        private string _awayShortName = "ERROR";
        public string AwayShortName
        {
            get => _awayShortName;
            set
            {
                _awayShortName = value;
                NotifyPropertyChanged("AwayShortName");
            }
        }

        /// <summary>
        /// Turn counters start at 0, the default for int.
        /// </summary>
        private int _homeTurn;

        public int HomeTurn
        {
            get => _homeTurn;
            set
            {
                _homeTurn = value;
                NotifyPropertyChanged("HomeTurn");
            }
        }

        private int _awayTurn;

        public int AwayTurn
        {
            get => _awayTurn;
            set
            {
                _awayTurn = value;
                NotifyPropertyChanged("AwayTurn");
            }
        }

        /// <summary>
        /// Scores start at 2 and 3 rather than 0, so a view bound before data arrives shows these
        /// numbers.
        /// </summary>
        private int _homeScore = 2;

        public int HomeScore
        {
            get => _homeScore;
            set
            {
                _homeScore = value;
                NotifyPropertyChanged("HomeScore");
            }
        }

        private int _awayScore = 3;

        public int AwayScore
        {
            get => _awayScore;
            set
            {
                _awayScore = value;
                NotifyPropertyChanged("AwayScore");
            }
        }

        /// <summary>
        /// Rerolls, fame and babes start at separate negative values from -2 to -7. None of these
        /// setters rejects negative input; they accept any int.
        /// </summary>
        private int _homeRerolls = -2;

        public int HomeRerolls
        {
            get => _homeRerolls;
            set
            {
                _homeRerolls = value;
                NotifyPropertyChanged("HomeRerolls");
            }
        }

        private int _awayRerolls = -3;

        public int AwayRerolls
        {
            get => _awayRerolls;
            set
            {
                _awayRerolls = value;
                NotifyPropertyChanged("AwayRerolls");
            }
        }

        /// <summary>
        /// Fame pair; it starts at -4 for home and -5 for away.
        /// </summary>
        private int _homeFame = -4;

        public int HomeFame
        {
            get => _homeFame;
            set
            {
                _homeFame = value;
                NotifyPropertyChanged("HomeFame");
            }
        }

        private int _awayFame = -5;

        public int AwayFame
        {
            get => _awayFame;
            set
            {
                _awayFame = value;
                NotifyPropertyChanged("AwayFame");
            }
        }

        /// <summary>
        /// Babes pair; it starts at -6 for home and -7 for away.
        /// </summary>
        private int _homeBabes = -6;

        public int HomeBabes
        {
            get => _homeBabes;
            set
            {
                _homeBabes = value;
                NotifyPropertyChanged("HomeBabes");
            }
        }

        private int _awayBabes = -7;

        public int AwayBabes
        {
            get => _awayBabes;
            set
            {
                _awayBabes = value;
                NotifyPropertyChanged("AwayBabes");
            }
        }

        /// <summary>
        /// Every counter from here through AwayAssist starts at 99 until it is assigned.
        /// </summary>
        private int _homeWizard = 99;
        public int HomeWizard
        {
            get => _homeWizard;
            set
            {
                _homeWizard = value;
                NotifyPropertyChanged("HomeWizard");
            }
        }

        private int _awayWizard = 99;
        public int AwayWizard
        {
            get => _awayWizard;
            set
            {
                _awayWizard = value;
                NotifyPropertyChanged("AwayWizard");
            }
        }

        /// <summary>
        /// Bribes pair; it has the same default and the same unconditional notification as the
        /// other counters.
        /// </summary>
        private int _homeBribes = 99;
        public int HomeBribes
        {
            get => _homeBribes;
            set
            {
                _homeBribes = value;
                NotifyPropertyChanged("HomeBribes");
            }
        }

        private int _awayBribes = 99;
        public int AwayBribes
        {
            get => _awayBribes;
            set
            {
                _awayBribes = value;
                NotifyPropertyChanged("AwayBribes");
            }
        }

        /// <summary>
        /// Apothecaries pair; it follows the same pattern.
        /// </summary>
        private int _homeApothecaries = 99;
        public int HomeApothecaries
        {
            get => _homeApothecaries;
            set
            {
                _homeApothecaries = value;
                NotifyPropertyChanged("HomeApothecaries");
            }
        }

        private int _awayApothecaries = 99;
        public int AwayApothecaries
        {
            get => _awayApothecaries;
            set
            {
                _awayApothecaries = value;
                NotifyPropertyChanged("AwayApothecaries");
            }
        }

        /// <summary>
        /// Pop and Cheer are separate pairs, each notified under its own name.
        /// </summary>
        private int _homePop = 99;
        public int HomePop
        {
            get => _homePop;
            set
            {
                _homePop = value;
                NotifyPropertyChanged("HomePop");
            }
        }

        private int _awayPop = 99;
        public int AwayPop
        {
            get => _awayPop;
            set
            {
                _awayPop = value;
                NotifyPropertyChanged("AwayPop");
            }
        }

        private int _homeCheer = 99;
        public int HomeCheer
        {
            get => _homeCheer;
            set
            {
                _homeCheer = value;
                NotifyPropertyChanged("HomeCheer");
            }
        }

        private int _awayCheer = 99;
        public int AwayCheer
        {
            get => _awayCheer;
            set
            {
                _awayCheer = value;
                NotifyPropertyChanged("AwayCheer");
            }
        }

        /// <summary>
        /// Assist is the last integer counter pair.
        /// </summary>
        private int _homeAssist = 99;
        public int HomeAssist
        {
            get => _homeAssist;
            set
            {
                _homeAssist = value;
                NotifyPropertyChanged("HomeAssist");
            }
        }

        private int _awayAssist = 99;
        public int AwayAssist
        {
            get => _awayAssist;
            set
            {
                _awayAssist = value;
                NotifyPropertyChanged("AwayAssist");
            }
        }

        /// <summary>
        /// Weather and half are strings, so the owner formats them; their defaults are "Weather
        /// TBD" and "1st half".
        /// </summary>
        private string _currentWeather = "Weather TBD";
        public string CurrentWeather
        {
            get => _currentWeather;
            set
            {
                _currentWeather = value;
                NotifyPropertyChanged("CurrentWeather");
            }
        }

        private string _currentHalf = "1st half";
        public string CurrentHalf
        {
            get => _currentHalf;
            set
            {
                _currentHalf = value;
                NotifyPropertyChanged("CurrentHalf");
            }
        }

        /// <summary>
        /// Clicked cell and player details mirror the dice-luck properties: preformatted strings
        /// with dash placeholders.
        /// </summary>
        private string _clickedCell = "Position: -";
        public string ClickedCell
        {
            get => _clickedCell;
            set
            {
                _clickedCell = value;
                NotifyPropertyChanged("ClickedCell");
            }
        }

        private string _playerName = "-";
        public string PlayerName
        {
            get => _playerName;
            set
            {
                _playerName = value;
                NotifyPropertyChanged("PlayerName");
            }
        }

        private string _playerType = "-";
        public string PlayerType
        {
            get => _playerType;
            set
            {
                _playerType = value;
                NotifyPropertyChanged("PlayerType");
            }
        }

        /// <summary>
        /// Stats are kept as text, so "-" and any other string are accepted as they are.
        /// </summary>
        private string _playerMA = "-";
        public string PlayerMA
        {
            get => _playerMA;
            set
            {
                _playerMA = value;
                NotifyPropertyChanged("PlayerMA");
            }
        }

        private string _playerST = "-";
        public string PlayerST
        {
            get => _playerST;
            set
            {
                _playerST = value;
                NotifyPropertyChanged("PlayerST");
            }
        }

        private string _playerAG = "-";
        public string PlayerAG
        {
            get => _playerAG;
            set
            {
                _playerAG = value;
                NotifyPropertyChanged("PlayerAG");
            }
        }

        private string _playerAV = "-";
        public string PlayerAV
        {
            get => _playerAV;
            set
            {
                _playerAV = value;
                NotifyPropertyChanged("PlayerAV");
            }
        }

        /// <summary>
        /// Skills and injuries are each held in a single string.
        /// </summary>
        private string _playerSkills = "-";
        public string PlayerSkills
        {
            get => _playerSkills;
            set
            {
                _playerSkills = value;
                NotifyPropertyChanged("PlayerSkills");
            }
        }

        private string _playerInjuries = "-";
        public string PlayerInjuries
        {
            get => _playerInjuries;
            set
            {
                _playerInjuries = value;
                NotifyPropertyChanged("PlayerInjuries");
            }
        }

        /// <summary>
        /// Window title placeholder, kept until an owner assigns a real title.
        /// </summary>
        private string _windowTitle = "Window title is awesome.";
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                _windowTitle = value;
                NotifyPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Status bar text; it is notified like every other property on each assignment.
        /// </summary>
        private string _statusBarText = "Status bar is awesome.";
        public string StatusBarText
        {
            get => _statusBarText;
            set
            {
                _statusBarText = value;
                NotifyPropertyChanged("StatusBarText");
            }
        }

        /// <summary>
        /// Current replay event id, starting at 0. Unlike the dice-luck properties, no event object
        /// is stored alongside it.
        /// </summary>
        private int _EventId;

        public int EventId
        {
            get => _EventId;
            set
            {
                _EventId = value;
                NotifyPropertyChanged("EventId");
            }
        }

        /// <summary>
        /// Playback speed is kept as a display string that starts at "1x"; nothing here parses it.
        /// </summary>
        private string _playBackSpeedMultiplier = "1x";
        public string PlayBackSpeedMultiplier
        {
            get => _playBackSpeedMultiplier;
            set
            {
                _playBackSpeedMultiplier = value;
                NotifyPropertyChanged("PlayBackSpeedMultiplier");
            }
        }
    }
}
