using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers.ValidationRules;

namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers
{
    /// <summary>
    /// A value an entry edits, with its rules; Validate fills Errors with the messages of the
    /// rules that fail.
    /// </summary>
    public class ValidatableObject<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public T Value { get; set; }
        public List<IValidationRule<T>> Validations { get; } = new();
        public List<string> Errors { get; set; } = new();
        public bool IsValid { get; set; } = true;

        public bool Validate()
        {
            Errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage).ToList();
            IsValid = Errors.Count == 0;
            return IsValid;
        }
    }
}
