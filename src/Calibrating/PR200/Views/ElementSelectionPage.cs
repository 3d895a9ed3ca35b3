/*
 * Wizard page that offers two clickable entries, one for calibrating analogue inputs and one for
 * analogue outputs. Each entry asks the presenter to prepare the device, appends the presenter's
 * pages to the wizard and then advances. The outputs path reads POU parameters and adds extended
 * pages with a callback that writes those parameters and appends the output pages. If the read
 * throws FileNotFoundException, the output pages are added directly. Afterwards it prepares output
 * calibration and stores the POU parameters in Tag before moving on.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Nevron.UI;
using Nevron.UI.WinForm.Controls;

using Owen.ExternalInterfaces;

using ProgramRelayFBD.Properties;

using IWizardPage = Owen.ExternalInterfaces.IWizardPage;

namespace ProgramRelayFBD.Calibrating.PR200.Views
{
  public class ElementSelectionPage : PageBaseDynamic
  {
    private readonly IElementSelectionPresenter _presenter;
    private readonly Device _device;
    private IContainer? components;
    private System.Windows.Forms.Label label1;
    private NEntryContainer nEntryContainer2;
    private NButton nButton2;
    private NEntryContainer nEntryContainer1;
    private NButton nButton1;
    private System.Windows.Forms.Label AdditionalInfoLabel;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;

    public override String Title
    {
      get { return Resources.String363; }
    }
    
    private ElementSelectionPage() => this.InitializeComponent();

    /// <summary>
    /// The info label is shown only for non-empty text. With AutoSize on and a maximum width equal
    /// to the entry container's width, long text wraps, and a height of 0 leaves the height
    /// unlimited.
    /// </summary>
    public ElementSelectionPage(IElementSelectionPresenter presenter, Device device) : this()
    {
      this._presenter = presenter;
      this._device    = device;

      this.AdditionalInfoLabel.Visible  = !String.IsNullOrEmpty(this._presenter.AdditionalInfo);
      this.AdditionalInfoLabel.Text     = this._presenter.AdditionalInfo;
      this.AdditionalInfoLabel.AutoSize = true;
      this.AdditionalInfoLabel.MaximumSize = new System.Drawing.Size(this.nEntryContainer2.Width, 0);
    }

    public override void Activate()
    {
      this._wizard.ShowCancelOnly(false);
    }

    /// <summary>
    /// Inputs entry: a failed preparation is reported and returns before any pages are added, so
    /// the wizard does not advance.
    /// </summary>
    private void OnAnaloqueInputsClick(object sender, EventArgs e)
    {
      try
      {
        using (new WaitCursor(this))
        {
          this._presenter.PrepareAnalogInputsCalibrating(this._device);
        }
      }
      catch (InvalidOperationException ex)
      {
        MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        return;
      }

      this.AddPagesToWizard(this._presenter.GetInputsPages());
      this._wizard.FireWizardNext();
    }

    private void OnAnaloqueOutputsClick(object? sender, EventArgs e)
    {
      // Local copy that the callback below captures.
      var device = this._device;

      try
      {
        this._presenter.ReadPouParameters(device);

        // When the callback runs, it writes the parameters and appends the output pages. An empty
        // page list becomes a NotSupportedException carrying the String368 message. Both exception
        // kinds are shown and then rethrown to whoever invoked the callback.
        this.AddPagesToWizard(this._presenter.GetExtendedPages(delegate
        {
          using var _ = new WaitCursor((Control)this._wizard.Window);
          try
          {
            this._presenter.WritePouParameters(device);
            var outputsPages = this._presenter.GetOutputPages().ToList();
            if (outputsPages.Count == 0)
              throw new NotSupportedException(Resources.String368);

            this.AddPagesToWizard(outputsPages);
          }
          catch (InvalidOperationException e)
          {
            MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, Nevron.UI.WinForm.NSystemImages.Error, this);
            throw;
          }
          catch (NotSupportedException e)
          {
            MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, Nevron.UI.WinForm.NSystemImages.Information, this);
            throw;
          }
        }));
      }
      catch (InvalidOperationException ex)
      {
        // A failed read or page build ends the click without preparing outputs or advancing.
        MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, Nevron.UI.WinForm.NSystemImages.Information, this);
        return;
      }
      catch (System.IO.FileNotFoundException)
      {
        // Fallback when the parameter source is missing: the output pages are added directly, and
        // if there are none the message is shown and the click ends.
        var outputsPages = this._presenter.GetOutputPages().ToList();
        if (outputsPages.Count == 0)
        {
          MessageBoxEx.Show(Resources.String368, Brand.Current.AppTitle, MessageBoxButtons.OK, Nevron.UI.WinForm.NSystemImages.Information, this);
          return;
        }

        this.AddPagesToWizard(outputsPages);
      }

      // The cursor is reset in the finally block even when preparation throws. The exception
      // itself propagates, and the wizard does not advance.
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      try
      {
        this._presenter.PrepareAnalogOutputsCalibrating(device);
      }
      finally
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      }

      // Snapshot of the POU parameters that implement IParameter, kept on the page's Tag.
      this.Tag = this._presenter.GetPouParameters().OfType<IParameter>().ToList();

      this._wizard.FireWizardNext(false);
    }

    protected override void Dispose(Boolean disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// The entry containers' Click events are wired here: nEntryContainer2 to the outputs handler
    /// and nEntryContainer1 to the inputs handler.
    /// </summary>
    private void InitializeComponent()
    {
            var resources = new ComponentResourceManager(typeof(ElementSelectionPage));
            this.label1 = new System.Windows.Forms.Label();
            this.nEntryContainer2 = new NEntryContainer();
            this.nButton2 = new NButton();
            this.nEntryContainer1 = new NEntryContainer();
            this.nButton1 = new NButton();
            this.AdditionalInfoLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer2)).BeginInit();
            this.nEntryContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer1)).BeginInit();
            this.nEntryContainer1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // nEntryContainer2
            // 
            this.nEntryContainer2.ClientPadding = new NPadding(8, 10, 10, 8);
            this.nEntryContainer2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.nEntryContainer2.EntryControl = this.nButton2;
            this.nEntryContainer2.FillInfo.FillStyle = FillStyle.Flat;
            this.nEntryContainer2.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            this.nEntryContainer2.Item.ImageTextSpacing = 8;
            this.nEntryContainer2.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.Top;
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
            // nEntryContainer1
            // 
            this.nEntryContainer1.ClientPadding = new NPadding(8, 10, 10, 8);
            this.nEntryContainer1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.nEntryContainer1.EntryControl = this.nButton1;
            this.nEntryContainer1.FillInfo.FillStyle = FillStyle.Flat;
            this.nEntryContainer1.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            this.nEntryContainer1.Item.ImageTextSpacing = 8;
            this.nEntryContainer1.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.Top;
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
            // AdditionalInfoLabel
            // 
            resources.ApplyResources(this.AdditionalInfoLabel, "AdditionalInfoLabel");
            this.AdditionalInfoLabel.Name = "AdditionalInfoLabel";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.AdditionalInfoLabel);
            this.flowLayoutPanel1.Controls.Add(this.nEntryContainer2);
            this.flowLayoutPanel1.Controls.Add(this.nEntryContainer1);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // ElementSelectionPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "ElementSelectionPage";
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer2)).EndInit();
            this.nEntryContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nEntryContainer1)).EndInit();
            this.nEntryContainer1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
  }
}
