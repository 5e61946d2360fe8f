/*
 * Represents a named colour scheme as a dictionary of colour strings keyed by name, and exposes
 * each colour to data bindings through a read-only property and INotifyPropertyChanged. A theme is
 * filled from a built-in preset, parsed from a "Key:Value;" string like the one ToString produces,
 * or copied from another theme. Set updates an existing object in place. NotifyChanged then raises
 * a change for the name and for each ThemeColour name, and it can ask the main window to redraw,
 * so views bound to one long-lived theme refresh without rebinding.
 */
using BB2Replayer.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BB2Replayer.UI
{
    public class Theme : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances; each constructor takes the next value as its Instance number,
        /// which Set uses to detect copying onto itself.
        /// </summary>
        private static int instances = 0;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string PropertyText)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyText));
        }

        public int Instance { get; private set; }
        /// <summary>
        /// Kept until a preset, a parsed string or a copied theme supplies a name.
        /// </summary>
        public string Name { get; set; } = "ERROR";
        Dictionary<string, string> colors = new Dictionary<string, string>();

        public Theme(PresetTheme preset = PresetTheme.Dark)
        {
            this.Instance = instances++;
            SetPresetTheme(preset);
        }

        /// <summary>
        /// Parsing only logs bad entries. Colours absent from the string stay missing, and their
        /// properties then throw KeyNotFoundException.
        /// </summary>
        public Theme(Logger logger, string themeString)
        {
            this.Instance = instances++;
            ParseFromString(logger, themeString);
        }

        public Theme(Theme other)
        {
            this.Instance = instances++;
            Set(other);
        }

        private void SetPresetTheme(PresetTheme preset)
        {
            switch (preset) {
                case PresetTheme.Dark:
                    Name = preset.GetLabel();
                    Colors["Foreground"] = "#ffdcdcdc";
                    Colors["ForegroundInactive"] = "#7fdcdcdc";
                    Colors["Background"] = "#ff1e1e1e";
                    Colors["Highlight"] = "#ff7eb4ea";
                    Colors["HighlightShade"] = "#0f7eb4ea";
                    Colors["ControlForeground"] = "#ffdcdcdc";
                    Colors["ControlHighlight"] = "#ff4f4f51";
                    Colors["ControlHighlight2"] = "#ff9f9fa2";
                    Colors["ControlBackground"] = "#ff2d2d30";
                    Colors["Border"] = "#ffabadb3";
                    Colors["Fail"] = "#ffff0000";
                    // The team colours are derived from HSV values that differ only in hue, rather
                    // than written as hex.
                    Colors["HomeTeam"] = ColorUtils.HsvToRgbHex(new ColorUtils.HsvColor() { H = 0.6, S = 0.5, V = 1 });
                    Colors["AwayTeam"] = ColorUtils.HsvToRgbHex(new ColorUtils.HsvColor() { H = 0.1, S = 0.5, V = 1 });
                    Colors["PositiveNumber"] = "#FF8CFF7F";
                    Colors["NegativeNumber"] = "#FF7F7F";
                    break;

                case PresetTheme.Light:
                    Name = preset.GetLabel();
                    Colors["Foreground"] = "#ff000000";
                    Colors["ForegroundInactive"] = "#7f000000";
                    Colors["Background"] = "#ffffffff";
                    Colors["Highlight"] = "#ff0f62a7";
                    Colors["HighlightShade"] = "#0f569cd6";
                    Colors["ControlForeground"] = "#ff000000";
                    Colors["ControlHighlight"] = "#ffc0c0c0";
                    Colors["ControlHighlight2"] = "#ffa0a0a0";
                    Colors["ControlBackground"] = "#ffdddddd";
                    Colors["Border"] = "#ffabadb3";
                    Colors["Fail"] = "#ffff0000";
                    Colors["HomeTeam"] = "#ff7fc9ff";
                    Colors["AwayTeam"] = "#ffff7f7f";
                    Colors["PositiveNumber"] = "#ff00ff00";
                    Colors["NegativeNumber"] = "#ffff0000";
                    break;

                default:
                    // Reached for any PresetTheme value other than Dark and Light.
                    throw new Exception("Invalid theme preset " + preset.ToString());
            }
            // Runs after the switch, so the final Name is the enum member's name, replacing the
            // label assigned inside the case.
            Name = preset.ToString();
            NotifyChanged();
        }

        /// <summary>
        /// Raises Name and every ThemeColour member name, so bindings on properties with those
        /// names read Colors again. With includeAdorners true it also asks the running App's main
        /// window to redraw, and skips this when there is no App or no window yet.
        /// </summary>
        public void NotifyChanged(bool includeAdorners = true)
        {
            OnPropertyChanged("Name");
            foreach(string change in Enum.GetNames(typeof(ThemeColour)))
            {
                OnPropertyChanged(change);
            }
            if (includeAdorners)
            {
                var app = System.Windows.Application.Current as App;
                if (app != null && app.MainWindowInstance != null)
                {
                    app.MainWindowInstance.Redraw();
                }
            }
        }

        public Dictionary<string, string> Colors
        {
            get { return this.colors; }
            // Replacing the whole dictionary raises only Colors, not the per-colour names, which
            // need NotifyChanged.
            set 
            { 
                this.colors = value; 
                OnPropertyChanged("Colors");
            }
        }

        /// <summary>
        /// Copies in place: other's Name and each of its colours overwrite this theme's entries,
        /// while keys that only this theme has stay. Equal Instance numbers mean the same object,
        /// so the copy and its notifications are skipped.
        /// </summary>
        internal void Set(Theme other)
        {
            if(this.Instance == other.Instance)
            {
                return;
            }
            Name = other.Name;
            foreach(KeyValuePair<string, string> kvp in other.Colors)
            {
                this.Colors[kvp.Key] = kvp.Value;
            }
            NotifyChanged();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Theme;
            if(other == null)
            {
                return false;
            }
            // Names compare exactly. Equal counts, plus every key of other being found here, mean
            // both hold the same key set. Colour values compare ignoring case, so "#FF7F7F" equals
            // "#ff7f7f".
            if(this.Name != other.Name || this.Colors.Count != other.Colors.Count)
            {
                return false;
            }
            foreach(KeyValuePair<string, string> kvp in other.Colors)
            {
                if (!this.Colors.TryGetValue(kvp.Key, out string colour) || !colour.Equals(kvp.Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Produces "Name:Dark;Foreground:#ffdcdcdc;..." with each pair ending in ';', the form
        /// that ParseFromString splits.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Name:" + this.Name + ";");
            foreach(KeyValuePair<string, string> kvp in this.Colors)
            {
                sb.Append(kvp.Key + ":" + kvp.Value + ";");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits on ';' into entries and each entry on ':', using only the first two parts; an
        /// entry without ':' is logged and skipped. The Name key matches in any case, while colour
        /// keys must match a ThemeColour member name exactly; anything else is logged and ignored.
        /// For example, "Name:Mine;Background:#ff000000" sets Name to "Mine" and sets one colour.
        /// </summary>
        private void ParseFromString(Logger logger, string themeString)
        {
            string[] settings = themeString.Split(';');
            foreach(string setting in settings)
            {
                string[] keyValue = setting.Split(':');
                if(keyValue.Length < 2)
                {
                    logger.Error("Malformed setting in custom theme: " + setting);
                    continue;
                }
                if (keyValue[0].Equals("Name", StringComparison.InvariantCultureIgnoreCase))
                {
                    Name = keyValue[1];
                }
                else if(Enum.GetNames(typeof(ThemeColour)).Contains(keyValue[0]))
                {
                    Colors[keyValue[0]] = keyValue[1];
                }
                else
                {
                    logger.Error("Unrecognized setting in custom theme: " + setting);
                }
            }
        }

        /// <summary>
        /// Each getter reads Colors directly and throws KeyNotFoundException if the key is absent.
        /// </summary>
        public string Foreground { get {  return Colors["Foreground"]; } }
        public string ForegroundInactive { get { return Colors["ForegroundInactive"]; } }
        public string Background { get { return Colors["Background"]; } }
        public string Highlight { get { return Colors["Highlight"]; } }
        public string HighlightShade { get { return Colors["HighlightShade"]; } }
        public string ControlForeground { get { return Colors["ControlForeground"]; } }
        public string ControlBackground { get { return Colors["ControlBackground"]; } }
        public string ControlHighlight { get { return Colors["ControlHighlight"]; } }
        public string ControlHighlight2 { get { return Colors["ControlHighlight2"]; } }
        public string Border { get { return Colors["Border"]; } }
        public string Fail { get { return Colors["Fail"]; } }
        public string HomeTeam { get { return Colors["HomeTeam"]; } }
        public string AwayTeam { get { return Colors["AwayTeam"]; } }
        public string PositiveNumber { get { return Colors["PositiveNumber"]; } }
        public string NegativeNumber { get { return Colors["NegativeNumber"]; } }

    }
}
