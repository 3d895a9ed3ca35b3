using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ProgramRelayFBD.MVP
{
    /// <summary>
    /// View model whose properties are checked by their data annotation attributes; the errors are shown through <see cref="IDataErrorInfo"/>.
    /// </summary>
    public abstract class BaseViewModelWithDataAnnotation : BaseViewModel, IDataErrorInfo
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <param name="serviceProvider">Hands services to the validation attributes; may be null.</param>
        protected BaseViewModelWithDataAnnotation(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// The errors of all properties, one a line; empty when every property is valid.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, _errors.Values);

        public string this[string columnName] => _errors.TryGetValue(columnName, out var error) ? error : string.Empty;

        /// <summary>
        /// Checks the value against the attributes of the property and keeps the first failure as its error.
        /// </summary>
        /// <returns>Whether the value is valid.</returns>
        protected bool Validate(object value, string propertyName)
        {
            var context = new ValidationContext(this, _serviceProvider, null) { MemberName = propertyName };
            var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            if (Validator.TryValidateProperty(value, context, results))
            {
                _errors.Remove(propertyName);
                return true;
            }

            _errors[propertyName] = results.First().ErrorMessage;
            return false;
        }

        protected void RemoveError(string propertyName)
        {
            _errors.Remove(propertyName);
        }

        /// <summary>
        /// Runs the action; the exception it throws is handed to the returned catcher, which sets it as the property's error.
        /// </summary>
        protected ExceptionCatcher CatchExceptions(Action action, string propertyName)
        {
            try
            {
                action();
                _errors.Remove(propertyName);
                return new ExceptionCatcher(null, null);
            }
            catch (Exception exception)
            {
                return new ExceptionCatcher(exception, error => _errors[propertyName] = error);
            }
        }
    }
}
