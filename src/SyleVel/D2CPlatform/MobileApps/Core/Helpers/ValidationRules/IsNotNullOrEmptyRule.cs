/*
 * Fails for null and for values whose text is empty or whitespace, such as "  ".
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers.ValidationRules
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value) => value is not null && !string.IsNullOrWhiteSpace(value.ToString());
    }
}
