using System.Globalization;

namespace SyleVel.D2CPlatform.MobileApps.Core.Converters;

public class CollectionCountConverter : IValueConverter
{
    /// <summary>
    /// Get the count of a collection
    /// </summary>
    /// <param name="value">The collection</param>
    /// <param name="targetType">no effect</param>
    /// <param name="parameter">no effect</param>
    /// <param name="culture">no effect</param>
    /// <returns>The int count</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not an ICollection, including null, gives null rather than 0. Lazy
        // IEnumerable sequences therefore never produce a count.
        return (value as System.Collections.ICollection)?.Count;
    }

    /// <summary>
    /// no effect
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException("One way only.");
    }
}
