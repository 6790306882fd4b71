/*
 * Filters a bound list of error strings down to those that mention the property name given as the
 * converter parameter.
 */
using System.Globalization;

namespace SyleVel.D2CPlatform.MobileApps.Core.Converters;

public class GetErrorMessageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var errors = value as List<string>;
        var propertyName = parameter as string;
        if (propertyName != null)
        {
            // The match is a case-insensitive substring test, so parameter "Email" matches "email
            // is required". A value that is not a List<string> leaves errors null, and no matches
            // returns null rather than an empty list.
            var matches = errors?.FindAll(item => item.Contains(propertyName, StringComparison.OrdinalIgnoreCase));
            if (matches != null && matches.Any())
                return matches;
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
