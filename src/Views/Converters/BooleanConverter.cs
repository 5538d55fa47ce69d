/*
 * Generic converter that maps a bool to one of two values of any type and back, with two fixed
 * subclasses for logical negation and visibility.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MessageCenterUI.Views.Converters;

[ValueConversion(typeof(bool), typeof(bool))]
public sealed class BooleanNotConverter : BooleanConverter<bool>
{
    /// <summary>
    /// Maps true to false and false to true, so ConvertBack also negates.
    /// </summary>
    public BooleanNotConverter()
        : base(false, true)
    {
    }
}

[ValueConversion(typeof(bool), typeof(Visibility))]
public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
{
    public BooleanToVisibilityConverter()
        : base(Visibility.Visible, Visibility.Collapsed)
    {
    }
}


public class BooleanConverter<T>(T trueValue, T falseValue) : IValueConverter
{
    public T True { get; set; } = trueValue;
    public T False { get; set; } = falseValue;

    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything that is not a bool, including null, converts to False.
        return value is bool b && b ? True : False;
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Back-conversion yields true only for a value equal to True; e.g. with the visibility
        // converter, Hidden gives false just like Collapsed.
        return value is T t && EqualityComparer<T>.Default.Equals(t, True);
    }
}
