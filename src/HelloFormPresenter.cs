/*
 * Passes greeting-window requests to subscribers through events, and can activate the main form
 * given at construction. EndLoadForm traces a resource message, sends the same text to
 * TextActionChanged listeners, and then raises FormLoaded, in that order.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class HelloFormPresenter
    {
        #region Fields
        private readonly Form _mainForm;
        #endregion

        #region Events
        public event EventHandler HelloFormResuming;

        public event EventHandler HelloFormBreaking;

        public event Action<object, string> TextActionChanged;

        public event EventHandler FormLoaded;
        #endregion

        #region Constructors
        public HelloFormPresenter(Form mainForm)
        {
            // A null form is rejected here because ActivateMainForm calls into it without a check.
            if (mainForm == null) throw new ArgumentNullException("mainForm");

            _mainForm = mainForm;
        }
        #endregion

        #region Methods
        internal void ResumeHelloWindow()
        {
            // Each raiser copies the event to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            EventHandler handler = HelloFormResuming;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        internal void BreakHelloWindow()
        {
            EventHandler handler = HelloFormBreaking;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        internal void SetTextAction(string text)
        {
            var handler = TextActionChanged;
            if (handler != null) handler(this, text);
        }

        private void FireFormLoaded()
        {
            EventHandler handler = FormLoaded;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal void EndLoadForm()
        {
            Trace.WriteLine(Properties.Resources.String360);
            SetTextAction(Properties.Resources.String360);
            FireFormLoaded();
        }

        internal void ActivateMainForm()
        {
            _mainForm.Activate();
        }
        #endregion
    }
}
