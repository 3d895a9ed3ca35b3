/*
 * Provides a resource-based title and prompt for a value-change dialog, and parses the entered
 * text into a float or a uint that Result returns.
 */
using System;

namespace ProgramRelayFBD
{
    internal sealed class ChangeValuePresenter : IChangeValuePresenter
    {
        private object _newValue;

        #region IChangeValuePresenter Members
        public string Title
        {
            get { return Properties.Resources.String403; }
        }

        public string TextInput
        {
            get { return Properties.Resources.String404; }
        }

        public object Result
        {
            get { return _newValue; }
        }

        public void Aply(string textValue, System.Type typeValue)
        {
            // Commas become dots and invariant culture is used, so "1,5" and "1.5" both give 1.5f;
            // every other type is parsed as UInt32.
            _newValue = (typeValue == typeof(float)) ?
                 (object)Convert.ToSingle(textValue.Replace(',', '.'),
                    System.Globalization.CultureInfo.InvariantCulture) :
                 Convert.ToUInt32(textValue);
        }
        #endregion
    }
}
