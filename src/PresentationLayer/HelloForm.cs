using System;
using System.Drawing;
using System.Windows.Forms;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Заставка, которую показывает свой поток, пока главное окно загружается. Заставка пишет, что сейчас делается,
    /// прячется, пока главное окно показывает свои сообщения, и закрывается, когда загрузка окончена.
    /// </summary>
    public sealed class HelloForm : Form
    {
        private readonly HelloFormPresenter _presenter;
        private readonly Label _action;
        private readonly object _sync = new object();
        private bool _isLoaded;

        public HelloForm(HelloFormPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            Size = new Size(420, 160);
            Text = Brand.Current.AppTitle;

            var title = new Label
            {
                Dock = DockStyle.Fill,
                Text = Brand.Current.AppTitle,
                Font = new Font(Font.FontFamily, 16f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter
            };
            _action = new Label
            {
                Dock = DockStyle.Bottom,
                Height = 30,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(8, 0, 8, 0)
            };
            Controls.Add(title);
            Controls.Add(_action);

            _presenter.TextActionChanged += OnTextActionChanged;
            _presenter.HelloFormBreaking += OnHelloFormBreaking;
            _presenter.HelloFormResuming += OnHelloFormResuming;
            _presenter.FormLoaded += OnFormLoaded;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The main form may have finished loading before this thread showed the form.
            lock (_sync)
            {
                if (_isLoaded)
                    Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _presenter.TextActionChanged -= OnTextActionChanged;
                _presenter.HelloFormBreaking -= OnHelloFormBreaking;
                _presenter.HelloFormResuming -= OnHelloFormResuming;
                _presenter.FormLoaded -= OnFormLoaded;
            }
            base.Dispose(disposing);
        }

        private void OnTextActionChanged(object sender, string text)
        {
            RunOnFormThread(() => _action.Text = text);
        }

        private void OnHelloFormBreaking(object sender, EventArgs e)
        {
            RunOnFormThread(Hide);
        }

        private void OnHelloFormResuming(object sender, EventArgs e)
        {
            RunOnFormThread(Show);
        }

        /// <summary>
        /// Raised on the main form's thread: the main form is brought forward there, and the splash is closed on its own thread.
        /// </summary>
        private void OnFormLoaded(object sender, EventArgs e)
        {
            lock (_sync)
            {
                _isLoaded = true;
                RunOnFormThread(Close);
            }
            _presenter.ActivateMainForm();
        }

        private void RunOnFormThread(Action action)
        {
            if (IsDisposed || !IsHandleCreated)
                return;
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
