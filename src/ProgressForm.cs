using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Modeless window showing the progress of a long job: a message, a progress bar and a cancel
    /// button. Given a <see cref="ProgressViewModel"/>, it follows the model's text and values.
    /// </summary>
    public sealed class ProgressForm : NForm
    {
        private readonly Label _labelMessage;

        private readonly ProgressViewModel? _viewModel;

        public ProgressForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ControlBox = false;
            ClientSize = new Size(360, 110);

            _labelMessage = new Label { Location = new Point(12, 9), Size = new Size(336, 30) };
            ProgressBar = new NProgressBar { Location = new Point(12, 42), Size = new Size(336, 23) };
            ProgressBar.Properties.ShowText = true;
            ButtonCancel = new Button
            {
                Text = "Cancel",
                Location = new Point(273, 75),
                Size = new Size(75, 23),
                DialogResult = DialogResult.Cancel
            };
            Controls.AddRange(new Control[] { _labelMessage, ProgressBar, ButtonCancel });
        }

        public ProgressForm(ProgressViewModel viewModel) : this()
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            UpdateFromModel();
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public NProgressBar ProgressBar { get; }

        public Button ButtonCancel { get; }

        /// <summary>
        /// The cancel button can be pressed.
        /// </summary>
        public bool IsCancelButtonEnabled
        {
            get => ButtonCancel.Enabled;
            set => ButtonCancel.Enabled = value;
        }

        /// <summary>
        /// Shows the message above the progress bar.
        /// </summary>
        public void DisplayMessage(string message)
        {
            _labelMessage.Text = message;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The model is reported from the work's thread; the controls change on the form's own.
            if (InvokeRequired)
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new Action(UpdateFromModel));
                }
                return;
            }
            UpdateFromModel();
        }

        private void UpdateFromModel()
        {
            if (_viewModel == null || IsDisposed)
            {
                return;
            }
            DisplayMessage(_viewModel.Text);
            ProgressBar.Properties.Maximum = _viewModel.MaxValue;
            ProgressBar.Properties.Value = _viewModel.Value;
        }
    }
}
