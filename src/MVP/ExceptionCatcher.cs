/*
 * Chained after CatchExceptions: each HandleException call checks the caught exception against one
 * type, and HandleUnhandledException, called last, rethrows it if no call matched.
 */
using System;
using System.Runtime.ExceptionServices;

namespace ProgramRelayFBD.MVP
{
    /// <summary>
    /// What <see cref="BaseViewModelWithDataAnnotation.CatchExceptions"/> caught: each handled kind becomes the property's error,
    /// anything else is thrown again by <see cref="HandleUnhandledException"/>.
    /// </summary>
    public sealed class ExceptionCatcher
    {
        private readonly Exception _exception;
        private readonly Action<string> _setError;
        private bool _handled;

        internal ExceptionCatcher(Exception exception, Action<string> setError)
        {
            _exception = exception;
            _setError = setError;
        }

        public ExceptionCatcher HandleException<TException>() where TException : Exception
        {
            // A null exception never matches, so the null setter is never called; after the first
            // match, later handlers are skipped.
            if (!_handled && _exception is TException)
            {
                _setError(_exception.Message);
                _handled = true;
            }

            return this;
        }

        public void HandleUnhandledException()
        {
            // Capture keeps the original stack trace on rethrow.
            if (_exception != null && !_handled)
                ExceptionDispatchInfo.Capture(_exception).Throw();
        }
    }
}
