namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers.ValidationRules
{
    /// <summary>
    /// One check of a ValidatableObject; ValidationMessage is shown when Check fails.
    /// </summary>
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
