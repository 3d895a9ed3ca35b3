/*
 * Second step of analogue output calibration for one channel. It drives the output near the top of
 * its range, takes the user's measured reading, and computes a new DAC slope and offset.
 * OnGoneToNext loads a0, b0 and the minimum reading from Tag, and Activate then writes a.out from
 * those coefficients on a background task. StepForward combines the measured maximum with the
 * minimum reading into dac.a and dac.b, rejects results more than 20 % off, and writes both to the
 * device. Finish runs the same path and then shows a completion message.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Owen.ExternalInterfaces;

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.Calibrating
{
    /// <summary>
    /// Страница
    /// </summary>
    public partial class PageOutputMax : PageBaseDynamic
    {
        /// <summary>
        /// Target value shown to the user in current mode; together with PageOutputMin's 5 it gives
        /// the span of 14 used in StepForward.
        /// </summary>
        private const float ValueCurrent = 19.0f;
        /// <summary>
        /// Normalised DAC level for the top point in current mode; its gap to
        /// PageOutputMin.FactorCurrent (0.0625) is 0.875, the constant used in StepForward.
        /// </summary>
        internal const float FactorCurrent = 0.9375f;

        /// <summary>
        /// Target value shown in voltage mode; together with PageOutputMin's 1 it gives the span of
        /// about 8 used in StepForward.
        /// </summary>
        private const float ValueVoltage = 9.0f;
        /// <summary>
        /// Normalised DAC level for the top point in voltage mode; its gap to
        /// PageOutputMin.FactorVoltage (0.1) is about 0.8, the constant used in StepForward.
        /// </summary>
        internal const float FactorVoltage = 0.9f;

        private int channel;
        /// <summary>
        /// Slope and offset currently on the device, taken from Tag in OnGoneToNext; they stay zero
        /// until then.
        /// </summary>
        private float /*DAC*/ a0;
        private float /*DAC*/ b0;
        private TypeOutputEnum typeOutput;
        private readonly Device _device;



        public override string Title
        {
            get { return Properties.Resources.String378; }
        }

        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        /// <summary>
        /// Конструктор
        /// </summary>
        public PageOutputMax()
        {
            InitializeComponent();
        }

        /// <summary>
        /// name is shown in the channel label, and channel selects which device parameters are read
        /// and written. viewUserValue binds textMaxMeasure to the measured value, starting at 0.
        /// </summary>
        public PageOutputMax(string name, int channel, TypeOutputEnum typeOutput, Device device)
            : this()
        {
            this.channel = channel;
            this.typeOutput = typeOutput;
            this._device = device; 

            labelChannel.Item.Text = name;

            viewUserValue = new ParameterViewModel(textMaxMeasure, Properties.Resources.String371, 0.0f);
            gifImage1.SetAnimationImage(Properties.Resources.Loading_16);
        }

        #region View Model

        private ParameterViewModel viewUserValue;

        #endregion

        /// <summary>
        /// Builds the instruction from the output type: the type caption, the target value (9 for
        /// voltage, 19 for current) with its unit, and step number 2. Any other type throws
        /// NotSupportedException.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            string channelTypeStr;
            string analogFormatStr;
            switch (typeOutput)
            {
                case TypeOutputEnum.AnalogueVoltage:
                    channelTypeStr = Properties.Resources.String374;
                    analogFormatStr = ValueVoltage + Properties.Resources.String375;
                    break;
                case TypeOutputEnum.AnalogueCurrent:
                    channelTypeStr = Properties.Resources.String372;
                    analogFormatStr = ValueCurrent + Properties.Resources.String373;
                    break;
                default: throw new NotSupportedException(Properties.Resources.String320);
            }
            // Шаг 2
            labelMaximum.Item.Text = string.Format(Properties.Resources.String311, channelTypeStr, analogFormatStr, 2);
        }

        /// <summary>
        /// Writes the top-point output as soon as the page is shown, so a0 and b0 must already have
        /// been loaded by OnGoneToNext.
        /// </summary>
        public sealed override void Activate()
        {
            base.Activate();

            this.SetOutputSignal();
        }

        /// <summary>
        /// Inverts the current calibration as x = (factor - b0) / a0 so the output lands on the top
        /// normalised level; for example, a0 = 1 and b0 = 0 in voltage mode write 0.9. Device I/O
        /// runs on the thread pool, control returns to the UI thread after the await to re-enable
        /// input, and any write or type error is shown in a message box.
        /// </summary>
        private async void SetOutputSignal()
        {
            // Input stays locked until the write finishes, so no value is entered before the
            // output level is set.
            textMaxMeasure.Enabled = false;
            this.gifImage1.StartAnimation();
            string error = null;
            try
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    var p = new Parameter("a.out", typeof(float), channel);
                    p.Value =
                        (typeOutput == TypeOutputEnum.AnalogueVoltage
                            ? (FactorVoltage - b0)/a0
                            : (typeOutput == TypeOutputEnum.AnalogueCurrent
                                ? (FactorCurrent - b0)/a0
                                : throw new NotSupportedException(Properties.Resources.String320))).ToString();

                    System.Diagnostics.Trace.WriteLine("a_out = "+p.Value);
                    if (!this._device.WriteParameter(p))
                        throw new InvalidOperationException(Properties.Resources.String377);
                });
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
                this.gifImage1.StopAnimation();
            }

            if (!string.IsNullOrEmpty(error))
                MessageBoxEx.Show(error, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this, null);
        }

        /// <summary>
        /// Tag must be a three-element object array of boxed floats in the order a0, b0, minimum
        /// reading, matching what PageOutputMin.StepForward builds; any other shape throws
        /// ArgumentException.
        /// </summary>
        public sealed override void OnGoneToNext()
        {
            /*
         * tag => значения a0, b0 и minValue 
         */
            // извлекаем 
            object[] tags = Tag as object[];
            if (tags == null || tags.Length != 3)
                throw new ArgumentException(Properties.Resources.String312);
            a0 = (float)tags[0];
            b0 = (float)tags[1];
            minValue = (float)tags[2];
            base.OnGoneToNext();
        }

        /// <summary>
        /// Slope is nominal span divided by measured span, and offset maps the measured minimum
        /// onto the low level. In voltage mode, minValue 1 and a reading of 9 give a = -8 / (1 - 9)
        /// = 1 and b = 0.1 - 0.8 * 1 / 8 = 0; current mode with 5 and 19 also gives 1 and 0. Equal
        /// readings divide by zero, and the resulting infinite slope fails the range check.
        /// </summary>
        public sealed override bool StepForward()
        {
            if (!viewUserValue.Validate())
                return false;

            var val = Convert.ToSingle(viewUserValue.Value);

            float paramA, paramB;
            switch (typeOutput)
            {
                case TypeOutputEnum.AnalogueVoltage:
                    paramB = 0.1f - -0.79999995f * minValue / (minValue - val);
                    paramA = -7.9999995f / (minValue - val);
                    break;
                case TypeOutputEnum.AnalogueCurrent:
                    paramB = 0.0625f - (minValue - 4f) * -0.875f / (minValue - val);
                    paramA = -14f / (minValue - val);
                    break;
                default: throw new NotSupportedException(Properties.Resources.String320);
            }

            // Deviation in percent is the larger of the slope's distance from 1 and the offset's
            // distance from 0; for example, a = 1.05 and b = -0.02 give 5. Anything beyond ±20 %
            // throws, reporting the 1-based channel and this deviation.
            deviation = Math.Max(Math.Abs(paramA*100.0f - 100.0f), Math.Abs(paramB*100.0f));
            if (paramA < 0.8f || paramA > 1.2f || paramB < -0.2f || paramB > 0.2f)
                throw new InvalidOperationException(string.Format(Properties.Resources.String379, channel + 1, deviation));

            // dac.a is written before dac.b, and a failed write throws with a suffix naming which
            // coefficient failed.
            var dac_a = new Parameter("dac.a", typeof(float), channel);
            var dac_b = new Parameter("dac.b", typeof(float), channel);
            dac_a.Value = paramA.ToString();
            dac_b.Value = paramB.ToString();
            if (!this._device.WriteParameter(dac_a))
                throw new InvalidOperationException(Properties.Resources.String380+" A.");
            if (!this._device.WriteParameter(dac_b))
                throw new InvalidOperationException(Properties.Resources.String380 + " B.");
            return base.StepForward();
        }

        /// <summary>
        /// Coefficients are applied through StepForward first, so a validation failure returns
        /// false without the success message; device errors escape as exceptions.
        /// </summary>
        public sealed override bool Finish()
        {
            if (!StepForward())
                return false;
                
            MessageBoxEx.Show(Properties.Resources.String309, Brand.Current.AppTitle, MessageBoxButtons.OK,
                OwenSystemImages.Information, this, null);

            return base.Finish();
        }

        /// <summary>
        /// Minimum reading from the previous step, loaded in OnGoneToNext; deviation holds the last
        /// percentage computed by StepForward.
        /// </summary>
        private float minValue;
        private float deviation;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

