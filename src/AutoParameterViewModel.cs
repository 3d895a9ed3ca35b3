using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    /// <summary>
    /// A ViewModel for <see cref="TextBox"/> with automatic validation on change focus.
    /// </summary>
    internal sealed class AutoParameterViewModel : ParameterViewModel, IDisposable
    {
        private bool disposed;

        #region Constructors

        /// <summary>
        /// Creates the new instance of the <see cref="AutoParameterViewModel"/> class
        /// with specified parameters.
        /// </summary>
        /// <param name="editBox">A text box for view.</param>
        /// <param name="description">A parameter description.</param>
        /// <param name="value">Required value.</param>
        /// <param name="minValue">Min value.</param>
        /// <param name="maxValue">Max value.</param>
        public AutoParameterViewModel(TextBox editBox,
            string description, object value, object minValue, object maxValue)
            : base(editBox, description, value, minValue, maxValue)
        {
            // Attached here so focus leaving the box runs Validate; Dispose detaches it again so
            // the view model does not keep reacting after disposal.
            editBox.Validating += editBox_Validating;
        }

        /// <summary>
        /// Creates the new instance of the <see cref="AutoParameterViewModel"/> class
        /// with specified parameters.
        /// </summary>
        /// <param name="editBox">A text box for view.</param>
        /// <param name="description">A parameter description.</param>
        /// <param name="value">Required value.</param>
        public AutoParameterViewModel(TextBox editBox, string description, object value)
            : this(editBox, description, value, null, null)
        {
        }
        #endregion

        private void editBox_Validating(object sender, CancelEventArgs e)
        {
            // Cancelling keeps focus in the text box until the entered value passes validation.
            if (!Validate()) e.Cancel = true;
        }

        private void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call a no-op instead of unsubscribing twice.
            if (!disposed)
            {
                editBox.Validating -= editBox_Validating;
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The class declares no finalizer, so this call only follows the usual dispose
            // pattern.
            GC.SuppressFinalize(this);
        }
    }
}
