// Stand-in for the maker's control library (Owen.ControlLibrary): a text box that shows a hint while it is empty.
using Nevron.UI.WinForm.Controls;

namespace Owen.ControlLibrary
{
    /// <summary>A text box that draws <see cref="Watermark"/> in grey while it is empty and has no focus.</summary>
    public class WatermarkTextBox : NTextBox
    {
        private const int WmPaint = 0x000F;
        private string _watermark = string.Empty;

        public string Watermark
        {
            get => _watermark;
            set
            {
                _watermark = value ?? string.Empty;
                Invalidate();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg != WmPaint || Focused || TextLength > 0 || _watermark.Length == 0) return;
            using var graphics = CreateGraphics();
            TextRenderer.DrawText(graphics, _watermark, Font, ClientRectangle, SystemColors.GrayText, BackColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
