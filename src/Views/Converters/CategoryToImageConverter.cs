/*
 * One-way converter that turns a category string into an icon from ImageProvider for binding to an
 * ImageSource.
 */
using MessageCenterUI.Services;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MessageCenterUI.Views.Converters;

public sealed class CategoryToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A different target type or a non-string value, including null, falls through to the
        // exception rather than returning a fallback.
        if (targetType == typeof(ImageSource))
        {
            if (value is string category)
            {
                return ImageProvider.GetCategoryIcon(category);
            }
        }

        throw new Exception("Invalid target type");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
