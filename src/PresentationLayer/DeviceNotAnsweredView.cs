using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Ожидание прибора, который перестал отвечать при отладке: окно закрывается с "Yes", как только прибор найден,
    /// и с "No", если пользователь перестал ждать.
    /// </summary>
    public sealed class DeviceNotAnsweredView : Form
    {
        private readonly DeviceNotAnsweredPresenter _presenter;

        public DeviceNotAnsweredView(DeviceNotAnsweredPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            Text = Brand.Current.AppTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 130);

            var text = new Label { Dock = DockStyle.Fill, Padding = new Padding(12), Text = Resources.OnlineDebug_DeviceNotAnswered };
            var progress = new ProgressBar { Dock = DockStyle.Bottom, Height = 12, Style = ProgressBarStyle.Marquee };
            var cancel = new Button { Text = "Cancel", Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancel.Click += (sender, e) => _presenter.Cancel();
            cancel.Location = new Point(ClientSize.Width - cancel.Width - 12, 8);
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = ClientSize.Width };
            buttons.Controls.Add(cancel);

            Controls.Add(text);
            Controls.Add(progress);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                await _presenter.WaitForDevice();
                if (!IsDisposed)
                    DialogResult = DialogResult.Yes;
            }
            catch (Exception ex) when (ex is OperationCanceledException
                || ex is AggregateException aggregate && aggregate.Flatten().InnerExceptions[0] is OperationCanceledException)
            {
                if (!IsDisposed)
                    DialogResult = DialogResult.No;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window by its frame stops the waiting too.
            if (DialogResult == DialogResult.None || DialogResult == DialogResult.Cancel)
            {
                _presenter.Cancel();
                DialogResult = DialogResult.No;
            }
            base.OnFormClosing(e);
        }
    }
}
