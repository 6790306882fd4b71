using System.Linq;
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy;

namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers
{
    public static class EntryFormatHelper
    {
        /// <summary>
        /// "(555) 010-0100" for a ten-digit number (a leading country code 1 is dropped); other
        /// numbers are returned as they are, no phone gives an empty string.
        /// </summary>
        public static string FormatPhoneNumberUSA(PhoneNumberInfo phone)
        {
            var digits = new string((phone?.Number ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digits.Length == 11 && digits[0] == '1')
            {
                digits = digits[1..];
            }

            return digits.Length == 10 ? $"({digits[..3]}) {digits[3..6]}-{digits[6..]}" : phone?.Number ?? string.Empty;
        }
    }
}
