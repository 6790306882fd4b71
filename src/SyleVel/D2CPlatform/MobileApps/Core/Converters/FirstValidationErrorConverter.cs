/*
 * Reduces a bound collection of validation messages to the first message, for display. The result
 * is null when the value is not a string collection or is empty, and converting back always yields
 * null.
 */
using System.Collections;
using System.Globalization;

namespace SyleVel.D2CPlatform.MobileApps.Core.Converters
{
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Count is checked first because ElementAt(0) would throw on an empty collection.
            if (value is ICollection<string> validationErrors && validationErrors.Count > 0)
                return validationErrors.ElementAt(0);
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
