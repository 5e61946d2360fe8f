/*
 * Holds the bindable state of the Blood Bowl pitch grid and rewrites it from a replay event each
 * time one is shown. A fixed set of PitchCell objects is created once in a flat collection, and
 * every update changes those same cells in place. UpdatePitch(event, parser) caches its arguments,
 * refreshes team names, colors and cell tags through SetPitchDirection, then fills each cell with
 * the player standing there and marks the ball square. Board coordinates pass through
 * GetPitchCellFromBBPos, whose mapping depends on PitchFlipped, and changing PitchFlipped redraws
 * from the cached event.
 */
using BB2Replayer.Database.Types;
using BB2Replayer.Replay;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Replay.Types;
using BB2Replayer.UI;
using BB2Replayer.Utils;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BB2Replayer.ViewModel
{
    /// <summary>
    /// One pitch square as the view binds to it; each setter stores the value and raises
    /// PropertyChanged with the property's own name, so the bound square redraws on every
    /// assignment, even when the value is unchanged.
    /// </summary>
    public class PitchCell : INotifyPropertyChanged
    {
        private string _value;
        private string _tag;
        private string _image;
        private Brush _brush;
        private Visibility _highlightEnabled;
        private BitmapImage _ballImage;

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }
        public string Tag
        {
            get => _tag;
            set
            {
                _tag = value;
                NotifyPropertyChanged("Tag");
            }
        }
        public string Image
        {
            get => _image;
            set
            {
                _image = value;
                NotifyPropertyChanged("Image");
            }
        }
        public Brush Brush
        {
            get => _brush;
            set
            {
                _brush = value;
                NotifyPropertyChanged("Brush");
            }
        }
        /// <summary>
        /// Fixed translucent overlay color with no backing field, so it never raises
        /// PropertyChanged; HighlightEnabled alone decides whether the overlay shows.
        /// </summary>
        public string HighlightColor { get => "#3fffffff"; }

        public Visibility HighlightEnabled
        {
            get => _highlightEnabled;
            set
            {
                _highlightEnabled = value;
                NotifyPropertyChanged("HighlightEnabled");
            }
        }

        public BitmapImage BallImage
        {
            get => _ballImage;
            set
            {
                _ballImage = value;
                NotifyPropertyChanged("BallImage");
            }
        }
    }

    public class PitchModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// 26 rows by 15 columns gives 390 cells; a board x runs over the 26 rows and a board y
        /// over the 15 columns, matching how GetPitchCellFromBBPos indexes the collection.
        /// </summary>
        public int PitchRows { get; } = 26;
        public int PitchCols { get; } = 15;
        /// <summary>
        /// Filled once in the constructor in flat row order; later updates change the existing
        /// cells rather than replacing them, so bindings to individual cells stay valid.
        /// </summary>
        public ObservableCollection<PitchCell> PitchCellCollection { get; set; } = new ObservableCollection<PitchCell>();

        private int _pitchCellSize = 35;
        public int PitchCellSize
        {
            get => _pitchCellSize;
            set
            {
                _pitchCellSize = value;
                NotifyPropertyChanged("PitchCellSize");
            }
        }

        /// <summary>
        /// Shown only until the first UpdatePitch, when SetPitchDirection overwrites it with a name
        /// from the replay.
        /// </summary>
        private string _topTeamName = "The Nutcrackers";
        public string TopTeamName
        {
            get => _topTeamName;
            set
            {

                _topTeamName = value;
                NotifyPropertyChanged("TopTeamName");
            }
        }

        private string _bottomTeamName = "The Overtures";
        public string BottomTeamName
        {
            get => _bottomTeamName;
            set
            {

                _bottomTeamName = value;
                NotifyPropertyChanged("BottomTeamName");
            }
        }
        private Thickness _topTeamPadding = new Thickness(0, 10, 0, 0);
        public Thickness TopTeamPadding
        {
            get => _topTeamPadding;
            set
            {
                _topTeamPadding = value;
                NotifyPropertyChanged("TopTeamPadding");
            }
        }

        private Thickness _bottomTeamPadding = new Thickness(0, 0, 0, 10);
        public Thickness BottomTeamPadding
        {
            get => _bottomTeamPadding;
            set
            {
                _bottomTeamPadding = value;
                NotifyPropertyChanged("BottomTeamPadding");
            }
        }

        private string _topTeamColor = "#00ff00ff";
        public string TopTeamColor
        {
            get => _topTeamColor;
            set
            {
                _topTeamColor = value;
                NotifyPropertyChanged("TopTeamColor");
            }
        }

        private string _bottomTeamColor = "#00ff00ff";
        public string BottomTeamColor
        {
            get => _bottomTeamColor;
            set
            {
                _bottomTeamColor = value;
                NotifyPropertyChanged("BottomTeamColor");
            }
        }

        /// <summary>
        /// Written only through the PitchFlipped setter, which also triggers a redraw.
        /// </summary>
        private bool _pitchFlipped = false;

        private int _pitchTeamFontSize = 20;
        public int PitchTeamFontSize
        {
            get => _pitchTeamFontSize;
            set
            {
                _pitchTeamFontSize = value;
                NotifyPropertyChanged("PitchTeamFontSize");
            }
        }

        /// <summary>
        /// Static, so the ball bitmap is loaded once and shared by every PitchModel; each update
        /// assigns it to at most one cell.
        /// </summary>
        private static string imageBall = @"pack://application:,,,/Resources/blood_bowl_ball.png";
        private static BitmapImage ballImage = new BitmapImage(new System.Uri(imageBall));

        /// <summary>
        /// Field initializers, including brushes, run before this body, so GetTransparentBrush is
        /// available here; tags are first laid out for the unflipped orientation.
        /// </summary>
        public PitchModel()
        {
            for (int i = 0; i < PitchRows * PitchCols; i++)
            {
                PitchCell cell = new PitchCell
                {
                    HighlightEnabled = Visibility.Collapsed,
                    Brush = brushes.GetTransparentBrush(),
                    BallImage = null,
                    Value = "",
                };
                PitchCellCollection.Add(cell);
            }
            SetCellTags();
        }

        /// <summary>
        /// The setter raises no PropertyChanged and relies on UpdatePitch to reapply names, colors
        /// and tags; before any event has been shown, UpdatePitch does nothing, so the tags keep
        /// their old orientation until the next UpdatePitch(event, parser).
        /// </summary>
        public bool PitchFlipped
        {
            get => _pitchFlipped;
            set
            {
                _pitchFlipped = value;
                UpdatePitch();
            }
        }

        /// <summary>
        /// Gives every cell a "AxB" tag where A is the y and B the x that GetPitchCellFromBBPos
        /// would use to reach that cell. Unflipped, index 0 gets "14x0" and
        /// GetPitchCellFromBBPos(0, 14) returns index 0*15 + (15-14-1) = 0; flipped, index 0 gets
        /// "0x25" and (25, 0) returns (26-25-1)*15 + 0 = 0.
        /// </summary>
        private void SetCellTags()
        {
            for (int i = 0; i < PitchRows * PitchCols; i++)
            {
                PitchCell cell = PitchCellCollection[i];
                if (PitchFlipped)
                {
                    int x = (i % PitchCols);
                    int y = (PitchRows - (i / PitchCols)) - 1;
                    cell.Tag = x.ToString() + "x" + y.ToString();
                }
                else
                {
                    int x = (PitchCols - (i % PitchCols)) - 1;
                    int y = (i / PitchCols);
                    cell.Tag = x.ToString() + "x" + y.ToString();
                }
            }
        }

        /// <summary>
        /// Maps board x (row) and y (column) to a flat index with no bounds check. Unflipped, rows
        /// run top to bottom and columns are mirrored: (2, 3) gives 2*15 + 11 = 41. Flipped, rows
        /// are reversed and columns run straight: (2, 3) gives 23*15 + 3 = 348.
        /// </summary>
        public PitchCell GetPitchCellFromBBPos(int x, int y)
        {
            if (PitchFlipped)
            {
                return PitchCellCollection[(PitchRows - x - 1) * PitchCols + y];
            }
            else
            {
                return PitchCellCollection[x * PitchCols + (PitchCols - y - 1)];
            }
        }

        /// <summary>
        /// Index 0 is the home team and 1 the away team, matching the colors array in
        /// SetPitchDirection; both entries are refreshed from the parser on every UpdatePitch.
        /// </summary>
        private string[] teamNames = { "The Nutcrackers", "The Overtures" };

        private PitchBrushes brushes = new PitchBrushes();

        /// <summary>
        /// Unflipped, firstHomeSecondAway is 1, so top = (1+1)%2 = 0 (home) and bottom = (0+1)%2 =
        /// 1 (away); flipped, it is 0, so the away team goes on top and home on the bottom.
        /// </summary>
        private void SetPitchDirection()
        {
            int firstHomeSecondAway = PitchFlipped ? 0 : 1;

            App app = (Application.Current as App);
            Color HomeColor = (Color)ColorConverter.ConvertFromString(app.Settings.Theme.HomeTeam);
            Color AwayColor = (Color)ColorConverter.ConvertFromString(app.Settings.Theme.AwayTeam);
            // An alpha of 47 out of 255 makes the theme colors translucent behind the team names;
            // Color.ToString then gives an "#AARRGGBB" string for the string-typed color
            // properties.
            HomeColor.A = 47;
            AwayColor.A = 47;

            string[] colors = { HomeColor.ToString(), AwayColor.ToString() };

            int topTeamIndex = (1 + firstHomeSecondAway) % 2;
            int bottomTeamIndex = (0 + firstHomeSecondAway) % 2;

            TopTeamName = teamNames[topTeamIndex];
            BottomTeamName = teamNames[bottomTeamIndex];
            TopTeamColor = colors[topTeamIndex];
            BottomTeamColor = colors[bottomTeamIndex];

            SetCellTags();
        }

        /// <summary>
        /// Kept so that the parameterless UpdatePitch can redraw the same moment when PitchFlipped
        /// changes.
        /// </summary>
        private EventEntry lastEvent;
        private ReplayParser lastParser;

        /// <summary>
        /// A no-op until UpdatePitch(event, parser) has run at least once.
        /// </summary>
        public void UpdatePitch()
        {
            if (lastEvent != null && lastParser != null)
            {
                UpdatePitch(lastEvent, lastParser);
            }
        }
        /// <summary>
        /// Redraws every cell for the state at currentEvent.EventId. The parser is asked for the
        /// player at each board position as of that event, so each square reflects that point in
        /// the replay rather than an accumulated state.
        /// </summary>
        public void UpdatePitch(EventEntry currentEvent, ReplayParser parser)
        {
            lastEvent = currentEvent;
            lastParser = parser;
            PlayerParser blockedPlayer = null;
            Vec2i blockOrderFrom = null;
            Vec2i blockOrderTarget = null;

            // Must come before SetPitchDirection, which copies teamNames into the top and bottom
            // labels.
            teamNames[0] = parser.MatchParser.GetTeamName(0);
            teamNames[1] = parser.MatchParser.GetTeamName(1);

            SetPitchDirection();
            // Only a Block or Blitz board action records an acting player and its from and to
            // squares; for any other event blockedPlayer stays null and every occupied cell gets
            // the ordinary player brush.
            if (currentEvent.Type == EventType.BoardAction)
            {
                EventBoardAction action = (EventBoardAction)currentEvent;
                if (action.ActionType == BoardActionType.Block || action.ActionType == BoardActionType.Blitz)
                {
                    blockedPlayer = action.PlayerParser;
                    blockOrderFrom = action.OrderFrom;
                    blockOrderTarget = action.OrderTo;
                }
            }
            // Every position is rewritten, so a square a player has left is cleared to empty text
            // and a transparent brush.
            for (int x = 0; x < PitchRows; x++)
            {
                for (int y = 0; y < PitchCols; y++)
                {
                    PitchCell c = GetPitchCellFromBBPos(x, y);

                    PlayerParser p = parser.MatchParser.GetPlayerFromPos(new Vec2i(x, y), currentEvent.EventId);

                    if (p == null)
                    {
                        c.Value = "";
                        c.Brush = brushes.GetTransparentBrush();
                    }
                    else if (blockedPlayer == p)
                    {
                        // The orientation is passed as !PitchFlipped so the block brush can draw
                        // its direction to match how the pitch is currently laid out.
                        c.Brush = brushes.GetBlockBrush(p.TeamId, blockOrderFrom, blockOrderTarget, !PitchFlipped);
                        c.Value = p.MatchPlayerId.ToString();
                    } 
                    else
                    {
                        c.Brush = brushes.GetPlayerBrush(currentEvent, p);
                        c.Value = p.MatchPlayerId.ToString();
                    }
                    // Clears the ball and the selection highlight on every cell, including a
                    // highlight set earlier through the cell returned by GetPitchCellFromBBPos.
                    c.BallImage = null;
                    c.HighlightEnabled = Visibility.Collapsed;
                }
            }

            // A null position, or one outside 0..25 by 0..14, leaves every cell without a ball;
            // otherwise exactly one cell gets the shared bitmap.
            Vec2i ballpos = parser.MatchParser.EventLog.ball.GetPosition(currentEvent.EventId);
            if (!ReferenceEquals(ballpos, null) &&
                ballpos.X >= 0 && ballpos.Y >= 0 &&
                ballpos.X < PitchRows &&
                ballpos.Y < PitchCols)
            {
                PitchCell bc = GetPitchCellFromBBPos(ballpos.X, ballpos.Y);
                bc.BallImage = ballImage;
            }
        }

    }
}
