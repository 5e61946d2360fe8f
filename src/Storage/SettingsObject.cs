/*
 * Holds the user's settings and uses INotifyPropertyChanged to tell data bindings when some of
 * them change. The active theme is one Theme object kept for this object's whole life. Choosing a
 * theme by name looks it up in Themes and copies its name and colours into that object, so
 * anything bound to Theme keeps the same reference. Set copies every setting from another
 * instance, and Equals compares the settings value by value.
 */
using BB2Replayer.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BB2Replayer.Storage
{
    public class SettingsObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string PropertyText)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyText));
        }

        public Dictionary<string, Theme> Themes { get; set; } = new Dictionary<string, Theme>();
        /// <summary>
        /// Created from the Dark preset and never replaced; the Theme setter copies into this
        /// object instead.
        /// </summary>
        private Theme theme = new Theme(PresetTheme.Dark);
        public Theme Theme {
            get { return this.theme; }
            // Private, so it is reached only through ActiveThemeName and Set. It copies the name
            // and colours into the existing theme, then raises both ActiveThemeName and Theme,
            // because the name that ActiveThemeName reports comes from this theme.
            private set
            {
                this.theme.Set(value);
                OnPropertyChanged("ActiveThemeName");
                OnPropertyChanged("Theme");
            }
        }

        public string DefaultServer { get; set; } = "";
        public int DefaultPort { get; set; }
        public bool ShowLogOnStartup { get; set; }
        private string dataDir = "";
        public string DataDir
        {
            get { return this.dataDir; }
            set
            {
                this.dataDir = value;
                OnPropertyChanged("DataDir");
            }
        }
        /// <summary>
        /// Zero ticks, which is the same as DateTime.MinValue.
        /// </summary>
        public DateTime DataDirLastImported { get; set; } = new DateTime(0);
        public bool AutoDiscovery { get; set; } = true;
        public int MaxJobs { get; set; } = 4;

        private List<string> servers = new List<string>();
        public List<string> Servers
        {
            get { return servers; }
            set
            {
                this.servers = value;
                OnPropertyChanged("Servers");
            }
        }

        /// <summary>
        /// Reading returns the current theme's name rather than a stored string. Writing needs a
        /// key present in Themes and throws otherwise, leaving the current theme unchanged; with
        /// keys "Dark" and "Light", setting "Dark" copies Themes["Dark"] into Theme.
        /// </summary>
        public string ActiveThemeName
        {
            get { return this.Theme.Name; }
            set
            {
                if (Themes.Keys.Contains(value))
                {
                    this.Theme = Themes[value];
                }
                else
                {
                    throw new Exception("Tried to set invalid theme " + value);
                }
            }
        }

        private List<int> leagueSubscriptions = new List<int>();
        public List<int> LeagueSubscriptions
        {
            get { return leagueSubscriptions; }
            set
            {
                this.leagueSubscriptions = value;
                OnPropertyChanged("LeagueSubscriptions");
            }
        }

        private List<int> leagueUnSubscriptions = new List<int>();
        public List<int> LeagueUnSubscriptions
        {
            get { return leagueUnSubscriptions; }
            set
            {
                this.leagueUnSubscriptions = value;
                OnPropertyChanged("LeagueUnSubscriptions");
            }
        }

        /// <summary>
        /// Assigns the other object's Themes, Servers and league lists by reference, so afterwards
        /// both objects share those collections; only the theme is copied, into this object's own
        /// Theme. Only DataDir, Servers, Theme (with ActiveThemeName) and the league lists raise
        /// PropertyChanged here; the plain auto-properties raise nothing.
        /// </summary>
        public void Set(SettingsObject other)
        {
            Themes = other.Themes;
            DefaultServer = other.DefaultServer;
            DefaultPort = other.DefaultPort;
            ShowLogOnStartup = other.ShowLogOnStartup;
            DataDir = other.DataDir;
            DataDirLastImported = other.DataDirLastImported;
            AutoDiscovery = other.AutoDiscovery;
            MaxJobs = other.MaxJobs;
            Servers = other.Servers;
            Theme = other.Theme;
            LeagueSubscriptions = other.leagueSubscriptions;
            LeagueUnSubscriptions = other.leagueUnSubscriptions;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Lists and Themes are compared with SequenceEqual, so the same items in a different order
        /// count as different. The theme is compared by ActiveThemeName only, not by its colours.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SettingsObject;
            if(other == null)
            {
                return false;
            }
            if(Themes.SequenceEqual(other.Themes) == false)
            {
                return false;
            }
            if(DefaultServer != other.DefaultServer)
            {
                return false;
            }
            if(DefaultPort != other.DefaultPort)
            {
                return false;
            }
            if(ShowLogOnStartup != other.ShowLogOnStartup)
            {
                return false;
            }
            if(DataDir != other.DataDir)
            {
                return false;
            }
            if(DataDirLastImported != other.DataDirLastImported)
            {
                return false;
            }
            if(AutoDiscovery != other.AutoDiscovery)
            {
                return false;
            }
            if(MaxJobs != other.MaxJobs)
            {
                return false;
            }
            if(Servers.SequenceEqual(other.Servers) == false)
            {
                return false;
            }
            if(ActiveThemeName != other.ActiveThemeName)
            {
                return false;
            }
            if(LeagueSubscriptions.SequenceEqual(other.LeagueSubscriptions) == false)
            {
                return false;
            }
            if(LeagueUnSubscriptions.SequenceEqual(other.LeagueUnSubscriptions) == false)
            {
                return false;
            }
            return true;
        }
    }
}
