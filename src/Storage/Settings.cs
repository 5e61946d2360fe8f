/*
 * Keeps the application settings in memory and in a semicolon-terminated key=value text file under
 * the user's Documents folder, and raises change notifications so bound UI can follow theme
 * changes. The constructor registers the preset themes, reads the file line by line through the
 * small parsing helpers, falls back to built-in values for missing or out-of-range entries, then
 * unsubscribes the ignored leagues and writes the file back. Save rebuilds the whole file from
 * Current on every call. Theme, subscription and Current setters all go through the one shared
 * SettingsObject held in current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BB2Replayer.UI;
using BB2Replayer.Utils;

namespace BB2Replayer.Storage
{
    /// <summary>
    /// Holds the single SettingsObject and is registered on the logger as that logger's Settings
    /// during construction.
    /// </summary>
    public class Settings : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// File name joined onto SettingsFolder to form settingsFilePath, in both the constructor
        /// and Reset.
        /// </summary>
        private const string settingsFile = "settings.ini";

        private Logger logger;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when no handler is
        /// attached.
        /// </summary>
        public void OnPropertyChanged(string PropertyText)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyText));
            }
        }

        /// <summary>
        /// Reads through Current, so it reflects whatever ActiveThemeName currently selects.
        /// </summary>
        public Theme Theme { get { return Current.Theme; } }
        /// <summary>
        /// Returns a new list of the theme keys, presets included, so callers get a snapshot rather
        /// than the live key collection.
        /// </summary>
        public IEnumerable<string> ThemesValues { get { return Current.Themes.Keys.ToList<string>(); } }
        public void AddTheme(Theme theme) 
        {
            // Stores a new Theme built from the argument, keyed by its Name, replacing any entry
            // with the same name; it is not saved until Save runs.
            Current.Themes[theme.Name] = new Theme(theme);
            OnPropertyChanged("ThemesValues");
        }
        /// <summary>
        /// Only stores the name and notifies "Theme"; the Theme getter resolves it through Current.
        /// </summary>
        public void SetActiveTheme(string name) { Current.ActiveThemeName = name; OnPropertyChanged("Theme"); }

        public SettingsObject Current 
        {
            get => current; 
            set
            {
                // Passes the value to current.Set instead of replacing the reference, so code
                // holding the same SettingsObject keeps seeing the live settings.
                current.Set(value);
                OnPropertyChanged("Theme");
                // Every assignment persists at once and then pushes MaxJobs to the replay parser,
                // so the job limit follows the saved value.
                Save();
                BB2Replayer.Replay.ReplayParser.SetMaxJobs(current.MaxJobs);
            }
        }

        public void Save()
        {
            try
            {           
                logger.Header("Saving settings");
                string settingsString = "";
                // Each scalar line ends with ';', which GetSettingValue treats as the end of the
                // value; for example MaxJobs 4 is written as "MaxJobs=4;".
                settingsString += "DataDir=" + Current.DataDir + ";" + Environment.NewLine;
                settingsString += "DataDirLastImported=" + Current.DataDirLastImported.ToBinary().ToString() + ";" + Environment.NewLine;
                settingsString += "AutoDiscovery=" + Current.AutoDiscovery.ToString() + ";" + Environment.NewLine;
                settingsString += "MaxJobs=" + Current.MaxJobs.ToString() + ";" + Environment.NewLine;
                settingsString += "DefaultServer=" + Current.DefaultServer + ";" + Environment.NewLine;
                settingsString += "DefaultPort=" + Current.DefaultPort.ToString() + ";" + Environment.NewLine;
                // List lines put ';' after every item, including the last, because the list
                // readers only take text that sits before a ';'.
                settingsString += "Servers=";
                foreach (string server in Current.Servers)
                {
                    settingsString += server + ";";
                }
                settingsString += Environment.NewLine;
                settingsString += "ShowLogOnStartup=" + Current.ShowLogOnStartup.ToString() + ";" + Environment.NewLine;
                settingsString += "ActiveThemeName=" + Current.ActiveThemeName + ";" + Environment.NewLine;
                settingsString += "LeagueSubscriptions=";
                foreach (int leagueSubscription in Current.LeagueSubscriptions)
                {
                    settingsString += leagueSubscription.ToString() + ";";
                }
                settingsString += Environment.NewLine;
                settingsString += "LeagueUnSubscriptions=";
                foreach (int leagueSubscription in Current.LeagueUnSubscriptions)
                {
                    settingsString += leagueSubscription.ToString() + ";";
                }
                settingsString += Environment.NewLine;
                foreach (KeyValuePair<string, Theme> item in Current.Themes)
                {
                    // Preset themes are skipped since the constructor recreates them from
                    // PresetTheme on every start.
                    if (Enum.GetNames(typeof(PresetTheme)).Contains(item.Key))
                    {
                        continue;
                    }
                    // A key that differs from the theme's Name is logged but still written; on
                    // reload the theme is keyed by its Name.
                    if (!item.Key.Equals(item.Value.Name))
                    {
                        logger.Error("Theme key " + item.Key + " does not match name in theme " + item.Value.Name + "!");
                    }
                    settingsString += "CustomTheme=" + item.Value.ToString() + Environment.NewLine;
                }
                // Creates the settings folder first so the write does not fail on a first run.
                System.IO.Directory.CreateDirectory(SettingsFolder);
                File.WriteAllText(settingsFilePath, settingsString);
            }
            catch (Exception exception)
            {
                // Failures are reported through UiUtils.ErrorMessage rather than thrown, so
                // callers such as the Current setter carry on.
                UiUtils.ErrorMessage(logger, "Failed to save settings file " + settingsFilePath + "\n\n" + exception.Message);
            }
        }

        /// <summary>
        /// Restores the file location and defaults for paths, import time, servers, port,
        /// subscriptions, AutoDiscovery and MaxJobs; themes, ActiveThemeName and ShowLogOnStartup
        /// keep their values. It does not save.
        /// </summary>
        public void Reset()
        {
            try
            {
                string Documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SettingsFolder = Documents + "\\bb2replayer";
                settingsFilePath = SettingsFolder + @"\" + settingsFile;
                Current.DataDir = Documents + "\\bb2replayer\\data";
                // Zero ticks, the same value subscription changes write to DataDirLastImported.
                Current.DataDirLastImported = new DateTime(0);
                Current.DefaultServer = builtinServer;
                Current.DefaultPort = builtinPort;
                Current.Servers = new List<string>(new string[1] { Current.DefaultServer });
                Current.LeagueSubscriptions = new List<int>();
                Current.LeagueUnSubscriptions = new List<int>();
                current.AutoDiscovery = true;
                current.MaxJobs = 4;
            }
            catch (Exception exception)
            {
                UiUtils.ErrorMessage(logger, "Failed to reset settings to default, something has gone seriously wrong. Try deleting the bb2replayer in AppData. Exception:\n" + exception.ToString());
            }
        }

        /// <summary>
        /// Fallbacks used by Reset and by the constructor's checks when the file gives no usable
        /// server or port.
        /// </summary>
        private string builtinServer = "game-server.example";
        private int builtinPort = 8825;
        private string settingsFilePath = "";
        public string SettingsFolder { get; private set; } = "";
        
        private SettingsObject current = new SettingsObject();

        public Settings(Logger logger_)
        {
            logger = logger_;
            logger.Settings = this;
            try
            {
                // Presets are added before the file is read, so a CustomTheme line with a preset's
                // name replaces that entry.
                foreach (PresetTheme preset in Enum.GetValues(typeof(PresetTheme)))
                {
                    Current.Themes[preset.ToString()] = new Theme(preset);
                }
                string Documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SettingsFolder = Documents + "\\bb2replayer";
                settingsFilePath = SettingsFolder + @"\" + settingsFile;
                // Dark is applied unless an ActiveThemeName line overrides it.
                string activeTheme = PresetTheme.Dark.ToString();

                // Read
                try
                {
                    // A missing or unreadable file throws here and is swallowed by the empty catch
                    // below, leaving the defaults for the checks that follow.
                    foreach (string line in File.ReadAllLines(settingsFilePath))
                    {
                        try
                        {
                            // Only the name is lowercased for matching; values are taken from the
                            // original line, so their case is kept.
                            switch (GetSettingName(line.ToLower()))
                            {
                                case ("defaultserver"):
                                    Current.DefaultServer = GetSettingValue(line);
                                    break;
                                case ("defaultport"):
                                    Current.DefaultPort = int.Parse(GetSettingValue(line));
                                    break;
                                case ("datadir"):
                                    Current.DataDir = GetSettingValue(line);
                                    break;
                                case ("datadirlastimported"):
                                    Current.DataDirLastImported = DateTime.FromBinary(long.Parse(GetSettingValue(line)));
                                    break;
                                case ("autodiscovery"):
                                    Current.AutoDiscovery = bool.Parse(GetSettingValue(line));
                                    break;
                                case ("maxjobs"):
                                    Current.MaxJobs = int.Parse(GetSettingValue(line));
                                    break;
                                case ("servers"):
                                    Current.Servers = GetSettingValueListString(line);
                                    break;
                                case ("showlogonstartup"):
                                    Current.ShowLogOnStartup = bool.Parse(GetSettingValue(line));
                                    break;
                                case ("activethemename"):
                                    activeTheme = GetSettingValue(line);
                                    break;
                                case ("customtheme"):
                                    Theme theme = new Theme(logger, GetSettingValue(line));
                                    Current.Themes[theme.Name] = theme;
                                    break;
                                case ("leaguesubscriptions"):
                                    Current.LeagueSubscriptions = GetSettingValueListInt(line);
                                    break;
                                case ("leagueunsubscriptions"):
                                    Current.LeagueUnSubscriptions = GetSettingValueListInt(line);
                                    break;
                                // A "Theme" key is accepted and ignored rather than reported as
                                // unrecognized.
                                case ("theme"):
                                    break;
                                default:
                                    throw new Exception("Unrecognized setting: " + GetSettingName(line));
                            }
                        }
                        catch (Exception exception)
                        {
                            // One bad line is logged and skipped; that setting keeps its earlier
                            // value and the other lines still load.
                            logger.Error("Invalid line in " + settingsFilePath + ":" + Environment.NewLine + line + Environment.NewLine + Environment.NewLine + exception.Message);
                        }
                    }
                }
                catch
                {

                }

                // Sanitize values
                if ("" == Current.DefaultServer)
                {
                    Current.DefaultServer = builtinServer;
                }

                // Values of zero or below fall back to builtinPort.
                if (Current.DefaultPort <= 0)
                {
                    Current.DefaultPort = builtinPort;
                }

                // An empty server list, for example from a "Servers=" line with no ';', gets the
                // default server so the list is never left empty.
                if (Current.Servers.Count == 0)
                {
                    Current.Servers.Add(Current.DefaultServer);
                }

                if ("" == Current.DataDir)
                {
                    Current.DataDir = Documents + "\\bb2replayer\\data";
                }
                // Clamps MaxJobs to at least 1, so "MaxJobs=0;" loads as 1.
                if (Current.MaxJobs < 1)
                {
                    Current.MaxJobs = 1;
                }
                try
                {
                    // Failures here are logged and do not abort the import.
                    SetActiveTheme(activeTheme);
                }
                catch (Exception exception)
                {
                    logger.Error("Reverting to default theme: " + exception.Message);
                }

                logger.Header("Settings imported");
            }
            catch (Exception exception)
            {
                logger.Error("Failed to load settings, reverting to default: " + exception.Message);
                // Any other failure during loading resets everything Reset covers to defaults.
                this.Reset();
            }
            // Runs after both a normal load and a reset, so ignored leagues always end up
            // unsubscribed; UnsubscribeLeague may save once per changed id before the final Save.
            UnsubscribeLeagues(BB2Replayer.Utils.FileUtils.IgnoredLeagues);
            Save();
        }

        /// <summary>
        /// Splits the text after the only '=' into the pieces that sit before each ';'. For
        /// "Servers=a;b;" with '=' at 7, the first pass takes index 8 to 9 giving "a", the second
        /// takes 10 to 11 giving "b", and the loop stops when no ';' follows 11. Text after the
        /// last ';' is dropped and ";;" yields an empty string.
        /// </summary>
        List<string> GetSettingValueListString(string line)
        {
            List<string> items = new List<string>();
            int firstEqualsPos = line.IndexOf('=');
            // Rejects a line with no '=' (index -1) or an empty name ('=' at index 0).
            if (firstEqualsPos <= 0)
            {
                throw new Exception("Invalid index of first equals sign: " + firstEqualsPos.ToString());
            }
            if (line.IndexOf('=') != line.LastIndexOf('='))
            {
                throw new Exception("Multiple equal signs on same line");
            }
            for (int left = firstEqualsPos, right = 0; line.IndexOf(';', left + 1) > left; left = right)
            {
                right = line.IndexOf(';', left + 1);
                items.Add(line.Substring(left + 1, right - left - 1));

            }
            return items;
        }

        /// <summary>
        /// Same splitting as GetSettingValueListString, but each piece goes through int.Parse, so
        /// an empty or non-numeric piece throws and the whole line is logged as invalid by the
        /// caller.
        /// </summary>
        List<int> GetSettingValueListInt(string line)
        {
            List<int> items = new List<int>();
            int firstEqualsPos = line.IndexOf('=');
            if (firstEqualsPos <= 0)
            {
                throw new Exception("Invalid index of first equals sign: " + firstEqualsPos.ToString());
            }
            if (line.IndexOf('=') != line.LastIndexOf('='))
            {
                throw new Exception("Multiple equal signs on same line");
            }
            for (int left = firstEqualsPos, right = 0; line.IndexOf(';', left + 1) > left; left = right)
            {
                right = line.IndexOf(';', left + 1);
                items.Add(int.Parse(line.Substring(left + 1, right - left - 1)));

            }
            return items;
        }

        /// <summary>
        /// Returns the text between the only '=' and the last ';', or the rest of the line when no
        /// ';' follows the '='. For "MaxJobs=4;", '=' is at 7 and ';' at 9, giving Substring(8, 1)
        /// = "4".
        /// </summary>
        string GetSettingValue(string line)
        {
            int firstEqualsPos = line.IndexOf('=');
            if (firstEqualsPos <= 0)
            {
                throw new Exception("Invalid index of first equals sign: " + firstEqualsPos.ToString());
            }
            if (line.IndexOf('=') != line.LastIndexOf('='))
            {
                throw new Exception("Multiple equal signs on same line");
            }
            int semicolonPos = line.LastIndexOf(';');
            if (semicolonPos > firstEqualsPos)
            {
                return line.Substring(firstEqualsPos + 1, semicolonPos - firstEqualsPos - 1);
            }
            else
            {
                return line.Substring(firstEqualsPos + 1);
            }
        }

        /// <summary>
        /// Returns everything before the first '='; the constructor passes a lowercased line so
        /// matching ignores case.
        /// </summary>
        string GetSettingName(string line)
        {
            int firstEqualsPos = line.IndexOf('=');
            if (firstEqualsPos <= 0)
            {
                throw new Exception("Invalid index of first equals sign: " + firstEqualsPos.ToString());
            }
            return line.Substring(0, firstEqualsPos);
        }

        /// <summary>
        /// DefaultServer may carry a port as "host:port"; this returns the host part, so
        /// "host:9000" gives "host" and a value with no colon is returned whole.
        /// </summary>
        public string GetServerIP()
        {
            // Two or more colons show an error dialog and return the marker "invalid" instead of a
            // host.
            if (Current.DefaultServer.IndexOf(':') != Current.DefaultServer.LastIndexOf(':'))
            {
                UiUtils.ErrorMessage(logger, "Invalid server address " + Current.DefaultServer);
                return "invalid";
            }
            int colon = Current.DefaultServer.IndexOf(':');
            if (colon < 0)
            {
                return Current.DefaultServer;
            }
            return Current.DefaultServer.Substring(0, colon);
        }

        /// <summary>
        /// Returns the port after the single colon, so "host:9000" gives 9000; with no colon it
        /// returns DefaultPort, and with two or more it shows an error and returns 0. A non-numeric
        /// suffix makes int.Parse throw to the caller.
        /// </summary>
        public int GetPort()
        {
            if (Current.DefaultServer.IndexOf(':') != Current.DefaultServer.LastIndexOf(':'))
            {
                UiUtils.ErrorMessage(logger, "Invalid server address " + Current.DefaultServer);
                return 0;
            }
            int colon = Current.DefaultServer.IndexOf(':');
            if (colon < 0)
            {
                return Current.DefaultPort;
            }
            return int.Parse(Current.DefaultServer.Substring(colon + 1));
        }

        /// <summary>
        /// Ignored leagues are never subscribed. Otherwise the id is moved from the unsubscribe
        /// list into the subscribe list; the Contains checks keep each list free of duplicates.
        /// </summary>
        public void SubscribeLeague(int id)
        {
            if (FileUtils.IgnoredLeagues.Contains(id))
            {
                return;
            }
            bool change = false;
            if (!Current.LeagueSubscriptions.Contains(id))
            {
                Current.LeagueSubscriptions.Add(id);
                change = true;
            }
            if (Current.LeagueUnSubscriptions.Contains(id))
            {
                Current.LeagueUnSubscriptions.Remove(id);
                change = true;
            }
            // On any change the last-import time is reset to zero ticks. Unlike UnsubscribeLeague,
            // this method does not call Save.
            if (change)
            {
                current.DataDirLastImported = new DateTime(0);
            }
        }

        /// <summary>
        /// Mirror of SubscribeLeague: moves the id into the unsubscribe list and saves only if
        /// either list changed, so repeating an id already unsubscribed does not write the file.
        /// </summary>
        public void UnsubscribeLeague(int id)
        {
            bool change = false;
            if (Current.LeagueSubscriptions.Contains(id))
            {
                Current.LeagueSubscriptions.Remove(id);
                change = true;
            }
            if (!Current.LeagueUnSubscriptions.Contains(id))
            {
                Current.LeagueUnSubscriptions.Add(id);
                change = true;
            }
            if (change)
            {
                Save();
            }
        }

        /// <summary>
        /// Calls UnsubscribeLeague per id, so the file can be saved once for every id that changes.
        /// </summary>
        public void UnsubscribeLeagues(List<int> ids)
        {
            foreach (int id in ids)
            {
                UnsubscribeLeague(id);
            }
        }
    }
}
