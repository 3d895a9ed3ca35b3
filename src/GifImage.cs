/*
 * A user control that plays an animated image through ImageAnimator. SetAnimationImage keeps a
 * private clone of the image. StartAnimation subscribes a frame callback that only invalidates the
 * control, and OnPaint advances the frame and draws it stretched over the client area.
 * StopAnimation unsubscribes and repaints the plain control background.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class GifImage : UserControl, ISupportInitialize
    {
        private IContainer components = null;
        private Image image;
        private bool currentlyAnimating;

        public GifImage()
        {
            InitializeComponent();
        }

        public GifImage(IContainer container)
            : this()
        {
            // Only this constructor hooks disposal and turns on double-buffered user painting; the
            // parameterless one leaves both off.
            container.Add(this);

            // On disposal the animation is stopped and the cloned image is released.
            Disposed += (a, b) => OnDisposed();

            SetStyle(
                ControlStyles.DoubleBuffer |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.UserPaint,
                true);
        }

        public void SetAnimationImage(Image image)
        {
            // Rejects single-frame images before anything is stored.
            if (!ImageAnimator.CanAnimate(image))
            {
                throw new System.ArgumentException(
                    Properties.Resources.ImageDoesNotHaveTimeFrames);
            }

            // The clone belongs to this control and is disposed with it, so the caller keeps
            // ownership of its own image.
            this.image = image.Clone() as Image;
        }

        public void StartAnimation()
        {
            // The flag keeps repeated calls from subscribing the callback more than once.
            if (!currentlyAnimating)
            {
                ImageAnimator.Animate(image, OnFrameChanged);

                currentlyAnimating = true;
            }
        }

        public void StopAnimation()
        {
            if (!currentlyAnimating)
                return;

            ImageAnimator.StopAnimate(image, OnFrameChanged);

            currentlyAnimating = false;

            Invalidate();
        }

        private void OnFrameChanged(object sender, System.EventArgs e)
        {
            // The callback only requests a repaint; the frame itself is advanced in OnPaint.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // When not animating, the normal background is painted, and in design mode a single
            // border marks the bounds.
            if (!currentlyAnimating)
            {
                if (Site.DesignMode)
                    BorderStyle = BorderStyle.FixedSingle;

                base.OnPaint(e);

                return;
            }

            // UpdateFrames moves the image to the frame that is currently due, so each paint draws
            // the current frame.
            ImageAnimator.UpdateFrames(image);

            e.Graphics.DrawImage(image, ClientRectangle);
        }

        private void OnDisposed()
        {
            StopAnimation();

            if (image != null)
                image.Dispose();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            // The border is shown only in design mode, so the control is borderless at run time.
            BorderStyle = Site.DesignMode ? BorderStyle.FixedSingle : BorderStyle.None;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GifImage";
            this.Size = new System.Drawing.Size(24, 24);
            this.ResumeLayout(false);
        }
    }
}
