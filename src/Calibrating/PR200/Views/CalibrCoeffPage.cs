/*
 * Wizard page that shows three calibration coefficients for each analogue input channel, lets the
 * user edit them, and has the presenter calibrate the device when the wizard steps forward.
 * OnGoneToNext fills the read-only sensor and filter fields, adds one combo entry per analogue
 * input, loads the coefficients and shows the selected channel's row. Each coefficient box hands
 * its text to the presenter by channel index and slot 0 to 2, and changing the channel refreshes
 * the boxes from the presenter's table. StepForward attaches a window Closing handler that runs
 * RestoreAfterMeasurement, and OnGoneToNext detaches it.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;

using Owen.ExternalInterfaces;

using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.Properties;

using IWizardPage = Owen.ExternalInterfaces.IWizardPage;

namespace ProgramRelayFBD.Calibrating.PR200.Views
{
  public class CalibrCoeffPage : PageBase
  {
    private readonly CalibrCoefPresenter _presenter;
    private readonly Device _device;
    private IContainer? components;
    private Label label2;
    private NGroupBoxEx nGroupBoxEx1;
    private NTextBox coef3TextBox;
    private Label label1;
    private Label labelValueMax;
    private NTextBox coef1TextBox;
    private NTextBox coef2TextBox;
    private Label labelValueMid;
    private Label labelValueMin;
    private NTextBox textTimeFilter;
    private Label labelFilter;
    private NTextBox typeSensorTextBox;
    private Label label3;
    private NComboBox channelComboBox;
    private NCheckBox writeAllCheckBox;

    public override String Title
    {
      get { return Resources.String596; }
    }

    private CalibrCoeffPage()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// The private constructor builds the controls, and this one adds the page's event handlers.
    /// </summary>
    public CalibrCoeffPage(CalibrCoefPresenter presenter, Device device) : this()
    {
      this._presenter = presenter;
      this._device = device;

      // Slot 0 of the selected channel. A rejected value shows the message, and Cancel keeps focus
      // in the box so the rejected text is not accepted silently.
      this.coef1TextBox.Validating += (sender, args) =>
      {
        try
        {
          this._presenter.ValidateAndStoreCoefficient(this.channelComboBox.SelectedIndex, 0, this.coef1TextBox.Text);
        }
        catch (ArgumentException e)
        {
          MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
          args.Cancel = true;
        }
      };

      this.coef2TextBox.Validating += (sender, args) =>
      {
        try
        {
          this._presenter.ValidateAndStoreCoefficient(this.channelComboBox.SelectedIndex, 1, this.coef2TextBox.Text);
        }
        catch (ArgumentException e)
        {
          MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
          args.Cancel = true;
        }
      };

      this.coef3TextBox.Validating += (sender, args) =>
      {
        try
        {
          this._presenter.ValidateAndStoreCoefficient(this.channelComboBox.SelectedIndex, 2, this.coef3TextBox.Text);
        }
        catch (ArgumentException e)
        {
          MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
          args.Cancel = true;
        }
      };

      // Redraws all three boxes from the presenter's table for the newly selected channel.
      this.channelComboBox.SelectedIndexChanged += (sender, args) =>
      {
        this.UpdateCoefficientsView();
      };
    }

    /// <summary>
    /// The finally block runs RestoreAfterCalibrating whether calibration succeeded or failed. If
    /// the restore throws, the message is shown and the wizard is finished, even on the path that
    /// returns true.
    /// </summary>
    public override Boolean StepForward()
    {
      try
      {
        // The `as` cast gives null when the wizard window is not a Control.
        using (new WaitCursor(this.Wizard.Window as Control))
        {
          // Stored on the presenter before PerformCalibrating, so the presenter holds the current
          // checkbox state when that call runs.
          this._presenter.WriteAllChannels = this.writeAllCheckBox.Checked;
          this._presenter.PerformCalibrating(this._device, this.channelComboBox.SelectedIndex);
          // After measurement is prepared, the window's Closing event is hooked so that closing
          // the wizard runs RestoreAfterMeasurement.
          this._presenter.PrepareForMeasurement(this._device);
          ((Form)this.Wizard.Window).Closing += this.OnClosing;
        }

        // Reached only when no InvalidOperationException occurred. Exceptions of other types
        // propagate after the finally block.
        return true;
      }
      catch (InvalidOperationException e)
      {
        MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
      }
      finally
      {
        try
        {
          this._presenter.RestoreAfterCalibrating(this._device);
        }
        catch (InvalidOperationException e)
        {
          MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
          this.Wizard.Finish(null);
        }
      }

      // Reached after a reported InvalidOperationException, so the wizard stays on this page.
      return false;
    }

    public override void OnGoneToNext()
    {
      ((Form)this.Wizard.Window).Closing -= this.OnClosing;

      this.Wizard.SetVisiblePrevButton(false);

      this.typeSensorTextBox.Text = this._presenter.GetTypeSensorName();
      this.textTimeFilter.Text    = this._presenter.GetTimeFilter();

      // Combo index i is the channel index i used for coefficients, with a 1-based label. For
      // example, a count of 2 gives the resource prefix followed by " 1" and " 2".
      for (var i = 0; i < this._presenter.GetAnalogueInputCount(); i++)
      {
        var item = new NListBoxItem(Resources.String402 + " " + (i + 1));
        this.channelComboBox.Items.Add(item);
      }

      this.channelComboBox.SelectedIndex = this._presenter.GetCurrentChannelIndex();

      try
      {
        // If loading throws ArgumentException, the device is restored and the wizard finished. A
        // failed restore is reported, but Finish still runs.
        this._presenter.GetCalibratingCoefficients(this.Wizard);
        this.UpdateCoefficientsView();
      }
      catch (ArgumentException e)
      {
        MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);

        try
        {
          this._presenter.RestoreAfterCalibrating(this._device);
        }
        catch (InvalidOperationException ex)
        {
          MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }

        this.Wizard.Finish(null);
      }
    }

    /// <summary>
    /// Does not set Cancel, so the window still closes when the restore fails.
    /// </summary>
    private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
    {
      try
      {
        this._presenter.RestoreAfterMeasurement(this._device);
      }
      catch (InvalidOperationException e)
      {
        MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
      }
    }

    /// <summary>
    /// Reads row SelectedIndex of the presenter's two-dimensional table. F10 gives ten decimals in
    /// the current culture, so 1.5 becomes 1.5000000000, or 1,5000000000 where comma is the decimal
    /// separator.
    /// </summary>
    private void UpdateCoefficientsView()
    {
      var coefficients = this._presenter.GetCalibCoefficients();
      var channelNo    = this.channelComboBox.SelectedIndex;

      this.coef1TextBox.Text = coefficients[channelNo, 0].ToString("F10", CultureInfo.CurrentCulture);
      this.coef2TextBox.Text = coefficients[channelNo, 1].ToString("F10", CultureInfo.CurrentCulture);
      this.coef3TextBox.Text = coefficients[channelNo, 2].ToString("F10", CultureInfo.CurrentCulture);
    }

    protected override void Dispose(Boolean disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();

      base.Dispose(disposing);
    }
    
    private void InitializeComponent()
    {
            var resources = new ComponentResourceManager(typeof(CalibrCoeffPage));
            this.label2 = new Label();
            this.nGroupBoxEx1 = new NGroupBoxEx();
            this.coef3TextBox = new NTextBox();
            this.textTimeFilter = new NTextBox();
            this.channelComboBox = new NComboBox();
            this.typeSensorTextBox = new NTextBox();
            this.label1 = new Label();
            this.labelFilter = new Label();
            this.coef2TextBox = new NTextBox();
            this.coef1TextBox = new NTextBox();
            this.labelValueMax = new Label();
            this.labelValueMid = new Label();
            this.labelValueMin = new Label();
            this.writeAllCheckBox = new NCheckBox();
            this.label3 = new Label();
            ((ISupportInitialize)(this.nGroupBoxEx1)).BeginInit();
            this.nGroupBoxEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // nGroupBoxEx1
            // 
            this.nGroupBoxEx1.Controls.Add(this.coef3TextBox);
            this.nGroupBoxEx1.Controls.Add(this.textTimeFilter);
            this.nGroupBoxEx1.Controls.Add(this.channelComboBox);
            this.nGroupBoxEx1.Controls.Add(this.typeSensorTextBox);
            this.nGroupBoxEx1.Controls.Add(this.label2);
            this.nGroupBoxEx1.Controls.Add(this.label1);
            this.nGroupBoxEx1.Controls.Add(this.labelFilter);
            this.nGroupBoxEx1.Controls.Add(this.coef2TextBox);
            this.nGroupBoxEx1.Controls.Add(this.coef1TextBox);
            this.nGroupBoxEx1.Controls.Add(this.labelValueMax);
            this.nGroupBoxEx1.Controls.Add(this.labelValueMid);
            this.nGroupBoxEx1.Controls.Add(this.labelValueMin);
            this.nGroupBoxEx1.Controls.Add(this.writeAllCheckBox);
            this.nGroupBoxEx1.FillInfo.FillStyle = FillStyle.Flat;
            this.nGroupBoxEx1.HeaderFillInfo.FillStyle = FillStyle.Flat;
            this.nGroupBoxEx1.HeaderItem.Padding = new NPadding(4, 0, 0, 0);
            this.nGroupBoxEx1.HeaderItem.Text = resources.GetString("nGroupBoxEx1.HeaderItem.Text");
            this.nGroupBoxEx1.HeaderShadowInfo.Draw = false;
            this.nGroupBoxEx1.HeaderStrokeInfo.Rounding = 4;
            resources.ApplyResources(this.nGroupBoxEx1, "nGroupBoxEx1");
            this.nGroupBoxEx1.Name = "nGroupBoxEx1";
            this.nGroupBoxEx1.ShadowInfo.Draw = false;
            this.nGroupBoxEx1.StrokeInfo.Rounding = 5;
            // 
            // coef3TextBox
            // 
            resources.ApplyResources(this.coef3TextBox, "coef3TextBox");
            this.coef3TextBox.Name = "coef3TextBox";
            // 
            // textTimeFilter
            // 
            this.textTimeFilter.DisplayErrorMessage = true;
            this.textTimeFilter.ErrorMessage = "qwe";
            resources.ApplyResources(this.textTimeFilter, "textTimeFilter");
            this.textTimeFilter.Name = "textTimeFilter";
            this.textTimeFilter.ReadOnly = true;
            // 
            // channelComboBox
            // 
            resources.ApplyResources(this.channelComboBox, "channelComboBox");
            this.channelComboBox.Name = "channelComboBox";
            // 
            // typeSensorTextBox
            // 
            resources.ApplyResources(this.typeSensorTextBox, "typeSensorTextBox");
            this.typeSensorTextBox.Name = "typeSensorTextBox";
            this.typeSensorTextBox.ReadOnly = true;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelFilter
            // 
            this.labelFilter.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelFilter, "labelFilter");
            this.labelFilter.Name = "labelFilter";
            // 
            // coef2TextBox
            // 
            resources.ApplyResources(this.coef2TextBox, "coef2TextBox");
            this.coef2TextBox.Name = "coef2TextBox";
            // 
            // coef1TextBox
            // 
            resources.ApplyResources(this.coef1TextBox, "coef1TextBox");
            this.coef1TextBox.Name = "coef1TextBox";
            // 
            // labelValueMax
            // 
            resources.ApplyResources(this.labelValueMax, "labelValueMax");
            this.labelValueMax.BackColor = System.Drawing.Color.Transparent;
            this.labelValueMax.Name = "labelValueMax";
            // 
            // labelValueMid
            // 
            resources.ApplyResources(this.labelValueMid, "labelValueMid");
            this.labelValueMid.BackColor = System.Drawing.Color.Transparent;
            this.labelValueMid.Name = "labelValueMid";
            // 
            // labelValueMin
            // 
            resources.ApplyResources(this.labelValueMin, "labelValueMin");
            this.labelValueMin.BackColor = System.Drawing.Color.Transparent;
            this.labelValueMin.Name = "labelValueMin";
            // 
            // writeAllCheckBox
            // 
            resources.ApplyResources(this.writeAllCheckBox, "writeAllCheckBox");
            this.writeAllCheckBox.ButtonProperties.BorderOffset = 2;
            this.writeAllCheckBox.Name = "writeAllCheckBox";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // CalibrCoeffPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nGroupBoxEx1);
            this.Controls.Add(this.label3);
            this.Name = "CalibrCoeffPage";
            ((System.ComponentModel.ISupportInitialize)(this.nGroupBoxEx1)).EndInit();
            this.nGroupBoxEx1.ResumeLayout(false);
            this.nGroupBoxEx1.PerformLayout();
            this.ResumeLayout(false);
        }
  }
}
