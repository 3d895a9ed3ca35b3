/*
 * A progress bar whose filled part is drawn in one solid color, taken from a green-orange-red
 * gradient at the current percentage. The gradient is rendered into a bitmap the size of the
 * client area and rebuilt on resize. DoPaint reads the bitmap pixel at the right edge of the fill
 * to color the bar, then draws the text and the border.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    [SupportedOSPlatform("windows")]
    public class ProgressBarColor : NProgressBar
    {
        /// <summary>
        /// Stays -1 until first set. Value keeps the raw number, while the base bar receives a copy
        /// clamped to 0..Maximum.
        /// </summary>
        private int value = -1;
        private int percent;
        private readonly NProgressBarRenderInfo infoRender = new NProgressBarRenderInfo();

        private Bitmap sourceBitmapGradient;

        internal Bitmap SourceBitmapGradient
        {
            get => sourceBitmapGradient ?? (sourceBitmapGradient = CreateSourceBitmap());
        }

        public int Value
        {
            get => value;
            set
            {
                this.value = value;
                var properties = Properties;
                properties.Value = Math.Max(0, Math.Min(value, properties.Maximum));
                // Rounded to the nearest whole percent of Maximum, using the unclamped value. With
                // Maximum 200, Value 101 gives floor(50.5 + 0.5) = 51. Values above Maximum give
                // more than 100.
                percent = (int) Math.Floor(value * 100.0f / properties.Maximum + 0.5);
            }
        }

        public int Percent => percent;

        public ProgressBarColor()
        {
            infoRender.BorderStyle = Nevron.UI.BorderStyle3D.FixedSingle;
            infoRender.BaseBorderColor = SystemColors.ActiveBorder;
        }

        public void Reset()
        {
            Value = 0;
            Properties.Text = string.Empty;
        }

        protected override void DoPaint(PaintEventArgs e)
        {
            // Fill width in pixels, capped at the last column so GetPixel stays inside the bitmap.
            // A width of 200 at 51 percent gives floor(102 + 0.5) = 102.
            var width = Math.Min(ClientRectangle.Width - 1, (int) Math.Floor(ClientRectangle.Width * 0.01 * Percent + 0.5));
            // Row 0 is enough because the gradient runs horizontally, so each row holds the same
            // colors.
            var color = SourceBitmapGradient.GetPixel(width, 0);
            var brushText = new SolidBrush(Palette.ControlText);
            var brushVolume = new SolidBrush(color);
            try
            {
                e.Graphics.FillRectangle(brushVolume, 0, 0, width, ClientRectangle.Height);
                e.Graphics.DrawString(Properties.Text, Font, brushText, ClientRectangle, Renderer.StringFormat);
                Renderer.DrawBorder(e.Graphics, infoRender);
            }
            finally
            {
                brushText.Dispose();
                brushVolume.Dispose();
            }
        }

        private Bitmap CreateSourceBitmap()
        {
            var rect = ClientRectangle;
            infoRender.Bounds = rect;
            // Green covers the first 40 percent of the width, then blends to orange at 80 percent
            // and to red at the end.
            var colorBlend = new ColorBlend
            {
                Positions = new[] { 0, 0.4f, 0.8f, 1.0f },
                Colors = new[] { Color.Green, Color.Green, Color.Orange, Color.Red }
            };
            using var brush = new LinearGradientBrush(rect, Color.Black, Color.Black, 0.0f)
            {
                InterpolationColors = colorBlend
            };

            // The previous bitmap is freed before it is replaced.
            sourceBitmapGradient?.Dispose();

            sourceBitmapGradient = new Bitmap(rect.Width, rect.Height);
            using var graphics = Graphics.FromImage(sourceBitmapGradient);
            graphics.FillRectangle(brush, rect);

            return sourceBitmapGradient;
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);

            sourceBitmapGradient = CreateSourceBitmap();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                sourceBitmapGradient?.Dispose();

            base.Dispose(disposing);
        }
    }
}
