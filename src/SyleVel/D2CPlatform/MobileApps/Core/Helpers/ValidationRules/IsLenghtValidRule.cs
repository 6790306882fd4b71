namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers.ValidationRules
{
    /// <summary>
    /// Valid when the text of the value is between MinimumLength and MaximumLength characters long.
    /// </summary>
    public class IsLenghtValidRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }
        public int MaximumLength { get; set; }
        public int MinimumLength { get; set; }

        public bool Check(T value)
        {
            var length = value?.ToString()?.Length ?? 0;
            return length >= MinimumLength && length <= MaximumLength;
        }
    }
}
