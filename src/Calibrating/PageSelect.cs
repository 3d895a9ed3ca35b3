/*
 * Wizard start page for calibration that offers input or output calibration. Initialize reads the
 * device description from Tag, builds per-input parameter arrays and one "pou" parameter per
 * analog output, and creates the input pages. The input button disables device logic and inserts
 * those pages. The output button disables logic and tries to load an external module that supplies
 * an extra page; that page's callback writes the "pou" values, builds output pages and reboots the
 * device. If loading fails, the page reads the "pou" types itself and builds min/max pages for
 * each non-discrete output. Tag is reassigned along the way, and every created child page is
 * disposed when this page is disposed.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;
using System;
using System.Collections.Generic;
using System.IO;
using AQteck.MessageBox;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Calibrating
{
    public class PageSelect :
        PageBaseDynamic, IParameterCollection
    {
        /// <summary>
        /// Passed to logic disabling, the reboot strategy and the input pages; it is kept apart
        /// from the description read from Tag.
        /// </summary>
        private readonly DeviceDescription _connectedDeviceDescription;
        private readonly Device _device;
        /// <summary>
        /// Keyed by parameter name and exposed through IParameterCollection; it is filled in
        /// Initialize.
        /// </summary>
        private readonly Dictionary<string, Parameter[]> parameters = new Dictionary<string, Parameter[]>();
        /// <summary>
        /// Read from Tag in Initialize and used by AnalysisPou for the discrete output count.
        /// </summary>
        private DeviceDescription description = null;
        private IWizardPage[] pagesInputs;
        /// <summary>
        /// Rebuilt on each AnalysisPou call.
        /// </summary>
        private IWizardPage[] pagesOutputs;
        /// <summary>
        /// Accumulates the pages returned by the external module.
        /// </summary>
        private readonly List<IWizardPage> pagesExtended;
        /// <summary>
        /// Holds one "pou" parameter per analog output, shared by the reads, the writes and
        /// AnalysisPou.
        /// </summary>
        private List<IParameter> _pouOutputs;
        private System.ComponentModel.IContainer components = null;
        private Nevron.UI.WinForm.Controls.NEntryContainer nEntryContainer1;
        private Nevron.UI.WinForm.Controls.NEntryContainer nEntryContainer2;
        private System.Windows.Forms.Label label1;
        private Nevron.UI.WinForm.Controls.NButton nButton1;
        private Nevron.UI.WinForm.Controls.NButton nButton2;

        public Dictionary<string, Parameter[]> Parameters => parameters;

        public PageSelect(DeviceDescription connectedDeviceDescription, Device device)
        {
            _connectedDeviceDescription = connectedDeviceDescription;
            _device = device;

            InitializeComponent();
            // Assigned after InitializeComponent; OnDisposed iterates it without a null check.
            pagesExtended = [];
        }

        /// <summary>Заголовок страницы</summary>
        public override string Title
        {
            get { return Properties.Resources.CalibrationTitle; }
        }

        /// <summary>Инициализация страницы</summary>
        protected override void Initialize()
        {
            // Tag must hold a DeviceDescription before Initialize runs.
            description = Tag as DeviceDescription;
            if (description == null)
                throw new ArgumentException(Properties.Resources.CSC_Unknown_device);

            List<Parameter> inputType = [];
            List<Parameter> inputMode = [];
            List<Parameter> filter = [];
            List<Parameter> sysinf = [];
            _pouOutputs = [];
            // All four input arrays get one entry per analog input index, so with zero inputs they
            // are empty.
            for (int i = 0; i < description.GetAnalogInputCount(); i++)
            {
                inputType.Add(new Parameter("in-t", typeof(EnumTypeSensor), i, Properties.Resources.Channel_type, false));
                inputMode.Add(new Parameter("in.m", typeof(TypeInputEnum), i, Properties.Resources.Conversion_operation_mode, false));
                filter.Add(new Parameter("f.tau", typeof(float), i, Properties.Resources.Time_filtering, false));
                sysinf.Add(new Parameter("a.res", typeof(float), i));
            }
            // The "pou" parameters are kept in their own list and are not added to the dictionary.
            for (int i = 0; i < description.GetAnalogOutputCount(); i++)
                _pouOutputs.Add(new Parameter("pou", typeof(TypeOutputEnum), i));

            parameters["in-t"] = [.. inputType];
            parameters["in.m"] = [.. inputMode];
            parameters["f.tau"] = [.. filter];
            parameters["a.res"] = [.. sysinf];
            parameters["plc.l"] = [new Parameter("plc.l", typeof(byte))];

            PageAnaloqueInput pageAnaloqueInput = new(this, _device, _connectedDeviceDescription);
            // Both calibrating pages get the same arguments and reference pageAnaloqueInput; their
            // position in the array sets their wizard order.
            PageCalibratingInputs pageCalibratingAnalog = new(this, pageAnaloqueInput, _connectedDeviceDescription, _device);
            PageCalibratingInputs pageCalibratingFrequency = new(this, pageAnaloqueInput, _connectedDeviceDescription, _device);

            pagesInputs = [pageAnaloqueInput, pageCalibratingAnalog, pageCalibratingFrequency];

            // Subscribed after the child pages exist, so they are disposed with this page.
            Disposed += OnDisposed;
        }

        /// <summary>
        /// Освобождаем ресурсы.
        /// </summary>
        private void OnDisposed(object sender, EventArgs e)
        {
            // The null checks cover a page disposed before Initialize or before AnalysisPou ever
            // ran.
            if (pagesInputs != null)
                foreach (IWizardPage p in pagesInputs)
                    p.Dispose();
            if (pagesOutputs != null)
                foreach (IWizardPage p in pagesOutputs)
                    p.Dispose();
            foreach (IWizardPage p in pagesExtended)
                p.Dispose();
        }

        /// <summary>Действия, выполняемые при активации страницы.</summary>
        public override void Activate()
        {
            _wizard.ShowCancelOnly(false);
        }

        /// <summary>
        /// Обработка нажатия кнопки "Калибровка аналоговых входов".
        /// </summary>
        private void OnClickAnaloqueInputs(object sender, EventArgs e)
        {
            // Logic is disabled before any page is added; if DisableLogic throws, no pages are
            // added and the wizard does not advance.
            using (new WaitCursor(this))
                _device.DisableLogic(_connectedDeviceDescription);
            AddPagesToWizard(pagesInputs);
            _wizard.FireWizardNext();
        }

        /// <summary>
        /// Обработка нажатия кнопки "Калибровка аналоговых выходов".
        /// </summary>
        private void OnClickAnaloqueOutputs(object sender, EventArgs e)
        {
            // The outer catch handles InvalidOperationException from DisableLogic, the read loop
            // or the fallback AnalysisPou(true), then removes the extended pages.
            try
            {
                using (new WaitCursor(this))
                    _device.DisableLogic(_connectedDeviceDescription);

                try
                {
                    // Load failures land in the FileLoadException or FileNotFoundException
                    // handlers below, which fall back to the built-in output pages.
                    IExtendedVersion extendedVersion = Owen.General.ModuleLoader.Resolve<IExtendedVersion>(AppDomain.CurrentDomain.BaseDirectory + "ElreVio.ExtendedVersion.dll", "ElreVio.ExtendedVersion.ExtendedVersion");
                    // The delegate does not run here; it is handed to the extended page. When
                    // invoked, it writes every "pou" value, builds pages from those values without
                    // re-reading them, then sends the load command and waits for a reboot.
                    pagesExtended.Add(extendedVersion.GetPageExtended(new System.Windows.Forms.MethodInvoker(() =>
                    {
                        using (new WaitCursor(_wizard.Window as System.Windows.Forms.Control))
                        {
                            try
                            {
                                foreach (Parameter p in _pouOutputs)
                                    if (!_device.WriteParameter(p))
                                        throw new InvalidOperationException(string.Format(Properties.Resources.CSC_Parameter_write_format, p.Index + 1, p.Error));
                                // False means that no output has a non-discrete type.
                                if (!AnalysisPou(false))
                                    throw new NotSupportedException(Properties.Resources.SExtendedVersionMissing);
                                IRebootDeviceStrategy rebootDeviceStrategy = _device.RebootDeviceStrategyFactory.Create(_connectedDeviceDescription);
                                _device.SendLoadCmd(true);
                                // Called with 7 and null exactly as shown; a false result ends the
                                // flow with an error.
                                if (!rebootDeviceStrategy.WaitingReboot(_device, 7, null))
                                    throw new InvalidOperationException(Properties.Resources.CSC_The_device_does_not_support_embedded_programming_FBD_logic);
                            }
                            catch (InvalidOperationException ex)
                            {
                                // The message is shown and then rethrown, so the code that invoked
                                // the delegate also sees the failure.
                                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Error, this, null);
                                throw;
                            }
                            catch (NotSupportedException ex)
                            {
                                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Information, this, null);
                                throw;
                            }
                        }
                    })));

                    // Current "pou" values are read first so that the extended page starts from
                    // the device's settings.
                    using (new WaitCursor(_wizard.Window as System.Windows.Forms.Control))
                        foreach (Parameter p in _pouOutputs)
                            if (!_device.ReadParameter(p))
                                throw new InvalidOperationException(Properties.Resources.CSC_Parameter_read + "<br/><br/><i>" + p.Error + "</i>");

                    AddPagesToWizard(pagesExtended);
                    // Tag now holds the "pou" list; AnalysisPou later sets it back to the
                    // description.
                    Tag = _pouOutputs;
                    _wizard.FireWizardNext(false);
                }
                catch (FileLoadException)
                {
                    // Fallback: reads "pou" from the device and builds pages; with no non-discrete
                    // outputs, it shows a message and closes the wizard.
                    if (!AnalysisPou(true))
                    {
                        MessageBoxEx.Show(Resources.SConfigurationIsNoteCorrectCoonectTheDeviceWOutputs, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Information, this, null);
                        _wizard.Close();
                    }
                    else
                        _wizard.FireWizardNext();
                }
                catch (FileNotFoundException)
                {
                    if (!AnalysisPou(true))
                    {
                        MessageBoxEx.Show(Resources.SConfigurationIsNoteCorrectCoonectTheDeviceWOutputs, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Information, this, null);
                        _wizard.Close();
                    }
                    else
                        _wizard.FireWizardNext();
                }
                catch (ArgumentException ex)
                {
                    // The error is shown first, then the same fallback runs.
                    MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Error, this, null);
                    if (!AnalysisPou(true))
                    {
                        MessageBoxEx.Show(Resources.SConfigurationIsNoteCorrectCoonectTheDeviceWOutputs, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Information, this, null);
                        _wizard.Close();
                    }
                    else
                        _wizard.FireWizardNext();

                }
            }
            catch (InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Error, this, null);
                RemovePagesFromWizard(pagesExtended);
            }
        }

        /// <summary>
        /// When reading is true, each "pou" value is read from the device first; otherwise the
        /// values already stored are used. Each output whose value parses to a non-Discret type
        /// gets a min and a max page. Output numbers follow the discrete outputs: with 4 discrete
        /// outputs, index 1 is labelled 1 + 4 + 1 = 6.
        /// </summary>
        private bool AnalysisPou(bool reading)
        {
            using (new WaitCursor(_wizard.Window as System.Windows.Forms.Control))
            {
                List<IWizardPage> listOutputs = [];
                foreach (Parameter p in _pouOutputs)
                {
                    if (reading && !_device.ReadParameter(p))
                        throw new InvalidOperationException(Properties.Resources.CSC_Parameter_read + "<br/><br/><i>" + p.Error + "</i>");
                    try
                    {
                        // A value that is not a valid TypeOutputEnum throws ArgumentException, and
                        // that output is skipped without pages.
                        TypeOutputEnum pouType = (TypeOutputEnum)Enum.Parse(typeof(TypeOutputEnum), p.Value);
                        if (pouType != TypeOutputEnum.Discret)
                            listOutputs.AddRange([
                                new PageOutputMin(string.Format("<b>{1} {0}</b>", p.Index + description.GetDiscreteOutputCount() + 1, Properties.Resources.Prm200Output), p.Index, pouType, _device),
                                new PageOutputMax(string.Format("<b>{1} {0}</b>", p.Index + description.GetDiscreteOutputCount() + 1, Properties.Resources.Prm200Output), p.Index, pouType, _device)
                            ]);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                // Replaces the array on every call.
                pagesOutputs = [.. listOutputs];

                AddPagesToWizard(pagesOutputs);
                Tag = description;
            }

            // Returns true when at least one page was built.
            return pagesOutputs.Length != 0;
        }

        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; child pages are handled by OnDisposed.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both the container and the button of each pair are wired to the same Click handler, so
        /// clicking either one starts the same flow.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSelect));
            this.nEntryContainer1 = new Nevron.UI.WinForm.Controls.NEntryContainer();
            this.nButton1 = new Nevron.UI.WinForm.Controls.NButton();
            this.nEntryContainer2 = new Nevron.UI.WinForm.Controls.NEntryContainer();
            this.nButton2 = new Nevron.UI.WinForm.Controls.NButton();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer1)).BeginInit();
            this.nEntryContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer2)).BeginInit();
            this.nEntryContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // nEntryContainer1
            // 
            this.nEntryContainer1.ClientPadding = new Nevron.UI.NPadding(8, 10, 10, 8);
            this.nEntryContainer1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.nEntryContainer1.EntryControl = this.nButton1;
            this.nEntryContainer1.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Gradient;
            this.nEntryContainer1.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            this.nEntryContainer1.Item.ImageTextSpacing = 8;
            this.nEntryContainer1.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.Left;
            this.nEntryContainer1.LabelSize = new System.Drawing.Size(320, 0);
            resources.ApplyResources(this.nEntryContainer1, "nEntryContainer1");
            this.nEntryContainer1.Name = "nEntryContainer1";
            this.nEntryContainer1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            this.nEntryContainer1.ShadowInfo.Draw = false;
            this.nEntryContainer1.Click += new System.EventHandler(this.OnClickAnaloqueInputs);
            // 
            // nButton1
            // 
            this.nButton1.ButtonProperties.ImageSize = new System.Drawing.Size(32, 32);
            this.nButton1.ButtonProperties.ShowFocusRect = false;
            resources.ApplyResources(this.nButton1, "nButton1");
            this.nButton1.Name = "nButton1";
            this.nButton1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Blue;
            this.nButton1.UseVisualStyleBackColor = false;
            this.nButton1.Click += new System.EventHandler(this.OnClickAnaloqueInputs);
            // 
            // nEntryContainer2
            // 
            this.nEntryContainer2.ClientPadding = new Nevron.UI.NPadding(8, 10, 10, 8);
            this.nEntryContainer2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.nEntryContainer2.EntryControl = this.nButton2;
            this.nEntryContainer2.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Gradient;
            this.nEntryContainer2.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            this.nEntryContainer2.Item.ImageTextSpacing = 8;
            this.nEntryContainer2.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.Left;
            this.nEntryContainer2.LabelSize = new System.Drawing.Size(320, 0);
            resources.ApplyResources(this.nEntryContainer2, "nEntryContainer2");
            this.nEntryContainer2.Name = "nEntryContainer2";
            this.nEntryContainer2.ShadowInfo.Draw = false;
            this.nEntryContainer2.Click += new System.EventHandler(this.OnClickAnaloqueOutputs);
            // 
            // nButton2
            // 
            this.nButton2.ButtonProperties.ImageSize = new System.Drawing.Size(32, 32);
            this.nButton2.ButtonProperties.ShowFocusRect = false;
            resources.ApplyResources(this.nButton2, "nButton2");
            this.nButton2.Name = "nButton2";
            this.nButton2.UseVisualStyleBackColor = false;
            this.nButton2.Click += new System.EventHandler(this.OnClickAnaloqueOutputs);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // PageSelect
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nEntryContainer2);
            this.Controls.Add(this.nEntryContainer1);
            this.Name = "PageSelect";
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer1)).EndInit();
            this.nEntryContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer2)).EndInit();
            this.nEntryContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
