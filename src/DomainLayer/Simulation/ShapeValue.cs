/*
 * Diagram rectangle shape that shows a live variable value as text. SetNewValue stores incoming
 * bytes, marks the background as modified or unmodified through the background service, and runs
 * the formatter chosen by UpdateFormatValue, which renders float, unsigned or hex text. SetNewText
 * resizes the shape through the bounds service before changing the text. Paint draws the
 * background and the text, plus an image to the right of the text when an image factory is set.
 * FreezeChangeValue makes SetNewValue ignore values until UnfreezeChangeValue is called.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Nevron;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.Compiling.OnlineDebugging;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Annotations;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    public sealed class ShapeValue : NRectangleShape, IOnlineDebugPinShape
    {
        private readonly VariableType _typeValue;
        private HorizontalAlignment _alignmentValue = HorizontalAlignment.Right;

        private readonly ICalculateShapeBoundsService _calculateShapeBoundsByTextService;
        
        /// <summary>
        /// Last value shown; it is null until the first SetNewValue and after ResetValue, and while
        /// null UpdateValue does nothing.
        /// </summary>
        private byte[] _curValue;
        /// <summary>
        /// Formatter chosen by UpdateFormatValue; it stays null for a non-FP32 type whose format is
        /// neither UInt32 nor Hex, so values are then stored but not shown.
        /// </summary>
        private MethodInvoker _updateValue;

        private Guid _elementId;

        private readonly IValueShapeBackgroundService _backgroundService;
        private IElementMouseActionService _mouseActionService;
        private IImageFactory _imageFactory;

        /// <summary>
        /// While true, SetNewValue drops incoming values entirely, including the background update.
        /// </summary>
        private bool _isUpdateFrozen;

        [CanBeNull]
        public IImageFactory ImageFactory
        {
            get { return _imageFactory; }
            set
            {
                _imageFactory = value;
                // Bounds are recalculated from the current text as soon as the factory changes,
                // with this shape passed to the service; an empty result throws in
                // UpdateShapeBounds.
                UpdateShapeBounds(_calculateShapeBoundsByTextService.CalculateByText(Text,this));
            }
        }

        internal Guid ElementId
        {
            get { return _elementId; }
            set { _elementId = value; }
        }

        internal HorizontalAlignment AlignmentValue
        {
            get { return _alignmentValue; }
            set { _alignmentValue = value; }
        }

        public VariableType TypeValue
        {
            get { return _typeValue; }
        }

        public IElementMouseActionService MouseActionService
        {
            get { return _mouseActionService; }
            // Null is rejected; the constructor installs EmptyMouseActionService.Instance as the
            // no-op handler.
            set { _mouseActionService = value ?? throw new ArgumentNullException("value"); }
        }

        public ShapeValue(NRectangleF rect, Color textColor, VariableType typeValue, FormatValue formatValue, ICalculateShapeBoundsService calculateShapeBoundsByTextService, IValueShapeBackgroundService valueShapeBackgroundService)
            : base(rect)
        {
            // An empty rectangle is rejected with ArgumentNullException.
            if(rect.IsEmpty)
                throw new ArgumentNullException("rect");

            _typeValue = typeValue;
            _calculateShapeBoundsByTextService = calculateShapeBoundsByTextService ?? throw new ArgumentNullException("calculateShapeBoundsByTextService");
            _backgroundService = valueShapeBackgroundService ?? throw new ArgumentNullException("valueShapeBackgroundService");

            // With a no-op handler in place from the start, OnMouseDown can call the service
            // without a null check.
            _mouseActionService = EmptyMouseActionService.Instance;

            Style = new NStyle
            {
                TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize),textColor)
                {
                    StringFormatStyle =
                    {
                        HorzAlign = HorzAlign.Left,
                        VertAlign = VertAlign.Bottom
                    }
                },
                StrokeStyle = NativeMethods.StrokeEmpty
            };

            Protection = new NAbilities(AbilitiesMask.BBox);

            // The formatter is picked before any value arrives.
            UpdateFormatValue(formatValue);
        }

        public void FreezeChangeValue()
        {
            _isUpdateFrozen = true;
        }

        public void UnfreezeChangeValue()
        {
            _isUpdateFrozen = false;
        }

        internal void UpdateFormatValue(FormatValue formatValue)
        {
            // FP32 values are always shown as float, whatever format is requested.
            if(_typeValue == VariableType.FP32)
            {
                _updateValue = UpdateValueAsFloat;
                return;
            }
            switch(formatValue)
            {
                case FormatValue.UInt32:
                    _updateValue = UpdateValueAsUint;
                    break;
                case FormatValue.Hex:
                    _updateValue = UpdateValueAsHex;
                    break;
            }
        }

        internal void UpdateValue()
        {
            // There is nothing to show until both a value and a formatter exist.
            if(_curValue == null || _updateValue == null)
                return;

            _updateValue();
        }

        private void UpdateValueAsFloat()
        {
            // The first four bytes are read as a single-precision float, so _curValue must hold at
            // least four bytes.
            SetNewText(NativeMethods.FormatFloat(BitConverter.ToSingle(_curValue, 0)));
        }

        private void UpdateValueAsHex()
        {
            // The bytes pass through ComplementBytes(4) before a 32-bit unsigned read, and "X2"
            // pads to at least two hex digits: 10 shows as 0x0A and 300 as 0x12C.
            SetNewText("0x" + BitConverter.ToUInt32(_curValue.ComplementBytes(4).ToArray(), 0).ToString("X2", NumberFormatInfo.CurrentInfo));
        }

        private void UpdateValueAsUint()
        {
            // This uses the same 32-bit read as the hex form, printed in decimal with the current
            // culture's number format.
            SetNewText(BitConverter.ToUInt32(_curValue.ComplementBytes(4).ToArray(), 0).ToString(NumberFormatInfo.CurrentInfo));
        }

        public void SetNewValue(byte[] value)
        {
            // Null is refused before the frozen check, so it throws even while frozen.
            if(value == null)
                throw new InvalidOperationException();

            if (_isUpdateFrozen)
                return;

            // The first value after creation or ResetValue sets no background state; a later value
            // marks the background unmodified if its bytes are identical and modified if they
            // changed.
            if(_curValue != null)
            {
                // An identical value returns early, so the text is not formatted again.
                if (_curValue.SequenceEqual(value))
                {
                    _backgroundService.SetShapeBackgroundAsUnmodified(this);
                    return;
                }
                _backgroundService.SetShapeBackgroundAsModified(this);
            }

            _curValue = value;

            UpdateValue();
        }

        public void ResetValue()
        {
            // Both the text and the stored value are cleared, so the next SetNewValue counts as a
            // first value and leaves the background alone.
            Text = string.Empty;
            _curValue = null;
        }

        public void SetBackgroundColor(Color color)
        {
            // A hidden shape keeps its color.
            if(Visible == false)
                return;

            int processed = color.ToArgb();

            var fillStyle = Style.FillStyle as NColorFillStyle;
            // Only a solid color fill is changed, and the write is skipped when the ARGB value
            // already matches.
            if(fillStyle == null || fillStyle.Color.ToArgb() == processed)
                return;

            fillStyle.Color = color;
        }

        public Rectangle GetBounds()
        {
            return Bounds.ToRectangle();
        }

        internal void SetNewText(string text)
        {
            // An ordinal comparison skips resizing when the text is unchanged.
            if (string.Equals(Text,text,StringComparison.Ordinal))
                return;
            
            // Bounds are updated from the new text before Text is assigned.
            UpdateShapeBounds(_calculateShapeBoundsByTextService.CalculateByText(text,this));
            Text = text;
        }

        public override void Paint(NPaintContext context)
        {
            // The background is painted with only the fill style, over the whole bounds.
            context.BackgroundStyleRenderer.PaintBackground(new NBackgroundStyle { FillStyle = Style.FillStyle }, Bounds);

            var textStyle = GetTextStyle();
            context.TextRenderer.PaintText(textStyle, Text, Bounds,true,AlignmentValue);

            // With an image factory the text style is centered (see GetTextStyle) and an image
            // fills the area to the right of the measured text width.
            if(_imageFactory != null)
            {
                NSizeF sizeText = context.TextRenderer.MeasureText(textStyle, Text, Bounds);
                // Example: bounds 100 units wide and text 40 wide leave an area 60 wide that
                // starts 40 units from the left edge.
                var emptyPartRectF = new NRectangleF(Bounds.X + sizeText.Width, Bounds.Y, Bounds.Width - sizeText.Width, Bounds.Height);
                // The image is sized from that area's device-space height but drawn at the
                // scene-space rectangle.
                var emptyPartRect = context.SceneToDevice.TransformBounds(emptyPartRectF).ToRectangle();
                Graphics nGraphicsDeviceGraphics = new NGraphics(context).DeviceGraphics;
                // The bitmap is created on every paint and disposed right after drawing.
                using (var bitmap = _imageFactory.CreateImageByHeight(emptyPartRect.Height))
                    nGraphicsDeviceGraphics.DrawImage(bitmap, emptyPartRectF.ToRectangleF());
            }
        }

        private void UpdateShapeBounds(NRectangleF bounds)
        {
            // An empty rectangle from the bounds service throws; otherwise Bounds changes only
            // when the new value differs by more than 0.001.
            if(bounds.IsEmpty)
                throw new InvalidOperationException();

            if(!bounds.EqualsWithTolerance(Bounds,0.001f))
                Bounds = bounds;
        }

        private NTextStyle GetTextStyle()
        {
            // Without an image factory the stored style is used as is; otherwise a clone is
            // centered, so the stored style itself stays left-aligned.
            if (_imageFactory == null)
                return Style.TextStyle;
            
            var newStyle = (NTextStyle)Style.TextStyle.Clone();
            newStyle.StringFormatStyle.HorzAlign = HorzAlign.Center;
            return newStyle;
        }

        public override object Clone()
        {
            // Returns this same instance, so a clone shares all state with the original.
            return this;
        }

        public override void OnMouseDown (NMouseEventArgs e)
        {
            // Base handling runs first, then the mouse action service.
            base.OnMouseDown(e);
            _mouseActionService.HandleMouseDown(e);
        }
    }
}