namespace ProgramRelayFBD.Calibrating
{
    partial class PageOutputMax
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageOutputMax));
            this.labelChannel = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.textMaxMeasure = new Nevron.UI.WinForm.Controls.NTextBox();
            this.labelMinMeasure = new System.Windows.Forms.Label();
            this.labelMaximum = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.gifImage1 = new ProgramRelayFBD.GifImage(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.labelChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelMaximum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gifImage1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelChannel
            // 
            this.labelChannel.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
            this.labelChannel.Item.ContentAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelChannel.Item.Style.TextFillStyle = new Nevron.GraphicsCore.NAdvancedGradientFillStyle(new Nevron.GraphicsCore.NArgbColor(((byte)(255)), ((byte)(0)), ((byte)(0)), ((byte)(0))), new Nevron.GraphicsCore.NAdvancedGradientPoint[] {
            new Nevron.GraphicsCore.NAdvancedGradientPoint(new Nevron.GraphicsCore.NArgbColor(((byte)(255)), ((byte)(255)), ((byte)(0)), ((byte)(0))), 50F, 0F, 0F, 100F, Nevron.GraphicsCore.AGPointShape.Circle)});
            this.labelChannel.Item.Text = resources.GetString("labelChannel.Item.Text");
            resources.ApplyResources(this.labelChannel, "labelChannel");
            this.labelChannel.Name = "labelChannel";
            this.labelChannel.ShadowInfo.Draw = false;
            this.labelChannel.StrokeInfo.Rounding = 5;
            this.labelChannel.TabStop = false;
            // 
            // textMaxMeasure
            // 
            resources.ApplyResources(this.textMaxMeasure, "textMaxMeasure");
            this.textMaxMeasure.Name = "textMaxMeasure";
            this.textMaxMeasure.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            this.textMaxMeasure.Palette.BlendStyle = Nevron.UI.BlendStyle.Additive;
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
            this.labelMaximum.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
            this.labelMaximum.Item.ContentAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMaximum.Item.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMaximum.Item.Style.Glyph = new Nevron.UI.NRectShape(System.Drawing.Drawing2D.SmoothingMode.Default, new Nevron.GraphicsCore.NSize(0, 0), new Nevron.UI.NPadding(0, 0, 0, 0), ((Nevron.GraphicsCore.NColorTransform)(null)), ((Nevron.GraphicsCore.NFillStyle)(null)), ((Nevron.GraphicsCore.NStrokeStyle)(null)), 0, Nevron.UI.RoundingEdges.All);
            this.labelMaximum.Item.Style.TextSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            this.labelMaximum.Item.Text = resources.GetString("labelMaximum.Item.Text");
            this.labelMaximum.Item.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            resources.ApplyResources(this.labelMaximum, "labelMaximum");
            this.labelMaximum.Name = "labelMaximum";
            this.labelMaximum.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            this.labelMaximum.Palette.BlendStyle = Nevron.UI.BlendStyle.Additive;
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
            this.AutoScaleMode =  System.Windows.Forms.AutoScaleMode.Font;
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

        private Nevron.UI.WinForm.Controls.NRichTextLabel labelChannel;
        /// <summary>
        /// Entry for the measured maximum, bound to viewUserValue and disabled while a.out is
        /// written.
        /// </summary>
        private Nevron.UI.WinForm.Controls.NTextBox textMaxMeasure;
        private System.Windows.Forms.Label labelMinMeasure;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelMaximum;
        /// <summary>
        /// Loading animation that runs while the device write is in progress.
        /// </summary>
        private GifImage gifImage1;
    }
}
