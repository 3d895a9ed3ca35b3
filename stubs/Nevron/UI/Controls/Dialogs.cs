// Stand-in for the UI suite's task dialog and popup notification (Nevron.UI.WinForm.Controls): both show as small Windows Forms windows.
using System.ComponentModel;
using System.Drawing;
using Nevron.Globalization;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>Where a task dialog opens.</summary>
    public enum TaskDialogDisplayPosition
    {
        OwnerCenter,
        RelativeToWindowCenter,
        AbsoluteCenter
    }

    /// <summary>The progress a task dialog shows.</summary>
    public enum TaskDialogProgressType
    {
        None,
        Marquee
    }

    /// <summary>The predefined buttons of a task dialog.</summary>
    [Flags]
    public enum TaskDialogButtons
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    /// <summary>What a task dialog reports to its Notify handlers.</summary>
    public enum TaskDialogNotification
    {
        ButtonClicked,
        Closed,
        Destroyed
    }

    /// <summary>A notification of a task dialog.</summary>
    public class NTaskDialogNotifyArgs : EventArgs
    {
        public NTaskDialogNotifyArgs(TaskDialogNotification notification)
        {
            Notification = notification;
        }

        public TaskDialogNotification Notification { get; }
    }

    public delegate void NTaskDialogCallBack(object sender, NTaskDialogNotifyArgs e);

    /// <summary>The running marquee of a task dialog.</summary>
    public class NMarqueeProgress
    {
        /// <summary>The interval of the marquee's steps, in milliseconds.</summary>
        public int RepeatInterval { get; set; } = 100;

        /// <summary>Whether the marquee runs.</summary>
        internal bool Running { get; private set; }

        public void Start() => Running = true;
    }

    /// <summary>
    /// A modal dialog with a title, a content (image and text), a marquee and the user's buttons. A click on a button, or its
    /// PerformClick, raises Notify with ButtonClicked for the button and closes the dialog; closing raises Closed and Destroyed.
    /// </summary>
    public class NTaskDialog : Component
    {
        private Form _form;

        public string Title { get; set; } = string.Empty;
        public int PreferredWidth { get; set; } = 360;
        public TaskDialogDisplayPosition DisplayPosition { get; set; }
        public bool Cancelable { get; set; } = true;
        public NImageAndTextItem Content { get; } = new NImageAndTextItem();
        public TaskDialogProgressType ProgressType { get; set; }
        public NMarqueeProgress MarqueeProgress { get; } = new NMarqueeProgress();
        public NPushButtonElement[] UserButtons { get; set; } = new NPushButtonElement[0];
        public TaskDialogButtons PredefinedButtons { get; set; } = TaskDialogButtons.OK;

        public event NTaskDialogCallBack Notify;

        /// <summary>Shows the dialog and returns when it is closed.</summary>
        public void Show() => Show(null);

        /// <summary>Shows the dialog over a window and returns when it is closed.</summary>
        public void Show(IWin32Window owner)
        {
            using (_form = CreateForm(owner))
            {
                EventHandler onClick = (sender, _) => ClickButton((NButtonBaseElement)sender);
                foreach (var button in UserButtons)
                    button.Click += onClick;
                try
                {
                    _form.ShowDialog(owner);
                }
                finally
                {
                    foreach (var button in UserButtons)
                        button.Click -= onClick;
                }
            }
            _form = null;
            OnNotify(this, TaskDialogNotification.Closed);
            OnNotify(this, TaskDialogNotification.Destroyed);
        }

        private void ClickButton(NButtonBaseElement button)
        {
            OnNotify(button, TaskDialogNotification.ButtonClicked);
            if (_form != null)
            {
                _form.DialogResult = DialogResult.OK;
                _form.Close();
            }
        }

        private void OnNotify(object sender, TaskDialogNotification notification) => Notify?.Invoke(sender, new NTaskDialogNotifyArgs(notification));

        private Form CreateForm(IWin32Window owner)
        {
            var form = new Form
            {
                Text = Title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                ControlBox = Cancelable,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                StartPosition = owner == null || DisplayPosition == TaskDialogDisplayPosition.AbsoluteCenter
                    ? FormStartPosition.CenterScreen
                    : FormStartPosition.CenterParent
            };
            var layout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                Padding = new Padding(12),
                Dock = DockStyle.Fill
            };
            var text = new Label
            {
                AutoSize = true,
                MaximumSize = new Size(PreferredWidth, 0),
                Text = Content.PlainText,
                Image = Content.Image,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(Content.Image?.Width + 8 ?? 0, 0, 0, 0),
                MinimumSize = new Size(0, Content.Image?.Height ?? 0)
            };
            EventHandler onContentChanged = (_, _) => text.Text = Content.PlainText;
            Content.Changed += onContentChanged;
            form.FormClosed += (_, _) => Content.Changed -= onContentChanged;
            layout.Controls.Add(text);
            if (ProgressType == TaskDialogProgressType.Marquee)
            {
                layout.Controls.Add(new ProgressBar
                {
                    Style = System.Windows.Forms.ProgressBarStyle.Marquee,
                    MarqueeAnimationSpeed = MarqueeProgress.Running ? MarqueeProgress.RepeatInterval : 0,
                    Width = PreferredWidth
                });
            }
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Width = PreferredWidth };
            foreach (var element in UserButtons.Where(button => button.Visible))
            {
                var button = new Button { Text = element.PlainText, AutoSize = true };
                button.Click += (_, _) => element.PerformClick();
                buttons.Controls.Add(button);
            }
            if ((PredefinedButtons & TaskDialogButtons.OK) != 0)
                buttons.Controls.Add(new Button { Text = NLocalizationManager.Instance.Translate("OK"), DialogResult = DialogResult.OK });
            if ((PredefinedButtons & TaskDialogButtons.Cancel) != 0)
                buttons.Controls.Add(new Button { Text = NLocalizationManager.Instance.Translate("Cancel"), DialogResult = DialogResult.Cancel });
            if (buttons.Controls.Count > 0)
                layout.Controls.Add(buttons);
            form.Controls.Add(layout);
            return form;
        }
    }

    /// <summary>The predefined looks of a popup notification.</summary>
    public enum PredefinedPopupStyle
    {
        Default,
        QuasiModal
    }

    /// <summary>How a popup notification comes into view.</summary>
    public enum PopupAnimation
    {
        None,
        Fade,
        Move
    }

    /// <summary>
    /// A popup notification: a small topmost window with a caption and a content, at PreferredBounds. An auto-hiding one closes
    /// itself after VisibleSpan milliseconds; a click on a link of the content raises its HyperLinkClick.
    /// </summary>
    public class NPopupNotify : Component
    {
        private Form _window;
        private System.Windows.Forms.Timer _hideTimer;
        private readonly Label _contentLabel = new Label { Dock = DockStyle.Fill, Padding = new Padding(4) };

        public NPopupNotify()
        {
            Content.Host = _contentLabel;
            _contentLabel.Click += (_, _) => Content.ClickLink();
        }

        public NPalette Palette { get; } = new NPalette();
        public NCaptionElement Caption { get; } = new NCaptionElement();
        public NImageAndTextItem Content { get; } = new NImageAndTextItem();
        public Rectangle PreferredBounds { get; set; }
        public bool AutoHide { get; set; }
        public int VisibleSpan { get; set; } = 5000;
        public int Opacity { get; set; } = 255;
        public int AnimationInterval { get; set; }
        public bool FullOpacityOnMouseOver { get; set; }
        public bool VisibleOnMouseOver { get; set; }
        /// <summary>
        /// Animation and AnimationInterval are stored but never read in this stub, so the popup
        /// window appears at once; Nevron's popup uses them to fade or move into view.
        /// </summary>
        public PopupAnimation Animation { get; set; }
        public bool EnableSkinning { get; set; }
        public PredefinedPopupStyle PredefinedStyle { get; set; }
        public bool TopMost { get; set; }

        /// <summary>Whether the popup is on screen.</summary>
        public bool IsDisplayed => _window != null && _window.Visible;

        public event EventHandler Closed;

        public void Show()
        {
            if (_window == null)
                _window = CreateWindow();
            _window.Show();
            if (AutoHide)
            {
                _hideTimer = new System.Windows.Forms.Timer { Interval = Math.Max(1, VisibleSpan) };
                _hideTimer.Tick += (_, _) =>
                {
                    if (VisibleOnMouseOver && _window.Bounds.Contains(Cursor.Position))
                        return;
                    Hide();
                };
                _hideTimer.Start();
            }
        }

        /// <summary>Closes the popup and raises Closed.</summary>
        public void Hide()
        {
            _window?.Close();
        }

        private Form CreateWindow()
        {
            var window = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                TopMost = TopMost,
                Text = Caption.Content.PlainText,
                Bounds = PreferredBounds,
                Opacity = AutoHide ? Opacity / 255.0 : 1.0
            };
            _contentLabel.Text = Content.PlainText;
            _contentLabel.Image = Content.Image;
            _contentLabel.ImageAlign = ContentAlignment.TopLeft;
            _contentLabel.TextAlign = ContentAlignment.TopRight;
            window.Controls.Add(_contentLabel);
            window.FormClosed += (_, _) =>
            {
                _hideTimer?.Dispose();
                _hideTimer = null;
                window.Controls.Remove(_contentLabel);
                _window = null;
                Closed?.Invoke(this, EventArgs.Empty);
            };
            return window;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _hideTimer?.Dispose();
                _window?.Dispose();
                _contentLabel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
