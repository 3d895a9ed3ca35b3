/*
 * Draws a button-derived status panel entirely by hand: a background, text centred in the area to
 * the right of the image, the image at the left and a border. Mouse hover sets a flag and
 * repaints. While DisableClickable is false, the hover state adds a faint highlight fill and a
 * stronger highlight border. Each paint renders into an off-screen bitmap and then copies it to
 * the screen in one call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer
{
    /// <summary>
    /// Элемент управления, предоставляющий клик на панели без рамки.
    /// </summary>
    public sealed class ClickableStatusPanel : NButton
    {
        /// <summary>
        /// Set in OnMouseHover and cleared in OnMouseLeave; only Draw reads it.
        /// </summary>
        private bool _isHover = false;
        /// <summary>
        /// Centres the text both horizontally and vertically in its rectangle; one instance is kept
        /// and reused on every paint.
        /// </summary>
        private readonly StringFormat _stringFormat = new StringFormat
                                                {
                                                    Alignment = StringAlignment.Center,
                                                    LineAlignment = StringAlignment.Center
                                                };

        /// <summary>
        /// Возвращает или задает признак, запрещающий активировать элемент управления.
        /// </summary>
        public bool DisableClickable
        {
            get;
            set;
        }

        #region Overrides of Control

        /// <summary>
        /// Replaces the base painting entirely. Drawing into a bitmap the size of the control and
        /// copying it in one call avoids showing intermediate stages. A zero width or height makes
        /// the Bitmap constructor throw.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            using (var bitmap = new Bitmap(Width, Height))
            {
                Draw(bitmap);
                pevent.Graphics.DrawImage(bitmap, Point.Empty);
            }
        }
        
        /// <summary>
        /// Hover is reported only after the mouse rests over the control, so the highlight appears
        /// after a short delay. Refresh repaints at once instead of waiting for the next paint.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            
            _isHover = true;
            Refresh();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Clearing the flag and repainting removes the highlight as soon as the mouse leaves.
            _isHover = false;
            Refresh();
        }
        #endregion

        #region Private

        private void Draw(Image bitmap)
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                const int leftMargin = 0;
                using (Brush brush = new SolidBrush(Color.Black))
                {
                    var rect = new Rectangle(0, 0, Width, Height);
                
                    // Clearing to the button face colour first gives every paint an opaque
                    // background beneath the overlays.
                    graphics.Clear(SystemColors.ButtonFace);

                    // An alpha of 20 out of 255 makes the highlight fill faint, about 8 percent
                    // opaque.
                    if ((DisableClickable == false) && _isHover)
                    {
                        using (var burh = new SolidBrush(Color.FromArgb(20, SystemColors.Highlight)))
                            graphics.FillRectangle(burh, rect);
                    }

                    // The text area starts after the image width; with no image it spans the whole
                    // control. Example: a control 100 wide with an image 16 wide gets a text
                    // rectangle at x 16 with width 84.
                    var imageWidth = Image?.Width ?? 0;
                    graphics.DrawString(Text, Font, brush,
                        new Rectangle(imageWidth, 0 + leftMargin, Width - imageWidth, Height), _stringFormat);

                    if (Image != null)
                    {
                        // Centres the image vertically and uses the same offset from the left.
                        // Example: Height 24 and an image 16 high give 12 - 8 = 4, so the image is
                        // drawn at (4, 4).
                        graphics.DrawImage(Image,
                            new PointF(Height / 2f - Image.Height / 2f, Height / 2f - Image.Height / 2f));
                    }

                    // The hover border uses the highlight colour at alpha 128, otherwise the
                    // normal active-border colour. Width minus one keeps the right edge inside the
                    // bitmap.
                    if ((DisableClickable == false) && _isHover)
                    {
                        using (System.Drawing.Pen pen = new Pen(Color.FromArgb(128, SystemColors.Highlight)))
                            graphics.DrawRectangle(pen, new Rectangle(0, 0,
                                                                      rect.Width - 1,
                                                                      rect.Height));
                    }
                    else
                    {
                        using (var pen = new Pen(SystemBrushes.ActiveBorder))
                            graphics.DrawRectangle(pen, new Rectangle(0, 0,
                                                                          rect.Width - 1,
                                                                          rect.Height));
                    }
                }
            }
        }
        #endregion
    }
}
