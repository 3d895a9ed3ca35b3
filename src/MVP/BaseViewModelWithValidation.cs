using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.MVP
{
    /// <summary>
    /// View model whose properties are checked by the validators added for them; the errors are shown through <see cref="IDataErrorInfo"/>.
    /// </summary>
    public abstract class BaseViewModelWithValidation : BaseViewModel, IDataErrorInfo
    {
        private readonly Dictionary<string, List<Func<object, ValidationResult>>> _validators =
            new Dictionary<string, List<Func<object, ValidationResult>>>();

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// The errors of all properties, one a line; empty when every property is valid.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, _errors.Values);

        public string this[string columnName] => _errors.TryGetValue(columnName, out var error) ? error : string.Empty;

        protected void AddValidator(string propertyName, Func<object, ValidationResult> validator)
        {
            if (!_validators.TryGetValue(propertyName, out var validators))
                _validators[propertyName] = validators = new List<Func<object, ValidationResult>>();
            validators.Add(validator);
        }

        /// <summary>
        /// Runs the property's validators on the value and keeps the first failure as its error; a property with no validator is valid.
        /// </summary>
        /// <returns>Whether the value is valid.</returns>
        protected bool Validate(object value, [CallerMemberName] string propertyName = null)
        {
            if (_validators.TryGetValue(propertyName, out var validators))
            {
                foreach (var validator in validators)
                {
                    var result = validator(value);
                    if (!result.IsSuccessful)
                    {
                        _errors[propertyName] = result.Message ?? string.Empty;
                        return false;
                    }
                }
            }

            _errors.Remove(propertyName);
            return true;
        }
    }
}
