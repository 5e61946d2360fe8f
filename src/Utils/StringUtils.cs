/*
 * Parses name=value; pairs out of a settings line using a shared cursor, and builds short
 * uppercase abbreviations of names. GetSettingName reads from start up to the next '=' without
 * moving the cursor. GetSettingValue, called next with the same start, returns the text up to the
 * next ';' and moves start past it, or to the end of the line for the last pair.
 */
using System;

namespace BB2Replayer.Utils
{
  class StringUtils
  {
    /// <summary>
    /// For "a=1;b=2" with start 0 this returns "1" and sets start to 4; a second call returns "2"
    /// and sets start to 7, the line length.
    /// </summary>
    static public string GetSettingValue(string line, ref int start)
    {
      var equalIndex = line.IndexOf('=', start);
      // Throws when no '=' follows start, and also when '=' is the very first character of the
      // line.
      if (equalIndex <= 0)
      {
        throw new Exception("Invalid index of first equals sign: " + equalIndex);
      }

      var endOfValue = line.IndexOf(';', start);
      if (endOfValue > equalIndex)
      {
        start = endOfValue + 1;
        return line.Substring(equalIndex + 1, endOfValue - equalIndex - 1);
      }

      start = line.Length;
      return line.Substring(equalIndex + 1);
    }

    static public string GetSettingName(string line, ref int start)
    {
      var equalIndex = line.IndexOf('=', start);
      if (equalIndex <= 0)
      {
        throw new Exception("Invalid index of first equals sign: " + equalIndex);
      }

      // With "a=1;b=2" and start 4 this returns "b"; start is left unchanged for the
      // GetSettingValue call.
      return line.Substring(start, equalIndex - start);
    }

    public static string GetShortName(string input)
    {
      if (string.IsNullOrEmpty(input))
      {
        throw new Exception("Invalid input: '" + input + "'");
      }

      if (input.Length == 1)
      {
        return input;
      }

      // Examples of the result: "Orc" gives "ORC", "Dark Elf" gives "DEL", "Ab c" gives "ABC", "A
      // B" gives "AB", and "x y z" gives "XYZ". Input made only of separators has no words and
      // throws.
      var split = input.Split(new char[] { ' ', '.', ';', '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
      var res = "";
      switch (split.Length)
      {
        case 0:
          throw new Exception("There are no words in input: '" + input + "'");
        case 1:
          var desiredLength = 3;
          if (split[0].Length < desiredLength)
            desiredLength = split[0].Length;
          return split[0].Substring(0, desiredLength).ToUpper();
        case 2:
          if (split[1].Length > 1)
          {
            res += split[0].Substring(0, 1).ToUpper();
            res += split[1].Substring(0, 2).ToUpper();
          }
          else if (split[0].Length > 1)
          {
            res += split[0].Substring(0, 2).ToUpper();
            res += split[1].Substring(0, 1).ToUpper();
          }
          else
          {
            res += split[0].ToUpper();
            res += split[1].ToUpper();
          }
          return res;
        default:
          foreach (var s in split)
          {
            res += s.ToUpper()[0];
          }
          return res;
      }
    }
  }
}
