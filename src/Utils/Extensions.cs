/*
 * Holds Vec2i, a mutable integer point with value equality, and enum and string extension methods.
 * The == and != operators treat two nulls as equal and a single null as unequal, and Equals defers
 * to ==. The enum helpers read attributes through reflection on the field named by the value, and
 * each falls back to the value's own name when the attribute is absent.
 */
using System;
using System.Linq;
using System.Reflection;

namespace BB2Replayer.Utils
{
  public class Vec2i
  {
    public Vec2i(Vec2i other)
    {
      X = other.X;
      Y = other.Y;
    }

    public Vec2i(int x = 0, int y = 0)
    {
      X = x;
      Y = y;
    }

    public int X { get; set; }
    public int Y { get; set; }

    public static bool operator ==(Vec2i first, Vec2i second)
    {
      if (first is null)
      {
        if (second is null)
          return true;
        return false;
      }
      if (second is null)
        return false;
      if (first.X == second.X && first.Y == second.Y)
      {
        return true;
      }
      return false;
    }

    public static bool operator !=(Vec2i first, Vec2i second)
    {
      if (first is null)
      {
        if (second is null)
          return false;
        return true;
      }
      if (second is null)
        return true;
      if (first.X == second.X && first.Y == second.Y)
      {
        return false;
      }
      return true;
    }

    public override bool Equals(object obj)
    {
      // A non-Vec2i argument becomes null after the cast, so it compares unequal to this non-null
      // instance.
      return this == (obj as Vec2i);
    }
    public override int GetHashCode()
    {
      // Equal points give equal hashes; for example (2,3) gives 2*31+3 = 65.
      return X * 31 + Y;
    }

    public override string ToString()
    {
      return String.Format("{0},{1}", X, Y);
    }



  }

  public static class Extensions
  {

    public static int WordCount(this String str) {
      // Space, period and question mark all split words, and empty pieces are dropped, so "Hi.
      // Bye?" gives 2 and an empty string gives 0.
      return str.Split(new char[] { ' ', '.', '?' }, StringSplitOptions.RemoveEmptyEntries).Length;
    }
    /// <summary>
    /// Returns the first DescriptionAttribute with non-empty text; Label, ShortLabel and NamedValue
    /// derive from it but leave its Description empty, so they are passed over.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
      string description = value.ToString();

      foreach (var attr in value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false))
      {
        var dAttr = attr as System.ComponentModel.DescriptionAttribute;
        if (dAttr != null && dAttr.Description.Length > 0)
        {
          return dAttr.Description;
        }
      }

      return description;
    }

    [AttributeUsage(AttributeTargets.All)]
    public class Label : System.ComponentModel.DescriptionAttribute
    {
      public Label(string label)
      {
        LabelText = label;
      }

      public string LabelText { get; set; }
    }

    public static string GetLabel(this Enum value)
    {
      // Reads LabelText from the Label attribute, not the inherited Description, and returns the
      // value's name when no Label is present.
      FieldInfo fi = value.GetType()?.GetField(value.ToString());

      var attr = fi?.GetCustomAttributes(typeof(Label), false)
      .FirstOrDefault() as Label;

      if (attr == null)
        return value.ToString();

      return attr.LabelText;
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ShortLabel : System.ComponentModel.DescriptionAttribute
    {
      public ShortLabel(string label)
      {
        LabelText = label;
      }

      public string LabelText { get; set; }
    }
    public static string GetShortLabel(this Enum value)
    {
      // Works like GetLabel but reads the ShortLabel attribute, so one member can carry both a
      // long and a short label.
      FieldInfo fi = value.GetType()?.GetField(value.ToString());

      var attr = fi?.GetCustomAttributes(typeof(ShortLabel), false)
      .FirstOrDefault() as ShortLabel;

      if (attr == null)
        return value.ToString();

      return attr.LabelText;
    }

    [AttributeUsage(AttributeTargets.All)]
    public class NamedValue : System.ComponentModel.DescriptionAttribute
    {
      public NamedValue(string valueName, string value)
      {
        ValueName = valueName;
        Value = value;
      }

      public string ValueName { get; set; }
      public string Value { get; set; }
    }

    public static TAttribute GetAttribute<TAttribute>(this Enum enumValue)
   where TAttribute : Attribute
    {
      // First throws if no member has the value's name, while GetCustomAttribute returns null when
      // the member lacks the attribute.
      return enumValue.GetType()
        .GetMember(enumValue.ToString())
        .First().GetCustomAttribute<TAttribute>();
    }
  }
}
