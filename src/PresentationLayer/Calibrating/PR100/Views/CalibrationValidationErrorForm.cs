/*
 * Fixed-size dialog that shows a message with two buttons and reports the choice through
 * DialogResult: the ignore button closes it with OK and the repeat button with Cancel. The message
 * constructor chains to the parameterless one, so the title and captions come from resources
 * before the label text is set.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Views
{
    public class CalibrationValidationErrorForm : Form
    {
        private IContainer components;


        private FlowLayoutPanel _buttonsPanel;
        private Nevron.UI.WinForm.Controls.NButton _ignoreButton;
        private Label _messageLabel;
        private Nevron.UI.WinForm.Controls.NButton _repeatButton;
        private Panel panel1;

        public CalibrationValidationErrorForm()
        {
            InitializeComponent();
            // Set after InitializeComponent so these texts replace the designer placeholder
            // captions.
            Text = Resources.Calibration_MeasurementValidationTitle;
            _ignoreButton.Text = Resources.Calibration_ContinueOnValidation;
            _repeatButton.Text = Resources.Calibration_RepeatMeasureOnValidation;
        }

        public CalibrationValidationErrorForm(string message) : this()
        {
            _messageLabel.Text = message;
        }


        private void OnIgnoreButtonClick(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnRepeatButtonClick(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._buttonsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._repeatButton = new Nevron.UI.WinForm.Controls.NButton();
            this._ignoreButton = new Nevron.UI.WinForm.Controls.NButton();
            this._messageLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this._buttonsPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _buttonsPanel
            // 
            this._buttonsPanel.Controls.Add(this._repeatButton);
            this._buttonsPanel.Controls.Add(this._ignoreButton);
            this._buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._buttonsPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this._buttonsPanel.Location = new System.Drawing.Point(0, 125);
            this._buttonsPanel.Name = "_buttonsPanel";
            this._buttonsPanel.Size = new System.Drawing.Size(384, 36);
            this._buttonsPanel.TabIndex = 0;
            // 
            // _repeatButton;
            // 
            this._repeatButton.AutoSize = true;
            this._repeatButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._repeatButton.Location = new System.Drawing.Point(297, 3);
            this._repeatButton.Name = "_repeatButton";
            this._repeatButton.Size = new System.Drawing.Size(84, 23);
            this._repeatButton.TabIndex = 1;
            this._repeatButton.Text = "_repeatButton";
            this._repeatButton.Click += new System.EventHandler(this.OnRepeatButtonClick);
            // 
            // _ignoreButton;
            // 
            this._ignoreButton.AutoSize = true;
            this._ignoreButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ignoreButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._ignoreButton.Location = new System.Drawing.Point(208, 3);
            this._ignoreButton.Name = "_ignoreButton";
            this._ignoreButton.Size = new System.Drawing.Size(83, 23);
            this._ignoreButton.TabIndex = 0;
            this._ignoreButton.Text = "_ignoreButton";
            this._ignoreButton.Click += new System.EventHandler(this.OnIgnoreButtonClick);
            // 
            // _messageLabel
            // 
            this._messageLabel.AutoSize = true;
            this._messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._messageLabel.Location = new System.Drawing.Point(10, 10);
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.Size = new System.Drawing.Size(0, 13);
            this._messageLabel.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this._messageLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(10);
            this.panel1.Size = new System.Drawing.Size(384, 125);
            this.panel1.TabIndex = 3;
            // 
            // CalibrationValidationErrorForm
            // 
            this.AcceptButton = this._repeatButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this._ignoreButton;
            this.ClientSize = new System.Drawing.Size(384, 161);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._buttonsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalibrationValidationErrorForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CalibrationValidationErrorForm";
            this._buttonsPanel.ResumeLayout(false);
            this._buttonsPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
