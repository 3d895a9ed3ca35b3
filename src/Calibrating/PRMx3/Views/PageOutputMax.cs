/*
 * Runs the maximum-point step of analog output calibration for one channel. On activation it
 * writes calibration point A to the output in the background, waits the configured output delay,
 * and then lets the user type the measured value. The previous page must place the old A and B
 * coefficients and the measured minimum in Tag; OnGoneToNext reads them. StepForward calculates
 * new coefficients from the measurement and writes dAc.A and dAc.B to the device. Finish then
 * turns on EEPROM storage, and cancel or any failure turns it off.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.PresentationLayer.Calibrating;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;
using ProgramRelayFBD.Properties;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrmCalibrationCoefficients = ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3.CalibrationCoefficients;
using PrmCalibrationValueGroup = ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3.CalibrationValueGroup;

namespace ProgramRelayFBD.Calibrating.PRMx3.Views
{
    public class PageOutputMax : PageBaseDynamic
    {
        private readonly PrmOutputsCalibrationManager _manager;
        private readonly Device _device;
        private ParameterViewModel _viewUserValue;
        /// <summary>
        /// These three fields are set only in OnGoneToNext, so StepForward depends on that call
        /// having happened first.
        /// </summary>
        private float _minValue;
        private Parameter _oldCoefA;
        private Parameter _oldCoefB;

        private AnalogOutputsAgent _calibrationAgent;
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public override string Title
        {
            get { return Resources.String378; }
        }

        public PageOutputMax()
        {
            InitializeComponent();
        }

        public PageOutputMax(string name, PrmOutputsCalibrationManager manager, Device device, AnalogOutputsAgent calibrationAgent)
            : this()
        {
            _manager = manager;
            _device = device;
            _calibrationAgent = calibrationAgent;
            labelChannel.Item.Text = name;
            // Binds the measurement textbox; its Value is cleared on each OnGoneToNext so an old
            // entry is not reused.
            _viewUserValue = new ParameterViewModel(textMaxMeasure, Resources.String371, 0f);
            gifImage1.SetAnimationImage(Resources.Loading_16);
        }

        protected override void Initialize()
        {
            base.Initialize();
            var valuesMax = _manager.Settings.OutputsCalibrationPointsDefaultValues(_manager.Type);
            // The maximum is formatted with the current UI culture so the label matches the user's
            // number format.
            var max = valuesMax.PointMax.ToString(CultureInfo.CurrentUICulture);
            string title;
            string value;
            // Only Voltage and Current have a title and unit here; any other output type stops the
            // page with NotSupportedException.
            switch (_manager.Type)
            {
                case CalibrationOutputType.Voltage:
                    title = Resources.String374;
                    value = max + " " + Resources.String375;
                    break;
                case CalibrationOutputType.Current:
                    title = Resources.String372;
                    value = max + " " + Resources.CurrentUnit;
                    break;
                default:
                    throw new NotSupportedException(Resources.String320);
            }

            labelMaximum.Item.Text = String.Format(Resources.String311, title, value, 2);
        }

        sealed public override void Activate()
        {
            base.Activate();
            SetOutputSignal();
        }

        /// <summary>
        /// Because this is async void, Activate returns before the write completes; the textbox
        /// stays disabled meanwhile so no value can be entered before the output has settled.
        /// </summary>
        private async void SetOutputSignal()
        {
            textMaxMeasure.Enabled = false;
            gifImage1.StartAnimation();
            string error = null;
            try
            {
                // The device write and the delay run on a pool thread; the continuation after the
                // await comes back to the captured UI context, so touching controls below is
                // allowed.
                await Task.Run(async () =>
                {
                    // A.out is addressed by the output index and given CalibrationPointA as text,
                    // driving the output to the calibration level.
                    var paramAout = new Parameter("A.out", typeof(float), _manager.OutputIndex)
                    {
                        Value = _manager.Settings.CalibrationPointA.ToString()
                    };
                    Trace.WriteLine("a_out = " + paramAout.Value);
                    if (false == _device.WriteParameter(paramAout))
                        throw new InvalidOperationException(Resources.String377);
                    // Gives the output time to settle before the user measures it.
                    await Task.Delay(_manager.Settings.OutputDelay);
                });
                textMaxMeasure.Enabled = true;
                textMaxMeasure.Focus();
                gifImage1.StopAnimation();
            }
            catch (InvalidOperationException ex)
            {
                error = ex.Message;
            }
            catch (NotSupportedException ex)
            {
                error = ex.Message;
            }
            finally
            {
                textMaxMeasure.Enabled = true;
                textMaxMeasure.Focus();
                gifImage1.StopAnimation();
            }
            if (false == string.IsNullOrEmpty(error))
            {
                MessageBoxEx.Show(error, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
                // After a failed write, EEPROM storage is switched off so the calibration is not
                // kept.
                ResetToDefaultValues();
            }
        }

        public sealed override void OnGoneToNext()
        {
            // Tag must be a three-element array: old A parameter, old B parameter, then the
            // minimum as a boxed float; any other element types make the casts below throw.
            var args = Tag as object[];
            if (args == null || args.Length != 3)
                throw new ArgumentException(Resources.String312);

            _oldCoefA = (Parameter)args[0];
            _oldCoefB = (Parameter)args[1];
            _minValue = (float)args[2];
            (_viewUserValue as ParameterViewModel).Value = String.Empty;
            base.OnGoneToNext();
        }

        public sealed override bool StepForward()
        {
            try
            {
                // Invalid input keeps the wizard on this page instead of throwing.
                if (false == _viewUserValue.Validate())
                    return false;
                var measure = Convert.ToSingle((_viewUserValue as ParameterViewModel).Value);
                // The measured maximum is paired with the minimum from the previous step; the
                // third value is zero.
                var valuesMeasure = new PrmCalibrationValueGroup(measure, _minValue, 0d);
                var valuesMax = _manager.Settings.OutputsCalibrationPointsDefaultValues(_manager.Type);
                var oldCoefficients = new PrmCalibrationCoefficients(Convert.ToSingle(_oldCoefA.Value), Convert.ToSingle(_oldCoefB.Value), 0d);

                // The manager combines the measured pair, the default points and the old
                // coefficients into the new A and B.
                var coefficient = _manager.CoefficientCalculation(valuesMeasure, valuesMax, oldCoefficients);
                var newA = new Parameter("dAc.A", typeof(float), _manager.CalibrationCoefficientIndex);
                var newB = new Parameter("dAc.B", typeof(float), _manager.CalibrationCoefficientIndex);

                newA.Value = coefficient.PointA.ToString();
                newB.Value = coefficient.PointB.ToString();
                // A is written before B, so if B fails the device already holds the new A.
                if (!_device.WriteParameter(newA))
                    throw new InvalidOperationException(Resources.String380 + " A.");
                if (!_device.WriteParameter(newB))
                    throw new InvalidOperationException(Resources.String380 + " B.");
                return base.StepForward();
            }
            catch (Exception)
            {
                ResetToDefaultValues();
                throw;
            }
        }

        sealed public override bool Finish()
        {
            // A false StepForward returns early, so EEPROM storage is turned on only after both
            // coefficients were written.
            if (!StepForward()) return false;
            _calibrationAgent.EnableEepromStore(true);
            MessageBoxEx.Show(Resources.String309, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, this);
            return base.Finish();
        }

        public sealed override void OnCancel()
        {
            base.OnCancel();
            _calibrationAgent.EnableEepromStore(false);
        }

        private void ResetToDefaultValues()
        {
            try
            {
                _calibrationAgent.EnableEepromStore(false);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
        }

        private System.ComponentModel.IContainer components;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelChannel;
        private Nevron.UI.WinForm.Controls.NTextBox textMaxMeasure;
        private System.Windows.Forms.Label labelMinMeasure;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelMaximum;
        private GifImage gifImage1;

        protected override void Dispose(bool disposing)
        {
            // The container also holds gifImage1, which was created with it, so disposing it
            // releases the animation too.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageOutputMax));
            this.labelChannel = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.textMaxMeasure = new Nevron.UI.WinForm.Controls.NTextBox();
            this.labelMinMeasure = new System.Windows.Forms.Label();
            this.labelMaximum = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.gifImage1 = new GifImage(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.labelChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelMaximum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gifImage1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelChannel
            // 
            this.labelChannel.Item.ContentAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelChannel.Item.Style.TextFillStyle = new Nevron.GraphicsCore.NAdvancedGradientFillStyle(
                new Nevron.GraphicsCore.NArgbColor(((byte)(255)), ((byte)(0)), ((byte)(0)), ((byte)(0))),
                new Nevron.GraphicsCore.NAdvancedGradientPoint[] {
                    new Nevron.GraphicsCore.NAdvancedGradientPoint(
                        new Nevron.GraphicsCore.NArgbColor(((byte)(255)), ((byte)(255)), ((byte)(0)), ((byte)(0))),
                        50F, 0F, 0F, 100F, ((Nevron.GraphicsCore.AGPointShape)(2)))});
            this.labelChannel.Item.Text = resources.GetString("labelChannel.Item.Text");
            resources.ApplyResources(this.labelChannel, "labelChannel");
            this.labelChannel.Name = "labelChannel";
            this.labelChannel.StrokeInfo.Rounding = 5;
            this.labelChannel.TabStop = false;
            // 
            // textMaxMeasure
            // 
            resources.ApplyResources(this.textMaxMeasure, "textMaxMeasure");
            this.textMaxMeasure.Name = "textMaxMeasure";
            this.textMaxMeasure.Palette.BaseScheme = ((Nevron.UI.WinForm.Controls.ColorScheme)(29));
            this.textMaxMeasure.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
            this.textMaxMeasure.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // labelMinMeasure
            // 
            this.labelMinMeasure.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelMinMeasure, "labelMinMeasure");
            this.labelMinMeasure.Name = "labelMinMeasure";
            // 
            // labelMaximum
            // 
            this.labelMaximum.ClientPadding = new Nevron.UI.NPadding(3);
            this.labelMaximum.FillInfo.Draw = false;
            this.labelMaximum.FillInfo.FillStyle = ((Nevron.UI.WinForm.Controls.FillStyle)(1));
            this.labelMaximum.Item.ContentAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMaximum.Item.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMaximum.Item.Style.Glyph = new Nevron.UI.NRectShape(
                System.Drawing.Drawing2D.SmoothingMode.Default,
                new Nevron.GraphicsCore.NSize(0, 0),
                new Nevron.UI.NPadding(0, 0, 0, 0),
                null, null, null, 0,
                ((Nevron.UI.RoundingEdges)(15)));
            this.labelMaximum.Item.Style.TextSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            this.labelMaximum.Item.Text = resources.GetString("labelMaximum.Item.Text");
            this.labelMaximum.Item.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            resources.ApplyResources(this.labelMaximum, "labelMaximum");
            this.labelMaximum.Name = "labelMaximum";
            this.labelMaximum.Palette.BaseScheme = ((Nevron.UI.WinForm.Controls.ColorScheme)(29));
            this.labelMaximum.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
            this.labelMaximum.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.labelMaximum.ShadowInfo.Draw = false;
            this.labelMaximum.StrokeInfo.Draw = false;
            this.labelMaximum.TabStop = false;
            // 
            // gifImage1
            // 
            this.gifImage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.gifImage1, "gifImage1");
            this.gifImage1.Name = "gifImage1";
            this.gifImage1.TabStop = false;
            // 
            // PageOutputMax
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gifImage1);
            this.Controls.Add(this.textMaxMeasure);
            this.Controls.Add(this.labelMinMeasure);
            this.Controls.Add(this.labelMaximum);
            this.Controls.Add(this.labelChannel);
            this.Name = "PageOutputMax";
            ((System.ComponentModel.ISupportInitialize)(this.labelChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelMaximum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gifImage1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
