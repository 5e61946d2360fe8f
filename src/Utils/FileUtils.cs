/*
 * Static helpers for the file system, hashing, byte and string conversion, caller location, crash
 * reports and the program version. The directory search walks the tree depth-first to find the
 * most recently written subdirectory. MD5 sums are returned as raw bytes or as lowercase hex text.
 * SaveExceptionLog writes a report to the settings folder and shows an error message, but only
 * once per run, by using the shared ExceptionMessageShown flag. GetBB2ReplayerVersion parses the
 * assembly's product version into three integers.
 */
using BB2Replayer.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace BB2Replayer.Utils
{
  class FileUtils
  {
    public static readonly List<int> IgnoredLeagues = new List<int>(new int[] { 1 });

    /// <summary>
    /// Set by the first SaveExceptionLog call and never cleared, so later exceptions in the same
    /// process are neither written nor shown.
    /// </summary>
    static bool ExceptionMessageShown = false;

    /// <summary>
    /// Recurses into each child before checking the child itself, so every directory below path is
    /// compared. The path itself is never compared. highDir changes only on a strictly newer time,
    /// so ties keep the directory found first.
    /// </summary>
    private static DateTime GetLastModifiedDirTimeRecursive(string path, ref string highDir, DateTime lastHigh)
    {
      foreach (var directory in Directory.GetDirectories(path))
      {
        lastHigh = GetLastModifiedDirTimeRecursive(directory, ref highDir, lastHigh);

        DirectoryInfo d = new DirectoryInfo(directory);
        var dirLastWriteTime = d.LastWriteTime;
        if (dirLastWriteTime > lastHigh)
        {
          highDir = directory;
          lastHigh = dirLastWriteTime;
        }
      }

      return lastHigh;
    }

    public static DateTime GetLastModifiedDirTime(string path, out string dirName)
    {
      dirName = "";
      // The 1900 baseline is older than any real timestamp. If path has no subdirectories, the
      // baseline is returned and dirName stays empty.
      var baseline = new DateTime(1900, 1, 1);

      return GetLastModifiedDirTimeRecursive(path, ref dirName, baseline);
    }

    /// <summary>
    /// Gives the path from folder to the directory holding filepath; the file name is dropped. For
    /// example, C:\a\b\c\f.rep with folder C:\a gives "b\c", and C:\a\f.rep gives "".
    /// </summary>
    public static string GetRelativePath(string filepath, string folder)
    {
      // The trailing separator makes Uri treat the directory as a folder, so MakeRelativeUri keeps
      // its last segment.
      Uri pathUri = new Uri(Path.GetDirectoryName(filepath) + Path.DirectorySeparatorChar);
      // Folders must end in a slash
      if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        folder += Path.DirectorySeparatorChar;
      }
      Uri folderUri = new Uri(folder);
      // MakeRelativeUri gives forward slashes and percent escapes, such as %20 for a space. Both
      // are converted back here, and the trailing separator is trimmed.
      return Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString().Replace('/', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar);
    }


    public static byte[] GetMd5SumOfFile(string fileName)
    {
      using (var md5 = MD5.Create())
      {
        using (var stream = File.OpenRead(fileName))
        {
          return md5.ComputeHash(stream);
        }
      }
    }

    public static string GetMd5SumStringOfFile(string fileName)
    {
      byte[] arr = GetMd5SumOfFile(fileName);
      return GetStringFromByteArray(arr);
    }

    public static string GetMd5SumStringOfString(string instring)
    {
      using (var md5 = MD5.Create())
      {
        byte[] arr = GetByteArrayFromNormalString(instring);
        return GetStringFromByteArray(md5.ComputeHash(arr));
      }
    }

    public static string GetStringFromByteArray(byte[] byteArray)
    {
      var stringBuilder = new StringBuilder();
      foreach (var b in byteArray)
      {
        // Two lowercase hex digits per byte; for example {0x0A, 0xFF} gives "0aff", and an empty
        // array gives "".
        stringBuilder.Append(b.ToString("x2"));
      }
      return stringBuilder.ToString();
    }

    public static byte[] GetByteArrayFromHexString(string hex)
    {
      // Reads the text two characters at a time from each even index, so it expects an even
      // length; "0aff" gives {0x0A, 0xFF}.
      return Enumerable.Range(0, hex.Length)
              .Where(x => x % 2 == 0)
              .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
              .ToArray();
    }

    public static byte[] GetByteArrayFromNormalString(string input)
    {
      return Encoding.UTF8.GetBytes(input);
    }


    public static string GetCStringFromBytes(byte[] byteArray)
    {
      string utf8 = Encoding.UTF8.GetString(byteArray);

      // Cuts at the first NUL, so any bytes after the terminator are ignored; without a NUL the
      // whole decoded string is kept.
      int nullIndex = utf8.IndexOf('\x0');
      if (nullIndex >= 0)
      {
        utf8 = utf8.Remove(nullIndex);
      }
      return utf8;
    }

    public static bool ByteArrayEqual(byte[] arr1, byte[] arr2)
    {
      // Different lengths are rejected before the loop, so the index is always valid for both
      // arrays.
      if (arr1.Length != arr2.Length)
      {
        return false;
      }

      for (int i = 0; i < arr1.Length; i++)
      {
        if (arr1[i] != arr2[i])
        {
          return false;
        }
      }

      return true;
    }

    public static string ThisFile()
    {
      // Frame 1 is the method that called this helper. File names and line numbers come from debug
      // symbols, and without them GetFileName gives null and the line number is 0.
      StackTrace stackTrace = new StackTrace(true);
      return stackTrace.GetFrame(1).GetFileName();
    }

    public static int ThisLine()
    {
      StackTrace stackTrace = new StackTrace(true);
      return stackTrace.GetFrame(1).GetFileLineNumber();
    }

    public static string ThisFileLine()
    {
      StackTrace stackTrace = new StackTrace(true);
      return stackTrace.GetFrame(1).GetFileName() + ":" + stackTrace.GetFrame(1).GetFileLineNumber();
    }

    public static void SaveExceptionLog(Logger logger, Exception ex, string extraString)
    {
      // Any failure while writing or showing the report is logged rather than rethrown, so
      // reporting one exception does not raise another.
      try
      {
        if (ExceptionMessageShown)
        {
          return;
        }
        ExceptionMessageShown = true;

        // The timestamp has second resolution, which names a new file for each run that reaches
        // this point.
        var fileName = "Exception-log-" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".txt";
        var file = (Application.Current as App).Settings.SettingsFolder + "\\" + fileName;

        var report =
          "Unexpected exception" + Environment.NewLine;
        report += "Message: " + ex.Message + Environment.NewLine;
        report += "Stacktrace: " + ex.TargetSite?.ToString() + Environment.NewLine + ex.StackTrace + Environment.NewLine;
        report += "Source: " + ex.Source + Environment.NewLine;
        report += "Extra info: " + Environment.NewLine + extraString;

        File.WriteAllText(file, report);

        UiUtils.AsyncErrorMessage(
          logger,
          "Unexpected exception encountered!" + Environment.NewLine + Environment.NewLine +
          "Please send the error log '" + file + "' to support@mail.example to assist in debugging.",
          "Unexpected exception");
      }
      catch (Exception e)
      {
        logger.Error("Ironically got exception while trying to log exception: " + e.Message);
      }

    }

    public static int[] GetBB2ReplayerVersion()
    {
      var version = new int[]{ 0, 0, 0 };
      try
      {
        string versionString = GetBB2ReplayerVersionString();
        var firstDotPos = versionString.IndexOf('.', 0);
        var secondDotPos = versionString.IndexOf('.', firstDotPos + 1);
        var thirdDotPos = versionString.IndexOf('.', secondDotPos + 1);
        version[0] = int.Parse(versionString.Substring(0, firstDotPos));
        version[1] = int.Parse(versionString.Substring(firstDotPos + 1, secondDotPos - (firstDotPos + 1)));
        version[2] = int.Parse(versionString.Substring(secondDotPos + 1, thirdDotPos - (secondDotPos + 1)));
      }
      catch (Exception e)
      {
        throw new Exception("Failed to get BB2Replayer version number: " + e.Message);
      }
      return version;
    }

    public static string GetBB2ReplayerVersionString()
    {
      return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
    }
  }
}
