// Stand-in for the maker's wait cursor (Owen.ExternalInterfaces): shows the hourglass while it lives.
using System.Windows.Forms;

namespace Owen.ExternalInterfaces
{
    /// <summary>Shows the wait cursor over a control, or over the whole application, until it is disposed.</summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Control _control;
        private readonly Cursor _previous;

        /// <summary>The wait cursor for the whole application.</summary>
        public WaitCursor()
        {
            _previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>The wait cursor over the control; a null control means the whole application.</summary>
        public WaitCursor(Control control) : this()
        {
            _control = control;
            if (_control != null)
            {
                _previous = _control.Cursor;
                _control.Cursor = Cursors.WaitCursor;
            }
        }

        public void Dispose()
        {
            if (_control != null)
            {
                _control.Cursor = _previous;
                Cursor.Current = Cursors.Default;
            }
            else
            {
                Cursor.Current = _previous;
            }
        }
    }
}
