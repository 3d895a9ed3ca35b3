using System.Threading;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Progress dialog of a firmware update: the programming dialog with a message above its
    /// progress bar, cancelled through a token source of its own.
    /// </summary>
    public class FirmwareForm : ProgrammingForm, ApplicationLayer.ContainersVer2.DeviceSystemFiles.IFirmwareView
    {
        private readonly CancellationTokenSource _cancellationTokenSource;

        private readonly Label _contentLabel;

        public FirmwareForm()
            : this(new CancellationTokenSource())
        {
        }

        private FirmwareForm(CancellationTokenSource cancellationTokenSource)
            : base(cancellationTokenSource)
        {
            _cancellationTokenSource = cancellationTokenSource;
            _contentLabel = new Label { AutoSize = false, Left = 8, Top = 8, Width = ClientSize.Width - 16, Height = 48 };
            // The programming dialog's own controls move down below the message.
            foreach (Control control in Controls)
            {
                control.Top += _contentLabel.Bottom;
            }
            Controls.Add(_contentLabel);
            ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height + _contentLabel.Bottom);
        }

        /// <summary>
        /// The message shown above the progress bar.
        /// </summary>
        public string Content
        {
            get => _contentLabel.Text;
            set => _contentLabel.Text = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellationTokenSource.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
