/*
 * Keeps a path-keyed list of replay file entries, each holding a path, an MD5 and an optional
 * league id, in a text file in the settings folder. Open reads it, SetFileListEntry and
 * VerifyFileList change the in-memory dictionary, and Save writes the whole dictionary back.
 * VerifyFileList brings entries in line with the database's file records and reports whether
 * anything changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;
using BB2Replayer.Storage;
using BB2Replayer.UI;
using BB2Replayer.Utils;

namespace BB2Replayer.Database {

  public class FileList {

    /// <summary>
    /// Adds to the current entries rather than replacing them; a path seen again overwrites the
    /// earlier entry.
    /// </summary>
    public void Open(Logger logger, Settings settings) {
      try {
        string settingsFile = settings.SettingsFolder + "/" + fileListFileName;
        string[] lines = File.ReadAllLines(settingsFile);
        foreach (string inLine in lines) {
          FileListEntry fileListEntry = new FileListEntry();
          try {
            // Convert the line to lower case for parsing, but not for keeping.
            string line_lc = inLine.ToLower();
            // Loop through settings, if there are any.
            // Loop while we have not yet reached the end of the string.
            int offset = 0;
            // Each line is a run of Name=Value; pairs, e.g. "Path=a.bb2;LeagueId=5;MD5=ff;" yields
            // path "a.bb2", league 5 and MD5 "ff".
            while (offset >= 0 && offset < line_lc.Length) {
              // Get the setting name.
              string name = StringUtils.GetSettingName(line_lc, ref offset);
              Debug.Assert(offset >= 0);
              // Names are compared in lower case, so the mixed-case names written by Save still
              // match, while values are read from the original line to keep their case.
              switch (name) {
                case "path": {
                    string value = StringUtils.GetSettingValue(inLine, ref offset);
                    fileListEntry.Path = value;
                    break;
                  }
                case "leagueid": {
                    // A non-numeric league id throws here and the line is rejected by the per-line
                    // handler.
                    int value = int.Parse(StringUtils.GetSettingValue(inLine, ref offset));
                    fileListEntry.LeagueId = value;
                    break;
                  }
                case "md5": {
                    string value = StringUtils.GetSettingValue(inLine, ref offset);
                    fileListEntry.Md5 = value;
                    break;
                  }
                default:
                  // An unknown name rejects the whole line, not just that setting.
                  throw new Exception("Unrecognized setting: " + name);
              }
            }
            // An entry is kept only if it has a non-empty path and a non-blank MD5.
            if (fileListEntry.Path.Length > 0 && !string.IsNullOrWhiteSpace(fileListEntry.Md5)) {
              fileList[fileListEntry.Path] = fileListEntry;
            }
          } catch (Exception ex) {
            // A bad line is logged as an error and skipped, and the remaining lines are still
            // read.
            logger.Error("Invalid line in " + settingsFile + ":" + Environment.NewLine + inLine + Environment.NewLine + 
              Environment.NewLine + ex.Message);
          }
        }
      } catch (Exception ex) {
        // Failing to read the file at all, such as when it does not yet exist, is only logged as a
        // normal message.
        logger.Log("Failed to open file list: " + ex.Message, LogEntryType.Normal, "Normal", ThemeColour.Foreground);
      }
    }

    public void Save(Logger logger, Settings settings) {
      try {
        // Get the settings file.
        string settingsFile = settings.SettingsFolder + "/" + fileListFileName;
        StringBuilder sb = new StringBuilder();
        foreach (FileListEntry fileListEntry in fileList.Values) {
          sb.Append("Path=" + fileListEntry.Path + ";");
          // A null league id is left out, so Open leaves that entry's LeagueId unset.
          if (fileListEntry.LeagueId.HasValue) {
            sb.Append("LeagueId=" + fileListEntry.LeagueId.ToString() + ";");
          }
          sb.Append("MD5=" + fileListEntry.Md5 + ";");
          sb.Append(Environment.NewLine);
        }
        // Creates the settings folder if needed, since WriteAllText does not create directories;
        // the file is overwritten.
        Directory.CreateDirectory(settings.SettingsFolder);
        File.WriteAllText(settingsFile, sb.ToString());
      } catch (Exception ex) {
        UiUtils.ErrorMessage(logger, "Failed to save file list file " + settings.SettingsFolder + "\\" + fileListFileName + "\n\n" + ex.Message);
      }
    }

    /// <summary>
    /// Creates the entry if absent, then overwrites all three fields, including setting LeagueId to
    /// null when passed null.
    /// </summary>
    public void SetFileListEntry(string path, string md5, int? leagueId) {
      if (!fileList.ContainsKey(path)) {
        fileList[path] = new FileListEntry();
      }
      fileList[path].Path = path;
      fileList[path].Md5 = md5;
      fileList[path].LeagueId = leagueId;
    }

    public FileListEntry GetFileListEntry(string path) {
      if (fileList.ContainsKey(path)) {
        return fileList[path];
      }
      return null;
    }

    /// <summary>
    /// Adds an entry for each database file lacking one and copies league id, path and MD5 onto
    /// existing ones; entries with no database file are left in place.
    /// </summary>
    public bool VerifyFileList(Logger logger, Database database, DatabaseManager dbManager) {
      bool modified = false;
      foreach (FileEntry curFileEntry in database.Files.Values) {
        Match curMatch = dbManager.GetMatchFromId(curFileEntry.MatchId);
        // A file whose match cannot be found is logged and skipped, leaving its entry untouched.
        if (curMatch == null) {
          logger.Error("Unexpectedly failed to get match from file in VerifyFileList, file is " + curFileEntry.FileName + ", " + curFileEntry.RelPath);
        } else {
          if (!fileList.ContainsKey(curFileEntry.Path)) {
            FileListEntry fileListEntry = new FileListEntry();
            fileListEntry.LeagueId = curMatch.LeagueId;
            fileListEntry.Path = curFileEntry.Path;
            fileListEntry.Md5 = curFileEntry.Md5;
            fileList[curFileEntry.Path] = fileListEntry;
            modified = true;
          } else {
            FileListEntry fileListEntry = fileList[curFileEntry.Path];
            if (fileListEntry.LeagueId != curMatch.LeagueId) {
              fileListEntry.LeagueId = curMatch.LeagueId;
              modified = true;
            }
            if (fileListEntry.Path != curFileEntry.Path) {
              fileListEntry.Path = curFileEntry.Path;
              modified = true;
            }
            if (fileListEntry.Md5 != curFileEntry.Md5) {
              fileListEntry.Md5 = curFileEntry.Md5;
              modified = true;
            }
          }
        }
      }
      return modified;
    }

    private string fileListFileName = "filelist.txt";

    /// <summary>
    /// Keyed by file path with the default case-sensitive string comparison.
    /// </summary>
    private Dictionary<string, FileListEntry> fileList = new Dictionary<string, FileListEntry>();
  }
}
