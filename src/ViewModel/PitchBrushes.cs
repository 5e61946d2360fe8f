/*
 * Builds and caches the brushes that paint players and block markers on the pitch, so callers look
 * up a ready brush instead of making one per draw. The constructor fills the player table from the
 * theme's home and away colours, then builds the block table, whose backgrounds reuse entries from
 * the player table. GetPlayerBrush picks a player entry from the team id plus the player's role in
 * the current event or their status. GetBlockBrush picks a block entry from the team and the
 * direction between two squares. Every lookup returns a shared instance, so callers should not
 * modify a returned brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BB2Replayer.Replay.EventEntries;
using BB2Replayer.Utils;

namespace BB2Replayer.ViewModel
{
    class PitchBrushes
    {
        /// <summary>
        /// Home and away entries alternate, so adding a team id of 0 or 1 to a Home value picks the
        /// same style for that team. For example, HomeDarker (2) plus 1 gives AwayDarker (3).
        /// </summary>
        private enum BrushTypes
        {
            Home,
            Away,
            HomeDarker,
            AwayDarker,
            HomeDarkest,
            AwayDarkest,
            HomeActive,
            AwayActive,
            HomeStupid,
            AwayStupid
        }

        /// <summary>
        /// A single fully transparent brush (alpha 0), returned by GetTransparentBrush on every
        /// call.
        /// </summary>
        SolidColorBrush transBrush = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
        VisualBrush[] playerBrushes = new VisualBrush[Enum.GetNames(typeof(BrushTypes)).Length];
        /// <summary>
        /// Two teams times eight directions, stored at index team * 8 + direction.
        /// </summary>
        VisualBrush[] blockBrushes = new VisualBrush[16];

        /// <summary>
        /// CreateBlockBrushes reads the active-player brushes as its backgrounds, so it must run
        /// after CreatePlayerBrushes.
        /// </summary>
        public PitchBrushes()
        {
            CreatePlayerBrushes();
            CreateBlockBrushes();
        }

        public SolidColorBrush GetTransparentBrush()
        {
            return transBrush;
        }

        /// <summary>
        /// For example, team 1 blocking in direction 3 reads entry 8 + 3 = 11. Any team other than
        /// 0 or 1 falls outside the 16 entries.
        /// </summary>
        public VisualBrush GetBlockBrush(int team, Vec2i from, Vec2i to, bool rotate180)
        {
            int teamIdx = team * 8;
            int dirIdx = GetBlockDirection(from, to, rotate180);

            return blockBrushes[teamIdx + dirIdx];
        }

        /// <summary>
        /// The acting player in a BoardAction event gets the active brush even when they are also
        /// prone, stunned or stupid, because that test comes first. A player in any other status
        /// gets the plain team brush at index TeamId.
        /// </summary>
        public VisualBrush GetPlayerBrush(EventEntry currentEvent, Replay.PlayerParser playerParser)
        {
            int idx = playerParser.TeamId;
            var status = playerParser.GetStatus(currentEvent.EventId);
            if (currentEvent.Type == EventType.BoardAction &&
                (currentEvent as EventBoardAction).MatchPlayerId == playerParser.MatchPlayerId)
            {
                idx += (int)BrushTypes.HomeActive;
            }
            else if (status == Replay.PlayerStatus.Prone)
            {
                idx += (int)BrushTypes.HomeDarker;
            }
            else if (status == Replay.PlayerStatus.Stunned)
            {
                idx += (int)BrushTypes.HomeDarkest;
            }
            else if (status == Replay.PlayerStatus.Stupid)
            {
                idx += (int)BrushTypes.HomeStupid;
            }

            return playerBrushes[idx];
        }

        /// <summary>
        /// Only the signs of the X and Y differences count, so squares that are not adjacent still
        /// map to a direction. For example, (0,0) to (5,1) gives 1. Going from 0 to 7 the direction
        /// turns through +X, +X+Y, +Y, -X+Y, -X, -X-Y, -Y and +X-Y.
        /// </summary>
        private int GetBlockDirection(Vec2i from, Vec2i to, bool rotate180)
        {
            int direction = -1;
            if (from.X < to.X && from.Y == to.Y)
            {
                direction = 0;
            }
            else if (from.X < to.X && from.Y < to.Y)
            {
                direction = 1;
            }
            else if (from.X == to.X && from.Y < to.Y)
            {
                direction = 2;
            }
            else if (from.X > to.X && from.Y < to.Y)
            {
                direction = 3;
            }
            else if (from.X > to.X && from.Y == to.Y)
            {
                direction = 4;
            }
            else if (from.X > to.X && from.Y > to.Y)
            {
                direction = 5;
            }
            else if (from.X == to.X && from.Y > to.Y)
            {
                direction = 6;
            }
            else if (from.X < to.X && from.Y > to.Y)
            {
                direction = 7;
            }
            else
            {
                // Reached only when from and to are the same square, which has no direction.
                throw new Exception("Could not get block direction from " + from + " to " + to);
            }

            if (rotate180)
            {
                // Adding 4 modulo 8 picks the opposite direction. For example, (3,3) to (4,2)
                // gives 7, and rotated it gives (7 + 4) % 8 = 3.
                direction = (direction + 4) % 8;
            }
            return direction;
        }

        /// <summary>
        /// The disc is black out to 0.8 of the radius, then a team-colour ring from 0.82 to 0.93,
        /// then it fades to transparent by 0.95, leaving a coloured rim around a dark centre.
        /// </summary>
        private VisualBrush CreatePlayerBrush(Color teamColor)
        {
            VisualBrush brush = new VisualBrush();
            RadialGradientBrush fill = new RadialGradientBrush();
            fill.GradientStops.Add(new GradientStop() { Offset = 0.0, Color = Colors.Black });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.8, Color = Colors.Black });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.82, Color = teamColor });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.93, Color = teamColor });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.95, Color = Colors.Transparent });

            Border border = new Border();
            brush.Visual = border;

            // The 1 by 1 rectangle only gives the visual a square shape. The brush scales it to
            // fit whatever area it paints.
            Rectangle rect = new Rectangle() { Fill = fill, Width = 1, Height = 1 };
            border.Child = rect;

            return brush;
        }

        /// <summary>
        /// The black centre shrinks to 0.5 and then blends into the highlight colour at 0.7 before
        /// the team-colour ring. This gives a lit inner ring that the plain player brush lacks.
        /// </summary>
        private VisualBrush CreateActivePlayerBrush(Color teamColor, Color highLight)
        {
            VisualBrush brush = new VisualBrush();
            RadialGradientBrush fill = new RadialGradientBrush();
            fill.GradientStops.Add(new GradientStop() { Offset = 0.0, Color = Colors.Black });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.5, Color = Colors.Black });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.7, Color = highLight });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.82, Color = teamColor });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.93, Color = teamColor });
            fill.GradientStops.Add(new GradientStop() { Offset = 0.95, Color = Colors.Transparent });

            Border border = new Border();
            brush.Visual = border;

            Rectangle rect = new Rectangle() { Fill = fill, Width = 1, Height = 1 };
            border.Child = rect;

            return brush;
        }
        
        private void CreatePlayerBrushes()
        {
            // The cast assumes the running application is App and that its theme settings are
            // already loaded.
            App app = Application.Current as App;

            // Create teamcolors
            Color homeColor = (Color)ColorConverter.ConvertFromString(app.Settings.Theme.HomeTeam);
            Color awayColor = (Color)ColorConverter.ConvertFromString(app.Settings.Theme.AwayTeam);
            ColorUtils.HsvColor homeColorHSV = ColorUtils.RgbToHsv(homeColor);
            ColorUtils.HsvColor awayColorHSV = ColorUtils.RgbToHsv(awayColor);
            // Only the brightness changes, so hue and saturation stay the same. The darker shade
            // has V set to 0.5 and the darkest to 0.25, whatever the original brightness was. The
            // HSV values are reused for both shades.
            homeColorHSV.V = 0.5; awayColorHSV.V = 0.5;
            Color homeDarkerColor = ColorUtils.HsvToRgb(homeColorHSV);
            Color awayDarkerColor = ColorUtils.HsvToRgb(awayColorHSV);
            homeColorHSV.V = 0.25; awayColorHSV.V = 0.25;
            Color homeDarkestColor = ColorUtils.HsvToRgb(homeColorHSV);
            Color awayDarkestColor = ColorUtils.HsvToRgb(awayColorHSV);

            playerBrushes[(int)BrushTypes.Home] = CreatePlayerBrush(homeColor);
            playerBrushes[(int)BrushTypes.Away] = CreatePlayerBrush(awayColor);

            playerBrushes[(int)BrushTypes.HomeDarker] = CreatePlayerBrush(homeDarkerColor);
            playerBrushes[(int)BrushTypes.AwayDarker] = CreatePlayerBrush(awayDarkerColor);

            playerBrushes[(int)BrushTypes.HomeDarkest] = CreatePlayerBrush(homeDarkestColor);
            playerBrushes[(int)BrushTypes.AwayDarkest] = CreatePlayerBrush(awayDarkestColor);
            
            playerBrushes[(int)BrushTypes.HomeActive] = CreateActivePlayerBrush(homeColor, Colors.White);
            playerBrushes[(int)BrushTypes.AwayActive] = CreateActivePlayerBrush(awayColor, Colors.White);

            // Stupid players get the active-style ring, but with the darker team colour and a
            // light gray highlight instead of white.
            playerBrushes[(int)BrushTypes.HomeStupid] = CreateActivePlayerBrush(homeDarkerColor, Colors.LightGray);
            playerBrushes[(int)BrushTypes.AwayStupid] = CreateActivePlayerBrush(awayDarkerColor, Colors.LightGray);
        }

        private void CreateBlockBrushes()
        {
            // create block symbol gradient stoppers
            RadialGradientBrush[] blockBrush = new RadialGradientBrush[8];
            // The gradient origins step clockwise by 45 degrees around the edge of the square,
            // starting at top centre, so each index matches the order used by GetBlockDirection.
            // The origin for index d + 4 sits on the opposite side from the one for index d.
            for (int i = 0; i < 8; i++)
            {
                blockBrush[i] = new RadialGradientBrush();
                switch (i)
                {
                    case 0:
                        blockBrush[i].GradientOrigin = new Point(0.5, 0);
                        break;
                    case 1:
                        blockBrush[i].GradientOrigin = new Point(0.9, 0.1);
                        break;
                    case 2:
                        blockBrush[i].GradientOrigin = new Point(1, 0.5);
                        break;
                    case 3:
                        blockBrush[i].GradientOrigin = new Point(0.9, 0.9);
                        break;
                    case 4:
                        blockBrush[i].GradientOrigin = new Point(0.5, 1);
                        break;
                    case 5:
                        blockBrush[i].GradientOrigin = new Point(0.1, 0.9);
                        break;
                    case 6:
                        blockBrush[i].GradientOrigin = new Point(0, 0.5);
                        break;
                    case 7:
                        blockBrush[i].GradientOrigin = new Point(0.1, 0.1);
                        break;
                }
                // These stops form a small yellow and white dot with a thin black ring. It turns
                // transparent at 0.4, so the player brush underneath shows through.
                blockBrush[i].GradientStops.Add(new GradientStop() { Offset = 0.0, Color = Colors.Yellow });
                blockBrush[i].GradientStops.Add(new GradientStop() { Offset = 0.2, Color = Colors.White });
                blockBrush[i].GradientStops.Add(new GradientStop() { Offset = 0.25, Color = Colors.Black });
                blockBrush[i].GradientStops.Add(new GradientStop() { Offset = 0.30, Color = Colors.White });
                blockBrush[i].GradientStops.Add(new GradientStop() { Offset = 0.4, Color = Colors.Transparent });
            }

            // create block brushes
            for (int i = 0; i < 16; i++)
            {
                blockBrushes[i] = new VisualBrush();

                // Entries 0 to 7 belong to the home team and 8 to 15 to the away team.
                int team = i / 8;
                int direction = i % 8;

                // Both teams share the same gradient object for a given direction. Each entry also
                // shares its team's active player brush as its background.
                Border border = new Border() { Background = playerBrushes[(int)BrushTypes.HomeActive + team] };
                blockBrushes[i].Visual = border;

                Rectangle rect = new Rectangle() { Fill = blockBrush[direction], Width = 1, Height = 1 };
                border.Child = rect;
            }
        }
    }
}
