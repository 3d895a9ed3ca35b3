// Stand-in for the maker's message box (Owen.ExternalInterfaces): a Windows Forms dialog that shows marked-up text with an image and buttons.
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AQteck.MessageBox;

namespace Owen.ExternalInterfaces
{
    /// <summary>The images that message boxes show.</summary>
    public static class OwenSystemImages
    {
        public static Image Error { get; } = SystemIcons.Error.ToBitmap();

        public static Image Exclamation { get; } = SystemIcons.Exclamation.ToBitmap();

        public static Image Information { get; } = SystemIcons.Information.ToBitmap();
    }

    /// <summary>Message boxes whose text may hold the markup of <see cref="ExtensionMethods.ToHtml"/> (&lt;b&gt;, &lt;br/&gt;, links).</summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK,
            Image image = null, IWin32Window owner = null)
        {
            return ShowDialog(text, caption, CaptionsOf(buttons), image, owner, null);
        }

        /// <summary>The links of the text (&lt;a href="..."&gt;) are handed to the processor when clicked.</summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, Image image, IWin32Window owner,
            IHyperLinkProcessor hyperLinkProcessor)
        {
            return ShowDialog(text, caption, CaptionsOf(buttons), image, owner, null, hyperLinkProcessor == null ? null : hyperLinkProcessor.Handle);
        }

        /// <summary>The form that callers write with named arguments: owner first, then the icon.</summary>
        public static DialogResult Show(string text, string caption, IWin32Window owner = null, Image icon = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return ShowDialog(text, caption, CaptionsOf(buttons), icon, owner, null);
        }

        /// <summary>Two buttons with the given captions; the first answers OK, the second Cancel.</summary>
        public static DialogResult ShowWithButtonUserCaptions(string text, string caption, string okCaption, string cancelCaption, Image image)
        {
            return ShowDialog(text, caption, new[] { (okCaption, DialogResult.OK), (cancelCaption, DialogResult.Cancel) }, image, null, null);
        }

        /// <summary>Shows the innermost exception's message, with the whole exception behind a details button.</summary>
        public static DialogResult ShowBaseErrorWithDetails(Exception exception, string caption, string text = null,
            IWin32Window owner = null, Image image = null)
        {
            var message = text ?? exception.GetBaseException().Message.ToHtml();
            return ShowDialog(message, caption, CaptionsOf(MessageBoxButtons.OK), image ?? OwenSystemImages.Error, owner, exception.ToString());
        }

        internal static DialogResult ShowDialog(string text, string caption, (string Caption, DialogResult Result)[] buttons,
            Image image, IWin32Window owner, string details, Action<string> openLink = null)
        {
            using var form = new MessageBoxForm(text ?? string.Empty, caption, buttons, image, details, openLink);
            return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
        }

        private static (string, DialogResult)[] CaptionsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { ("OK", DialogResult.OK), ("Cancel", DialogResult.Cancel) };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { ("Abort", DialogResult.Abort), ("Retry", DialogResult.Retry), ("Ignore", DialogResult.Ignore) };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { ("Yes", DialogResult.Yes), ("No", DialogResult.No), ("Cancel", DialogResult.Cancel) };
                case MessageBoxButtons.YesNo:
                    return new[] { ("Yes", DialogResult.Yes), ("No", DialogResult.No) };
                case MessageBoxButtons.RetryCancel:
                    return new[] { ("Retry", DialogResult.Retry), ("Cancel", DialogResult.Cancel) };
                default:
                    return new[] { ("OK", DialogResult.OK) };
            }
        }

        /// <summary>The dialog: image at the left, text with its links, buttons at the bottom right.</summary>
        private sealed class MessageBoxForm : Form
        {
            private static readonly Regex Link = new Regex("<a\\s+[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            public MessageBoxForm(string text, string caption, (string Caption, DialogResult Result)[] buttons, Image image,
                string details, Action<string> openLink)
            {
                Text = caption;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterParent;
                MinimizeBox = MaximizeBox = ShowInTaskbar = false;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                Padding = new Padding(12);

                var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
                if (image != null)
                {
                    layout.Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
                }
                layout.Controls.Add(CreateText(text, openLink), 1, 0);

                var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, Margin = new Padding(0, 12, 0, 0) };
                foreach (var (buttonCaption, result) in buttons.Reverse())
                {
                    var button = new Button { Text = buttonCaption, DialogResult = result, AutoSize = true };
                    buttonPanel.Controls.Add(button);
                    if (result == DialogResult.Cancel || buttons.Length == 1)
                    {
                        CancelButton = button;
                    }
                }
                AcceptButton = (IButtonControl)buttonPanel.Controls[buttonPanel.Controls.Count - 1];
                if (details != null)
                {
                    var detailsBox = new TextBox { Text = details, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Width = 480, Height = 160, Visible = false };
                    var detailsButton = new Button { Text = "Details", AutoSize = true };
                    detailsButton.Click += (_, _) => detailsBox.Visible = !detailsBox.Visible;
                    buttonPanel.Controls.Add(detailsButton);
                    layout.Controls.Add(detailsBox, 1, 2);
                }
                layout.Controls.Add(buttonPanel, 1, 1);
                Controls.Add(layout);
            }

            private static Control CreateText(string text, Action<string> openLink)
            {
                var plain = new System.Text.StringBuilder();
                var links = new List<(int Start, int Length, string Target)>();
                var position = 0;
                foreach (Match match in Link.Matches(text))
                {
                    plain.Append(text.Substring(position, match.Index - position).FromHtml());
                    var linkText = match.Groups[2].Value.FromHtml();
                    links.Add((plain.Length, linkText.Length, match.Groups[1].Value));
                    plain.Append(linkText);
                    position = match.Index + match.Length;
                }
                plain.Append(text.Substring(position).FromHtml());
                // Mono's link label measures each line of its text and each end of a link as a range, and GDI+ takes
                // at most 32 ranges: a text without links, or one too long for that, goes into a plain label.
                if (links.Count == 0 || plain.ToString().Split('\n').Length + 2 * links.Count > 32)
                {
                    var shown = new Label { AutoSize = true, MaximumSize = new Size(480, 0), Text = plain.ToString() };
                    // A text taller than half the screen scrolls in a box, so that the buttons stay on the screen.
                    var height = Screen.PrimaryScreen.WorkingArea.Height / 2;
                    return shown.GetPreferredSize(new Size(480, 0)).Height <= height ? shown
                        : new TextBox { Text = shown.Text, Multiline = true, ReadOnly = true, TabStop = false, ScrollBars = ScrollBars.Vertical, Width = 480, Height = height };
                }
                var label = new LinkLabel { AutoSize = true, MaximumSize = new Size(480, 0), Text = plain.ToString() };
                label.Links.Clear();
                foreach (var (start, length, target) in links)
                {
                    label.Links.Add(start, length, target);
                }
                label.LinkClicked += (_, e) => openLink?.Invoke((string)e.Link.LinkData);
                return label;
            }
        }
    }
}
