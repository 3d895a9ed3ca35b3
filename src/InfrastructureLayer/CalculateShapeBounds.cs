/*
 * Computes the scene rectangle a text label needs beside a pin shape. The text is measured with
 * the element block font against the view's window and widened by the image's original width when
 * an image factory is set. The size is then converted from device to scene units, scaled to the
 * view and placed against the pin's bounds by its alignment. The service interfaces are
 * implemented with empty lifecycle methods.
 */
using System;
using System.Drawing;
using Nevron;
using Nevron.GraphicsCore;
using Nevron.Dom;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class CalculateShapeBounds : ICalculateShapeBoundsService, INService, INReferenceProvider
    {
        private readonly NDrawingView _view;
        public IImageFactory ImageFactory { get; set; }

        #region Properties
        public string Name { get; set; } = "CalculateShapeBounds";
        #endregion

        #region Constructor
        public CalculateShapeBounds(NDrawingView view)
        {
            _view = view;
        }
        #endregion

        public NRectangleF CalculateByText(string text, ShapeValue pinShape)
        {
            using (var graphics = Graphics.FromHwnd(_view.Handle))
            {
                using (var font = new Font(ElementBlock.FontName, ElementBlock.FontSize))
                {
                    // Null or empty text is measured as one space, so the label still gets a line
                    // height and a nonzero width.
                    var size = graphics.MeasureString(string.IsNullOrEmpty(text) ? " " : text, font);

                    if (ImageFactory != null)
                        size = new SizeF(size.Width + ImageFactory.GetOriginalSize().Width, size.Height);

                    // Inverting the scene-to-device transform turns the measured device size into
                    // a scene size.
                    var sceneSize = _view.SceneToDevice.InvertRect(new NRectangleF(0, 0, size.Width, size.Height));

                    // Получить новый размер в сетке
                    var newWidth = (float)Math.Ceiling(sceneSize.Width * _view.ScaleX);
                    // As with the width, a partial unit rounds up, e.g. 12.2 becomes 13.
                    var newHeight = (float)Math.Ceiling(sceneSize.Height * _view.ScaleY);

                    var bounds = pinShape.Bounds;

                    // Left puts the label's left edge on the pin's left edge, Right puts its right
                    // edge on the pin's right edge, and Center centres it on the pin's right edge;
                    // the top always matches the pin's top.
                    switch (pinShape.AlignmentValue)
                    {
                        case HorizontalAlignment.Left:
                            sceneSize = new NRectangleF(bounds.Left, bounds.Y, newWidth, newHeight);
                            break;
                        case HorizontalAlignment.Center:
                            sceneSize = new NRectangleF(bounds.Right - newWidth / 2f, bounds.Y, newWidth, newHeight);
                            break;
                        case HorizontalAlignment.Right:
                            sceneSize = new NRectangleF(bounds.Right - newWidth, bounds.Y, newWidth, newHeight);
                            break;
                    }

                    return sceneSize;
                }
            }
        }

        #region INService
        public object ProvideReference(Type referenceType)
        {
            // Reference lookups are not supported; every call throws.
            throw new NotSupportedException();
        }
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void Restart()
        {
        }

        /// <summary>
        /// Never assigned, so it keeps the default ServiceStatus value.
        /// </summary>
        public ServiceStatus Status { get; }
        #endregion
    }
}
