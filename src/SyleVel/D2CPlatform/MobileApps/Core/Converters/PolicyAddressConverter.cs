/*
 * Builds multi-line display text from either of two address types. Both branches follow the same
 * order: street line, optional secondary line, then a city, state and zip line. Any other value,
 * including null, gives an empty string.
 */
using System.Globalization;
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy;
using SyleVel.D2CPlatform.Models.API.Rest.NPSInternalProxyService.Payments;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using System.Text;

namespace SyleVel.D2CPlatform.MobileApps.Core.Converters;

/// <summary>
/// Converts an object of type AddressModel or HomeAddress to a string that displays in the 
/// address pickers, showing the selected address
/// </summary>
public class PolicyAddressConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		StringBuilder sb = new StringBuilder();
		// The two branches differ only in the address type, so any change to the layout has to be
		// repeated in both.
		if (value is AddressModel)
		{
			var address = (value as AddressModel);
            // AppendLine ends each street line with a newline, so the text keeps a trailing
            // newline whenever the city line is left out.
            if (!string.IsNullOrWhiteSpace(address?.Address))
                sb.AppendLine(address.Address);

            if (!string.IsNullOrWhiteSpace(address?.SecondaryAddress))
                sb.AppendLine(address.SecondaryAddress);

            // The last line is written only when city, state and zip are all non-blank. For
            // example, "Austin", "TX", "78701" gives "Austin, TX 78701", while a blank zip drops
            // the whole line.
            if (!string.IsNullOrWhiteSpace(address?.City))
                if (!string.IsNullOrWhiteSpace(address?.State))
                    if (!string.IsNullOrWhiteSpace(address?.ZipCode))
                        sb.Append($"{address.City}, {address.State} {address.ZipCode}");
		}
		else if (value is HomeAddress)
		{
			var address = (value as HomeAddress);
            if (!string.IsNullOrWhiteSpace(address?.Address))
                sb.AppendLine(address.Address);

            if (!string.IsNullOrWhiteSpace(address?.SecondaryAddress))
                sb.AppendLine(address.SecondaryAddress);

            if (!string.IsNullOrWhiteSpace(address?.City))
                if (!string.IsNullOrWhiteSpace(address?.State))
                    if (!string.IsNullOrWhiteSpace(address?.ZipCode))
                        sb.Append($"{address.City}, {address.State} {address.ZipCode}");
		}

        // The result is an empty string rather than null when nothing was appended.
        return sb.ToString();
    }

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
