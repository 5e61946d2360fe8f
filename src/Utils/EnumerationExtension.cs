/*
 * A XAML markup extension that turns an enum type into an array of EnumerationMember items, each
 * holding an enum value and its display text, for list controls to bind to. The constructor
 * rejects null, and the EnumType setter unwraps Nullable types and rejects any type that is not an
 * enum. ProvideValue walks every value from Enum.GetValues, and GetDescription takes the text from
 * a DescriptionAttribute on the matching enum field, falling back to the value's name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;

namespace BB2Replayer.Utils
{
  /// <summary>
  /// Binds the XAML type Enumeration to the Enums in C#
  /// </summary>
  public class EnumerationExtension : MarkupExtension
  {
    private Type _enumType;

    public EnumerationExtension(Type enumType)
    {
      EnumType = enumType ?? throw new ArgumentNullException("enumType");
    }

    /// <summary>
    /// Setting the same type again does nothing. A Nullable&lt;T&gt; is stored as its enum type T.
    /// </summary>
    public Type EnumType
    {
      get { return _enumType; }
      private set
      {
        if (_enumType == value)
          return;

        var enumType = Nullable.GetUnderlyingType(value) ?? value;

        if (enumType.IsEnum == false)
          throw new ArgumentException("Type must be an Enum.");

        _enumType = enumType;
      }
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      var enumValues = Enum.GetValues(EnumType);

      // Builds a new array on every call, in the order Enum.GetValues returns the values.
      return (from object enumValue in enumValues select new EnumerationMember { Value = enumValue, Description = GetDescription(enumValue) }).ToArray();
    }

    private string GetDescription(object enumValue)
    {
      // Looks the field up by the value's name, so the attribute must sit on the enum member
      // itself.
      var descriptionAttribute = EnumType.GetField(enumValue.ToString())
      .GetCustomAttributes(typeof(DescriptionAttribute), false)
      .FirstOrDefault() as DescriptionAttribute;

      return descriptionAttribute != null ? descriptionAttribute.Description : enumValue.ToString();
    }

    public class EnumerationMember
    {
      public string Description { get; set; }
      public object Value { get; set; }
    }
  }
}
