/*
 * Lets the user pick what to calibrate on a wizard page, then grows the wizard with the pages for
 * that choice. Each of the three clickable entries builds follow-up pages, appends them after this
 * page through IWizardDynamic and asks the wizard to advance. Going back removes everything
 * appended after this page, so a different entry can then be chosen. OnAnaloqueInputsClick and
 * OnConductCalibrationClick disable the presenter's logic before moving on, and OnGoingToPrevious
 * enables it again. The analogue outputs entry reads POU parameters from the device, prepares the
 * device and stores the resulting parameters in Tag before advancing.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat
{
    public class ConductElementSelectionPage : UserControl, IWizardPage
    {
        private readonly IElementSelectionPresenter _presenter;
        private readonly Device _device;
        private readonly Owen.ProgrammableRelay.DeviceDescription _deviceDescription;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private Nevron.UI.WinForm.Controls.NEntryContainer nEntryContainer1;
        private Nevron.UI.WinForm.Controls.NButton nButton1;
        private Nevron.UI.WinForm.Controls.NEntryContainer nEntryContainer2;
        private Nevron.UI.WinForm.Controls.NButton nButton2;
        private Nevron.UI.WinForm.Controls.NEntryContainer nEntryContainer3;
        private Nevron.UI.WinForm.Controls.NButton nButton3;

        public ConductElementSelectionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the designer controls exist before the fields
        /// are set. The parameterless constructor alone leaves the presenter, device and
        /// description null, and the click handlers and OnGoingToPrevious rely on them.
        /// </summary>
        public ConductElementSelectionPage(Device device, Owen.ProgrammableRelay.DeviceDescription deviceDescription, IElementSelectionPresenter presenter) :
            this()
        {
            _presenter = presenter;
            _device = device;
            _deviceDescription = deviceDescription;
        }

        public string Title { get { return Properties.Resources.String363; } }

        public IWizard Wizard { get; set; }

        public bool IsSkip { get { return false; } }

        object IWizardPage.Tag
        {
            get { return base.Tag; }
            set { base.Tag = value; }
        }

        public void Activate()
        {
            Wizard.ShowCancelOnly(false);
        }

        public bool Finish()
        {
            return false;
        }

        public void OnCancel() { }

        public void OnGoingToPrevious()
        {
            // Re-enables logic under a wait cursor, undoing the DisableLogic in MoveToNextPage,
            // before dropping the appended pages.
            using (new WaitCursor(this)) _presenter.EnableLogic();
            var wizardDynamic = Wizard as IWizardDynamic;
            // The wizard must implement IWizardDynamic; otherwise NotSupportedException is thrown,
            // after logic has already been re-enabled.
            if (wizardDynamic == null) throw new NotSupportedException(nameof(IWizardDynamic));
            wizardDynamic.RemoveAllPagesAfter(this);
        }

        public void OnGoneToNext() { }

        /// <summary>
        /// Always true, because advancing from this page is driven by the entry handlers, which
        /// call FireWizardNext themselves.
        /// </summary>
        public bool StepForward()
        {
            return true;
        }

        private void OnConductCalibrationClick(object sender, EventArgs e)
        {
            // Builds the next page from a CdmCalibrationTypeSelectionPresenter over the same
            // device and description, whereas the inputs entry lets the presenter build its page.
            var page = new CalibrationTypeSelectionPage(
                new CdmCalibrationTypeSelectionPresenter(_device, _deviceDescription));
            MoveToNextPage(page);
        }

        private void OnAnaloqueInputsClick(object sender, EventArgs e)
        {
            var page = _presenter.CreateInputCalibrationTypeSelection();
            MoveToNextPage(page);
        }

        private void MoveToNextPage(IWizardPage nextPage)
        {
            // In this path logic is disabled before the page is added and the wizard advances.
            using (new WaitCursor(this)) _presenter.DisableLogic();
            AddPagesToWizard(new List<IWizardPage> { nextPage });
            Wizard.FireWizardNext();
        }

        private void OnAnaloqueOutputsClick(object sender, EventArgs e)
        {
            // The device is read first; if GetOutputPages then yields nothing, only an information
            // message is shown and the wizard is left unchanged.
            _presenter.ReadPouParameters(_device);
            var oldPages = _presenter.GetOutputPages().ToList();
            if (oldPages.Count == 0)
            {
                MessageBoxEx.Show(Properties.Resources.String368, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, this);
                return;
            }

            try
            {
                // The callback given to GetExtendedPages writes the POU parameters under a wait
                // cursor on the wizard window. On InvalidOperationException it shows the error and
                // rethrows, so whoever invokes the callback sees the failure. Extended pages are
                // added before the output pages.
                AddPagesToWizard(_presenter.GetExtendedPages(() =>
                {
                    using var cursor = new WaitCursor((Control)Wizard.Window);
                    try
                    {
                        _presenter.WritePouParameters(_device);
                    }
                    catch (InvalidOperationException exc)
                    {
                        MessageBoxEx.Show(exc.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Error, this);
                        throw;
                    }
                }));
            }
            catch (InvalidOperationException exc)
            {
                // An InvalidOperationException while building the extended pages is only reported,
                // and execution still goes on to add the output pages.
                MessageBoxEx.Show(exc.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, this);
            }
            catch (System.IO.FileNotFoundException)
            {
                // не найден канал обмена, отменяем продолжение
            }
            AddPagesToWizard(oldPages);
            // The cursor set here is restored in the finally block whether preparation succeeds or
            // fails.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // On failure the wizard does not advance and the pages already added are removed.
                _presenter.PrepareAnalogOutputsCalibrating(_device);
            }
            catch (InvalidOperationException exc)
            {
                MessageBoxEx.Show(exc.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
                ((IWizardDynamic)Wizard).RemoveAllPagesAfter(this);
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Tag, which IWizardPage.Tag exposes, receives only the POU parameters that implement
            // IParameter. It is set only after preparation succeeded, just before advancing.
            Tag = _presenter.GetPouParameters().OfType<IParameter>().ToList();
            Wizard.FireWizardNext();
        }
        /// <summary>
        /// Appends pages after those already in the wizard. A wizard without IWizardDynamic gets a
        /// NotSupportedException with a formatted message.
        /// </summary>
        internal void AddPagesToWizard(IEnumerable<IWizardPage> pages)
        {
            var wizardDynamic = Wizard as IWizardDynamic;
            if (wizardDynamic == null) throw new NotSupportedException(string.Format(Owen.ExternalInterfaces.Properties.Resources.InterfaceNotImplement, "Wizard", "IWizardDynamic."));
            wizardDynamic.AddPages(pages);
        }

        public void OnGoingToNext() {  }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires nEntryContainer1 to the inputs handler, nEntryContainer2 to the outputs handler
        /// and nEntryContainer3 to the calibration handler; texts, images and positions come from
        /// the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConductElementSelectionPage));
            this.label1 = new System.Windows.Forms.Label();
            this.nEntryContainer1 = new Nevron.UI.WinForm.Controls.NEntryContainer();
            this.nButton1 = new Nevron.UI.WinForm.Controls.NButton();
            this.nEntryContainer2 = new Nevron.UI.WinForm.Controls.NEntryContainer();
            this.nButton2 = new Nevron.UI.WinForm.Controls.NButton();
            this.nEntryContainer3 = new Nevron.UI.WinForm.Controls.NEntryContainer();
            this.nButton3 = new Nevron.UI.WinForm.Controls.NButton();
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer1)).BeginInit();
            this.nEntryContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer2)).BeginInit();
            this.nEntryContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer3)).BeginInit();
            this.nEntryContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // nEntryContainer1
            // 
            this.nEntryContainer1.ClientPadding = new Nevron.UI.NPadding(8, 10, 10, 8);
            this.nEntryContainer1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.nEntryContainer1.EntryControl = this.nButton1;
            this.nEntryContainer1.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Gradient;
            this.nEntryContainer1.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            this.nEntryContainer1.Item.ImageTextSpacing = 8;
            this.nEntryContainer1.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.Right;
            this.nEntryContainer1.LabelSize = new System.Drawing.Size(320, 0);
            resources.ApplyResources(this.nEntryContainer1, "nEntryContainer1");
            this.nEntryContainer1.Name = "nEntryContainer1";
            this.nEntryContainer1.ShadowInfo.Draw = false;
            this.nEntryContainer1.Click += new System.EventHandler(this.OnAnaloqueInputsClick);
            // 
            // nButton1
            // 
            this.nButton1.ButtonProperties.ImageSize = new System.Drawing.Size(32, 32);
            this.nButton1.ButtonProperties.ShowFocusRect = false;
            resources.ApplyResources(this.nButton1, "nButton1");
            this.nButton1.Name = "nButton1";
            this.nButton1.UseVisualStyleBackColor = false;
            // 
            // nEntryContainer2
            // 
            this.nEntryContainer2.ClientPadding = new Nevron.UI.NPadding(8, 10, 10, 8);
            this.nEntryContainer2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.nEntryContainer2.EntryControl = this.nButton2;
            this.nEntryContainer2.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Gradient;
            this.nEntryContainer2.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            this.nEntryContainer2.Item.ImageTextSpacing = 8;
            this.nEntryContainer2.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.Right;
            this.nEntryContainer2.LabelSize = new System.Drawing.Size(320, 0);
            resources.ApplyResources(this.nEntryContainer2, "nEntryContainer2");
            this.nEntryContainer2.Name = "nEntryContainer2";
            this.nEntryContainer2.ShadowInfo.Draw = false;
            this.nEntryContainer2.Click += new System.EventHandler(this.OnAnaloqueOutputsClick);
            // 
            // nButton2
            // 
            this.nButton2.ButtonProperties.ImageSize = new System.Drawing.Size(32, 32);
            this.nButton2.ButtonProperties.ShowFocusRect = false;
            resources.ApplyResources(this.nButton2, "nButton2");
            this.nButton2.Name = "nButton2";
            this.nButton2.UseVisualStyleBackColor = false;
            // 
            // nEntryContainer3
            // 
            this.nEntryContainer3.ClientPadding = new Nevron.UI.NPadding(8, 10, 10, 8);
            this.nEntryContainer3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.nEntryContainer3.EntryControl = this.nButton3;
            this.nEntryContainer3.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Gradient;
            this.nEntryContainer3.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            this.nEntryContainer3.Item.ImageTextSpacing = 8;
            this.nEntryContainer3.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.Right;
            this.nEntryContainer3.LabelSize = new System.Drawing.Size(320, 0);
            resources.ApplyResources(this.nEntryContainer3, "nEntryContainer3");
            this.nEntryContainer3.Name = "nEntryContainer3";
            this.nEntryContainer3.ShadowInfo.Draw = false;
            this.nEntryContainer3.Click += new System.EventHandler(this.OnConductCalibrationClick);
            // 
            // nButton3
            // 
            this.nButton3.ButtonProperties.ImageSize = new System.Drawing.Size(32, 32);
            this.nButton3.ButtonProperties.ShowFocusRect = false;
            resources.ApplyResources(this.nButton3, "nButton3");
            this.nButton3.Name = "nButton3";
            this.nButton3.UseVisualStyleBackColor = false;
            // 
            // ConductElementSelectionPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nEntryContainer3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nEntryContainer1);
            this.Controls.Add(this.nEntryContainer2);
            this.Name = "ElementSelectionPage";
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer1)).EndInit();
            this.nEntryContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer2)).EndInit();
            this.nEntryContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer3)).EndInit();
            this.nEntryContainer3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
