/*
 * Maps a bound CardType to a one-character icon string, with a fixed character for each of four
 * card types. No reverse mapping is offered.
 */
using System.Globalization;
using SyleVel.D2CPlatform.Models.API.Rest.NPSInternalProxyService.Payments.Enums;

namespace SyleVel.D2CPlatform.MobileApps.Core.Converters;

public class CardProcessorToFAIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return null;
        // A null value returns null, and a value that is not a CardType makes the cast throw. Any
        // card type outside the four listed also yields null.
        return ((CardType)value) switch
        {
            CardType.Visa => "\uF1F0",
            CardType.MasterCard => "\uF1F1",
            CardType.AmericanExpress => "\uF1F3",
            CardType.Discover => "\uF1F2",
            _ => null
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
