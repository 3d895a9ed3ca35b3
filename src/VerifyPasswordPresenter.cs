using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Presenter for the password prompt of a protected macro; after Aply, Result is true when the
    /// entered text equals the password and false otherwise.
    /// </summary>
    internal sealed class VerifyPasswordPresenter : IChangeValuePresenter
    {
        private readonly string _password;
        private bool _matches;

        public VerifyPasswordPresenter(string password)
        {
            _password = password ?? throw new ArgumentNullException(nameof(password));
        }

        #region IChangeValuePresenter Members
        public string Title
        {
            get { return Properties.Resources.PasswordEnterTitle; }
        }

        public string TextInput
        {
            get { return Properties.Resources.EnterPassword; }
        }

        public object Result
        {
            get { return _matches; }
        }

        /// <summary>
        /// The comparison is exact: case and spaces count.
        /// </summary>
        public void Aply(string textValue, Type typeValue)
        {
            _matches = string.Equals(textValue, _password, StringComparison.Ordinal);
        }
        #endregion
    }
}
