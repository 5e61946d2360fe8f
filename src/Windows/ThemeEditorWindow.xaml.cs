/*
 * Provides a theme editor that compares the settings' current theme with backupTheme, a snapshot
 * of the last saved state. That comparison enables the Save command and triggers the
 * unsaved-changes prompt when the window closes. Save either overwrites the theme being edited or
 * stores a renamed copy and activates it, then retakes the snapshot. Discarding copies the
 * snapshot back into the current theme. PopulateThemeControls builds one swatch per ThemeColour,
 * and clicking a swatch picks the colour the view model edits. The colour wheel, mouse wheel and
 * text boxes then set hue, saturation and alpha on the view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using BB2Replayer.ViewModel.ThemeEditor;
using BB2Replayer.Storage;
using BB2Replayer.UI;
using BB2Replayer.Utils;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Interaction logic for ThemeEditorWindow.xaml
    /// </summary>
    public partial class ThemeEditorWindow : Window
    {
        private Logger logger;

        /// <summary>
        /// Taken from the running App when the window is constructed.
        /// </summary>
        public Settings Settings { get; set; } = (Application.Current as App).Settings;

        public ThemeEditorViewModel ViewModel = new ThemeEditorViewModel();

        /// <summary>
        /// Backup theme that is not edited in the UI, but directly in the App.Settings.Theme, replaces this theme when SaveCommand is Executed
        /// </summary>
        private Theme backupTheme = new Theme(PresetTheme.Dark);

        public ThemeEditorWindow(Logger loggerParam)
        {
            InitializeComponent();
            this.logger = loggerParam;

            PopulateThemeControls();
            // The snapshot is taken when the editor opens; every later comparison and discard
            // measures against it.
            backupTheme.Set(Settings.Theme);

            this.DataContext = ViewModel;
            ViewModel.ThemeBeingEdited = Settings.Current.ActiveThemeName;

            ViewModel.ColorBeingPicked = ThemeColour.Foreground.ToString();
            // Colors is keyed by ThemeColour names. The stored string must be a format
            // ColorConverter accepts, such as "#FF000000", or the cast fails.
            ViewModel.Color = (Color)ColorConverter.ConvertFromString(Settings.Theme.Colors[ViewModel.ColorBeingPicked]);
        }

        private void PopulateThemeControls()
        {
            Int32 scale = 4;
            // With scale 4, each tile is 8×8 units.
            Int32 tileSize = scale * 2;

            var checkerboard = new DrawingBrush
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, tileSize, tileSize),
                ViewportUnits = BrushMappingMode.Absolute,
                Drawing = new GeometryDrawing
                {
                    Brush = Brushes.LightGray,
                    Geometry = Geometry.Parse($"M0,0 H{scale} V{scale} H{tileSize} V{tileSize} H{scale} V{scale} H0Z"),
                }
            };

            foreach (string name in Enum.GetNames(typeof(ThemeColour)))
            {
                // The row index is read before the row is added, so each enum name gets the new
                // row at that index.
                Int32 row = GridTheme.RowDefinitions.Count;

                GridTheme.RowDefinitions.Add(new RowDefinition());

                var label = UiUtils.CreateTextBlock(name);
                label.FontSize = 18;
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                GridTheme.Children.Add(label);

                // The same checkerboard brush is shared by every swatch's border and background.
                var colorDisplayBorder = new Border
                {
                    BorderThickness = new Thickness(2),
                    BorderBrush = checkerboard,
                    Background = checkerboard,
                };
                Grid.SetColumn(colorDisplayBorder, 1);
                Grid.SetRow(colorDisplayBorder, row);
                colorDisplayBorder.Height = 30;
                colorDisplayBorder.Width = 50;
                colorDisplayBorder.Margin = new Thickness(25, 0, 10, 0);
                GridTheme.Children.Add(colorDisplayBorder);

                var colorDisplayRect = new Rectangle
                {
                    Height = 30,
                    Width = 50,
                    Name = name
                };

                // The path is resolved against the inherited data context, which the constructor
                // sets to ViewModel only after this method runs.
                colorDisplayRect.SetBinding(Rectangle.FillProperty, new Binding($"App.Settings.Theme.{name}"));

                colorDisplayRect.MouseDown += Rect_MouseDown;

                colorDisplayBorder.Child = colorDisplayRect;
            }
        }

        private void Rect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var tempRect = sender as Rectangle;

            ViewModel.ColorBeingPicked = tempRect.Name;
            // Loads the clicked swatch's stored colour into the view model so the editing controls
            // start from it.
            ViewModel.Color = (Color)ColorConverter.ConvertFromString(Settings.Theme.Colors[tempRect.Name]);

            logger.Log($"Configuring color {ViewModel.ColorBeingPicked}", LogEntryType.Normal);
        }

        private void SaveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is enabled only while the current theme differs from the snapshot.
            e.CanExecute = !backupTheme.Equals(Settings.Current.Theme);
        }

        private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
        }

        private void Save()
        {
            // Preset names are refused outright, so saving a change to a preset needs a different
            // name.
            if (Enum.GetNames(typeof(PresetTheme)).Contains(ViewModel.ThemeBeingEdited))
            {
                MessageBox.Show($"You cannot change preset theme {ViewModel.ThemeBeingEdited}, since it is read-only. You will need to save under another name",
                    "Cannot overwrite preset", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Same name as the snapshot means the open theme is saved in place; the inner check
            // only logs a mismatch and carries on.
            if (ViewModel.ThemeBeingEdited == backupTheme.Name)
            {
                if (ViewModel.ThemeBeingEdited != Settings.Theme.Name)
                {
                    logger.Error("Something went wrong, we believe we're editing the same theme, but we have different ones:");
                    logger.Error("  ViewModel.ThemeBeingEdited: " + ViewModel.ThemeBeingEdited);
                    logger.Error("  App.Settings.Theme.Name: " + Settings.Theme.Name);
                    logger.Error("  backupTheme.Name: " + backupTheme.Name);
                }

                logger.Log($"Overwriting current theme {Settings.Theme.Name}", LogEntryType.Normal);

                Settings.AddTheme(Settings.Theme);
                // Retaking the snapshot turns off Save until the next edit.
                backupTheme.Set(Settings.Theme);
                
                return;
            }

            logger.Log($"Saving new theme {ViewModel.ThemeBeingEdited}", LogEntryType.Normal);

            Theme tempTheme = new Theme(PresetTheme.Dark);
            tempTheme.Set(Settings.Theme);
            tempTheme.Name = ViewModel.ThemeBeingEdited;

            Settings.AddTheme(tempTheme);

            // Puts the snapshot's values back into the theme that was open, so only the new named
            // copy keeps the edits. Then the copy is made active and becomes the new snapshot.
            Settings.Current.Theme.Set(backupTheme);
            Settings.SetActiveTheme(ViewModel.ThemeBeingEdited);
            backupTheme.Set(Settings.Theme);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!backupTheme.Equals(Settings.Current.Theme)) // There are unsaved changes, do you want to save them?
            {
                if (Enum.GetNames(typeof(PresetTheme)).Contains(ViewModel.ThemeBeingEdited)) // Cannot overwrite preset theme, only save as new
                {
                    var tempResult = MessageBox.Show($"You cannot change preset theme {ViewModel.ThemeBeingEdited}, since it is read-only. You will need to save under another name. Do you still want to close the theme editor and discard all your changes?",
                        "Unsaved changes", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                    switch (tempResult)
                    {
                        case MessageBoxResult.OK:
                            // OK discards the edits by restoring the snapshot; Cancel keeps the
                            // window open.
                            Settings.Current.Theme.Set(backupTheme);
                            break;

                        case MessageBoxResult.Cancel:
                            e.Cancel = true;
                            break;
                    }
                    return;
                }

                var result = MessageBox.Show($"There are unsaved changes to theme {ViewModel.ThemeBeingEdited}, do you wish to save them before closing?",
                    "Unsaved changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        logger.Log($"Saving theme {ViewModel.ThemeBeingEdited}", LogEntryType.Normal);
                        // Preset themes were handled above, so Save's preset refusal cannot occur
                        // here.
                        Save();
                        break;

                    case MessageBoxResult.No:
                        Settings.Current.Theme.Set(backupTheme);
                        break;

                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void AlwaysCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ColorWheelMouseEvent(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var tempWheel = sender as Ellipse;
                var clickPosition = e.GetPosition(tempWheel);

                // Center the point to be around 0,0
                Point imagePolarPosition = new Point
                {
                    X = (clickPosition.X - tempWheel.ActualWidth / 2) / (tempWheel.ActualWidth * 0.5),// -1 -> 1
                    Y = (tempWheel.ActualHeight / 2 - clickPosition.Y) / (tempWheel.ActualHeight * 0.5)// -1 -> 1
                };

                Point reference = new Point(-1, 0); // Left
                
                // This gives π − θ, where θ is the point's angle from the positive x axis, so hue
                // becomes θ/2π in [0,1). For example, the right edge (1,0) gives 0, the top (0,1)
                // gives 0.25 and the left (-1,0) gives 0.5.
                Double angle = Math.Atan2(reference.Y, reference.X) - Math.Atan2(imagePolarPosition.Y, imagePolarPosition.X);
                Double hue = 2 * Math.PI - angle;
                hue = ((hue + Math.PI) % (2 * Math.PI)) / (2 * Math.PI);

                // Saturation is the distance from the centre, which is 1 on the ellipse's edge
                // along either axis.
                Double saturation = Point.Subtract(imagePolarPosition, new Point(0, 0)).Length;

                ViewModel.H = hue;
                ViewModel.S = saturation;
            }
        }

        private void TextBox_Any(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            var property = TextBox.TextProperty;

            // Pushes the text to its bound source on every key event rather than waiting for focus
            // loss; text boxes without a binding are skipped.
            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textBox, property);

            bindingExpression?.UpdateSource();
        }

        private void TextBox_Enter(object sender, KeyEventArgs e)
        {
            // Unlike TextBox_Any, this handler pushes the value only when Return is pressed.
            if (e.Key == Key.Return)
            {
                TextBox textBox = (TextBox)sender;

                var property = TextBox.TextProperty;

                BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textBox, property);

                bindingExpression?.UpdateSource();
            }
        }

        private void ColorWheelMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double tempA = ViewModel.A;

            // A standard wheel notch has a Delta of 120, which changes alpha by 0.012; scrolling
            // up raises opacity.
            tempA += e.Delta * 0.0001; // scroll
            tempA = Math.Min(1.0, tempA); // Not above fully opaque
            tempA = Math.Max(0.0, tempA); // Not below fully transparent

            ViewModel.A = tempA;
        }
    }
}
