/*
 * Chooses an entry's border colour from the application resources. It uses the default border
 * colour normally and the error red colour when the bound flag is true.
 */
using System.Globalization;

namespace SyleVel.D2CPlatform.MobileApps.Core.Converters;

public class CustomEntryValidationBorderConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        object? color;
        Application.Current.Resources.TryGetValue("DefaultBorderColor", out color);

        // The cast throws if the bound value is null or not a bool.
        if ((bool)value)
            Application.Current.Resources.TryGetValue("JALTARIX_Error_Red", out color);

        return color;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
