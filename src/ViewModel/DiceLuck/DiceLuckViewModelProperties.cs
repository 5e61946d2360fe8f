/*
 * Holds the bindable state of the dice-luck view. Each setter stores its value and raises
 * PropertyChanged with the property's name as a literal string, so WPF bindings refresh on every
 * assignment, even one that repeats the current value. DiceLuckViewModel fills in the names,
 * brushes and per-category totals when its parser is assigned, and it updates LuckEvent and
 * LuckEventId as the current event moves. Until then, every field keeps the placeholder default
 * given here.
 */
using BB2Replayer.Database.Types;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace BB2Replayer.ViewModel.DiceLuck
{
    public class DiceLuckViewModelProperties : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method is public so that owners can raise a notification themselves. The string
        /// must equal a property name exactly, or bindings to that property will not refresh.
        /// </summary>
        public void NotifyPropertyChanged(string PropertyText)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyText));
        }

        /// <summary>
        /// Placeholder text shown until DiceLuckViewModel copies team 0's name here. AwayTeamName
        /// takes team 1's name.
        /// </summary>
        private string _homeTeamName = "Dummy home team";
        public string HomeTeamName
        {
            get => _homeTeamName;
            set
            {
                _homeTeamName = value;
                NotifyPropertyChanged("HomeTeamName");
            }
        }

        private string _awayTeamName = "Dummy away team";
        public string AwayTeamName
        {
            get => _awayTeamName;
            set
            {
                _awayTeamName = value;
                NotifyPropertyChanged("AwayTeamName");
            }
        }

        /// <summary>
        /// Short names keep this placeholder until GetShortTeamNames supplies both of them during
        /// parser assignment.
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
        /// Replaced by a title of the form "(Home) X vs Y (Away)", built from both full team names.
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
        /// DiceLuckViewModel.SetCurrentEvent assigns this first and then LuckEventId, so listeners
        /// on the id can read the matching event.
        /// </summary>
        private Replay.EventEntries.LuckEvent _luckEvent;
        public Replay.EventEntries.LuckEvent LuckEvent
        {
            get => _luckEvent;
            set
            {
                _luckEvent = value;
                NotifyPropertyChanged("LuckEvent");
            }
        }

        /// <summary>
        /// Starts at 0, the same value used when no event is selected. GetPrevTurnEvent and
        /// GetNextTurnEvent read it as a position in LuckEvents.
        /// </summary>
        private int _luckEventId;
        public int LuckEventId
        {
            get => _luckEventId;
            set
            {
                _luckEventId = value;
                NotifyPropertyChanged("LuckEventId");
            }
        }

        /// <summary>
        /// A display string rather than a number, starting at "1x". Nothing in this class parses or
        /// validates it.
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

        /// <summary>
        /// Fully transparent (alpha 0), so it paints nothing until the theme's home colour replaces
        /// it.
        /// </summary>
        private Brush _homeTeamBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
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
        /// Same transparent default, replaced by the theme's away colour.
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
        /// Copied from the last luck event's aggregate for (LuckType.Total, 0); AwayTotal uses team
        /// index 1. Both stay 0 until a parser is assigned.
        /// </summary>
        private double _homeTotal;
        public double HomeTotal
        {
            get => _homeTotal;
            set
            {
                _homeTotal = value;
                NotifyPropertyChanged("HomeTotal");
            }
        }

        private double _awayTotal;
        public double AwayTotal
        {
            get => _awayTotal;
            set
            {
                _awayTotal = value;
                NotifyPropertyChanged("AwayTotal");
            }
        }

        /// <summary>
        /// Each Home/Away pair from here to the Misc pair comes from the last luck event's
        /// Aggregators, keyed by the LuckType of the same name and team 0 or 1.
        /// </summary>
        private double _homeKickOff;
        public double HomeKickOff
        {
            get => _homeKickOff;
            set
            {
                _homeKickOff = value;
                NotifyPropertyChanged("HomeKickOff");
            }
        }
        private double _awayKickOff;
        public double AwayKickOff
        {
            get => _awayKickOff;
            set
            {
                _awayKickOff = value;
                NotifyPropertyChanged("AwayKickOff");
            }
        }

        /// <summary>
        /// Block pair; it is keyed by LuckType.Block.
        /// </summary>
        private double _homeBlock;
        public double HomeBlock
        {
            get => _homeBlock;
            set
            {
                _homeBlock = value;
                NotifyPropertyChanged("HomeBlock");
            }
        }
        private double _awayBlock;
        public double AwayBlock
        {
            get => _awayBlock;
            set
            {
                _awayBlock = value;
                NotifyPropertyChanged("AwayBlock");
            }
        }

        /// <summary>
        /// Armour pair; it is keyed by LuckType.Armour.
        /// </summary>
        private double _homeArmour;
        public double HomeArmour
        {
            get => _homeArmour;
            set
            {
                _homeArmour = value;
                NotifyPropertyChanged("HomeArmour");
            }
        }
        private double _awayArmour;
        public double AwayArmour
        {
            get => _awayArmour;
            set
            {
                _awayArmour = value;
                NotifyPropertyChanged("AwayArmour");
            }
        }

        /// <summary>
        /// Injury and Casualty are separate keys, so the two pairs are filled independently.
        /// </summary>
        private double _homeInjury;
        public double HomeInjury
        {
            get => _homeInjury;
            set
            {
                _homeInjury = value;
                NotifyPropertyChanged("HomeInjury");
            }
        }
        private double _awayInjury;
        public double AwayInjury
        {
            get => _awayInjury;
            set
            {
                _awayInjury = value;
                NotifyPropertyChanged("AwayInjury");
            }
        }

        private double _homeCasualty;
        public double HomeCasualty
        {
            get => _homeCasualty;
            set
            {
                _homeCasualty = value;
                NotifyPropertyChanged("HomeCasualty");
            }
        }
        private double _awayCasualty;
        public double AwayCasualty
        {
            get => _awayCasualty;
            set
            {
                _awayCasualty = value;
                NotifyPropertyChanged("AwayCasualty");
            }
        }

        /// <summary>
        /// Move pair; it is keyed by LuckType.Move.
        /// </summary>
        private double _homeMove;
        public double HomeMove
        {
            get => _homeMove;
            set
            {
                _homeMove = value;
                NotifyPropertyChanged("HomeMove");
            }
        }
        private double _awayMove;
        public double AwayMove
        {
            get => _awayMove;
            set
            {
                _awayMove = value;
                NotifyPropertyChanged("AwayMove");
            }
        }

        /// <summary>
        /// This pair breaks the naming pattern: it is filled from LuckType.Ball.
        /// </summary>
        private double _homeBallHandling;
        public double HomeBallHandling
        {
            get => _homeBallHandling;
            set
            {
                _homeBallHandling = value;
                NotifyPropertyChanged("HomeBallHandling");
            }
        }
        private double _awayBallHandling;
        public double AwayBallHandling
        {
            get => _awayBallHandling;
            set
            {
                _awayBallHandling = value;
                NotifyPropertyChanged("AwayBallHandling");
            }
        }

        /// <summary>
        /// Misc pair; it is keyed by LuckType.Misc and is the last category copied by the parser
        /// setter.
        /// </summary>
        private double _homeMisc;
        public double HomeMisc
        {
            get => _homeMisc;
            set
            {
                _homeMisc = value;
                NotifyPropertyChanged("HomeMisc");
            }
        }
        private double _awayMisc;
        public double AwayMisc
        {
            get => _awayMisc;
            set
            {
                _awayMisc = value;
                NotifyPropertyChanged("AwayMisc");
            }
        }


        /// <summary>
        /// Cell and player details are plain strings with dash placeholders, so any stat shown here
        /// must be formatted as text by whoever assigns it.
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

        /// <summary>
        /// Player name; it keeps the "-" placeholder until an owner assigns a value.
        /// </summary>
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
        /// Movement, strength, agility and armour values are kept as text, so non-numeric values
        /// such as "-" are accepted as they are.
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
        /// Skills are held as one string, so any list of skills must be joined before it is
        /// assigned.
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

        /// <summary>
        /// Injuries also use a single string with the same "-" placeholder.
        /// </summary>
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
    }
}
