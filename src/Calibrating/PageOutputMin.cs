/*
 * First step of analogue output calibration for one channel: it reads the channel's DAC slope and
 * offset, drives the output to its low normalised level, and records the user's measured minimum.
 * Activate starts SetOutputSignal, which reads dac.a and dac.b, computes a.out and writes it on a
 * background task. coefficientsReady is set only if that whole sequence succeeds. StepForward
 * refuses to advance until the flag is set and the input validates, then packs a, b and the
 * measured value into Tag for the next page.
 */
using System;
using System.Windows.Forms;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Calibrating
{
    /// <summary>
    /// Страница мастера калибровки
    /// </summary>
    public partial class PageOutputMin : PageBaseDynamic
    {
        /// <summary>
        /// Target value shown in current mode; FactorCurrent is the normalised level
        /// SetOutputSignal aims for.
        /// </summary>
        private const float ValueCurrent = 5.0f;
        internal const float FactorCurrent = 0.0625f;

        /// <summary>
        /// Target value shown in voltage mode; FactorVoltage is the normalised level
        /// SetOutputSignal aims for.
        /// </summary>
        private const float ValueVoltage = 1.0f;
        internal const float FactorVoltage = 0.1f;
        int channel;
        ParameterViewModel viewUserValue;
        float a; /*DAC*/
        float b; /*DAC*/
        /// <summary>
        /// Cleared at the start of SetOutputSignal and set again only on success, so StepForward
        /// cannot advance while a write is running or after one failed.
        /// </summary>
        bool coefficientsReady;
        /// <summary>
        /// Created once in the constructor, so their Value strings persist between calls and
        /// SetOutputSignal(false) reuses the last values read.
        /// </summary>
        Parameter dac_a; //в конструкторе
        Parameter dac_b; 

        private TypeOutputEnum typeOutput = TypeOutputEnum.None;
        private readonly Device _device;

        public override string Title
        {
            get { return Properties.Resources.String370; }
        }


        public PageOutputMin()
        {
            InitializeComponent();
        }

        //тип выхода...от него зависит выставляемое аналоговое значение 1В или 5мА
        public PageOutputMin(string name, int channel, TypeOutputEnum typeOutput, Device device)
            : this()
        {
            // channel selects which a.out, dac.a and dac.b the page reads and writes.
            this.channel = channel;
            this.typeOutput = typeOutput;
            this._device = device; 

            gifImage1.SetAnimationImage(Properties.Resources.Loading_16);
            labelChannel.Item.Text = name;
            viewUserValue = new ParameterViewModel(textMinMeasure, Properties.Resources.String371, 0.0f);

            dac_a = new Parameter("dac.a", typeof(float), channel);
            dac_b = new Parameter("dac.b", typeof(float), channel);
        }

        /// <summary>
        /// Builds the same instruction layout as the top step, but with target 1 for voltage or 5
        /// for current and step number 1; other types throw NotSupportedException.
        /// </summary>
        protected sealed override void Initialize()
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
            // Шаг 1
            labelMinimum.Item.Text = string.Format(Properties.Resources.String311, channelTypeStr, analogFormatStr, 1);   
        }

        /// <summary>
        /// Each time the page is shown, the coefficients are read from the device again and the low
        /// level is rewritten.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            this.SetOutputSignal(true);
        }

        /// <summary>
        /// When reading is true, dac.a and dac.b are fetched first, and a failed read or an
        /// unparsable value stops before anything is written. The output is then set to (factor -
        /// b) / a; for example, a = 1.02 and b = 0.01 in voltage mode give 0.09 / 1.02 ≈ 0.0882.
        /// </summary>
        private async void SetOutputSignal(bool reading)
        {
            coefficientsReady = false;
            textMinMeasure.Enabled = false;
            this.gifImage1.StartAnimation();
            string error = null;
            try
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    var p = new Parameter("a.out", typeof(float), channel);
                    if (reading)
                    {
                        if (!this._device.ReadParameter(dac_a) ||
                            !this._device.ReadParameter(dac_b))
                            throw new InvalidOperationException(Properties.Resources.String283);
                    }
                    // Parsing fills the a and b fields directly, and these are the values
                    // StepForward passes on unchanged.
                    if (!float.TryParse(dac_a.Value, out a) || !float.TryParse(dac_b.Value, out b))
                        throw new InvalidOperationException(Properties.Resources.String376);

                    p.Value =
                        (typeOutput == TypeOutputEnum.AnalogueVoltage
                            ? (FactorVoltage - b)/a
                            : (typeOutput == TypeOutputEnum.AnalogueCurrent
                                ? (FactorCurrent - b)/a
                                : throw new NotSupportedException(Properties.Resources.String320))).ToString();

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
                textMinMeasure.Enabled = true;
                textMinMeasure.Focus();
                this.gifImage1.StopAnimation();
            }

            // Evaluated after the finally block, so the flag turns true only once input is
            // re-enabled and the whole read-and-write succeeded.
            coefficientsReady = string.IsNullOrEmpty(error);
            if (!string.IsNullOrEmpty(error))
                MessageBoxEx.Show(error, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this, null);
        }

        /// <summary>
        /// Tag carries the unchanged a and b plus the measured value in the order
        /// PageOutputMax.OnGoneToNext reads them; new coefficients are computed only on that page.
        /// </summary>
        public override bool StepForward()
        {
            // Применим значения, введенное пользователем
            if (!coefficientsReady) return false;
            if (!viewUserValue.Validate()) return false;
            Tag = new object[]{a,b,viewUserValue.Value}; //a и b передаются как есть на следующий шаг
            return base.StepForward(); // переход на следующую страницу
        }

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
    partial class PageOutputMin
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageOutputMin));
            this.textMinMeasure = new Nevron.UI.WinForm.Controls.NTextBox();
            this.labelMinMeasure = new System.Windows.Forms.Label();
            this.labelMinimum = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.labelChannel = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.gifImage1 = new ProgramRelayFBD.GifImage(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.labelMinimum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gifImage1)).BeginInit();
            this.SuspendLayout();
            // 
            // textMinMeasure
            // 
            resources.ApplyResources(this.textMinMeasure, "textMinMeasure");
            this.textMinMeasure.Name = "textMinMeasure";
            this.textMinMeasure.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            this.textMinMeasure.Palette.BlendStyle = Nevron.UI.BlendStyle.Additive;
            this.textMinMeasure.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // labelMinMeasure
            // 
            this.labelMinMeasure.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelMinMeasure, "labelMinMeasure");
            this.labelMinMeasure.Name = "labelMinMeasure";
            // 
            // labelMinimum
            // 
            this.labelMinimum.ClientPadding = new Nevron.UI.NPadding(3);
            this.labelMinimum.FillInfo.Draw = false;
            this.labelMinimum.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
            this.labelMinimum.Item.ContentAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMinimum.Item.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMinimum.Item.Style.Glyph = new Nevron.UI.NRectShape(System.Drawing.Drawing2D.SmoothingMode.Default, new Nevron.GraphicsCore.NSize(0, 0), new Nevron.UI.NPadding(0, 0, 0, 0), ((Nevron.GraphicsCore.NColorTransform)(null)), ((Nevron.GraphicsCore.NFillStyle)(null)), ((Nevron.GraphicsCore.NStrokeStyle)(null)), 0, Nevron.UI.RoundingEdges.All);
            this.labelMinimum.Item.Style.TextSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            this.labelMinimum.Item.Text = resources.GetString("labelMinimum.Item.Text");
            this.labelMinimum.Item.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            resources.ApplyResources(this.labelMinimum, "labelMinimum");
            this.labelMinimum.Name = "labelMinimum";
            this.labelMinimum.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            this.labelMinimum.Palette.BlendStyle = Nevron.UI.BlendStyle.Additive;
            this.labelMinimum.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.labelMinimum.ShadowInfo.Draw = false;
            this.labelMinimum.StrokeInfo.Draw = false;
            this.labelMinimum.TabStop = false;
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
            // gifImage1
            // 
            this.gifImage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.gifImage1, "gifImage1");
            this.gifImage1.Name = "gifImage1";
            this.gifImage1.TabStop = false;
            // 
            // PageOutputMin
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode =  System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gifImage1);
            this.Controls.Add(this.textMinMeasure);
            this.Controls.Add(this.labelChannel);
            this.Controls.Add(this.labelMinMeasure);
            this.Controls.Add(this.labelMinimum);
            this.Name = "PageOutputMin";
            ((System.ComponentModel.ISupportInitialize)(this.labelMinimum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gifImage1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Entry for the measured minimum, locked while SetOutputSignal runs.
        /// </summary>
        private Nevron.UI.WinForm.Controls.NTextBox textMinMeasure;
        private System.Windows.Forms.Label labelMinMeasure;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelMinimum;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelChannel;
        /// <summary>
        /// Loading animation that runs during the device read and write.
        /// </summary>
        private GifImage gifImage1;
    }
}
