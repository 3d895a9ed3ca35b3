namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    partial class CalibrationTypeSelectionPage
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._calibrationTypeComboBox = new Nevron.UI.WinForm.Controls.NComboBox();
            this._channelsComboBox = new Nevron.UI.WinForm.Controls.NComboBox();
            this._filterValueBox = new Nevron.UI.WinForm.Controls.NTextBox();
            this._signalTypeLabel = new System.Windows.Forms.Label();
            this._filterLabel = new System.Windows.Forms.Label();
            this._signalsTooltip = new Nevron.UI.WinForm.Controls.NUIPanel();
            this._filterTooltip = new Nevron.UI.WinForm.Controls.NUIPanel();
            this._groupBox = new Nevron.UI.WinForm.Controls.NGroupBoxEx();
            this._resetLink = new System.Windows.Forms.LinkLabel();
            this._channelsLabel = new System.Windows.Forms.Label();
            this._channelsTooltip = new Nevron.UI.WinForm.Controls.NUIPanel();
            this._filterError = new System.Windows.Forms.ErrorProvider(this.components);
            this._marginPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._groupBox)).BeginInit();
            this._groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._filterError)).BeginInit();
            this._marginPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _calibrationTypeComboBox
            // 
            this._calibrationTypeComboBox.Location = new System.Drawing.Point(258, 33);
            this._calibrationTypeComboBox.Name = "_calibrationTypeComboBox";
            this._calibrationTypeComboBox.Size = new System.Drawing.Size(131, 18);
            this._calibrationTypeComboBox.TabIndex = 0;
            this._calibrationTypeComboBox.Text = "nComboBox1";
            // 
            // _channelsComboBox
            // 
            this._channelsComboBox.Location = new System.Drawing.Point(221, 147);
            this._channelsComboBox.Name = "_channelsComboBox";
            this._channelsComboBox.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this._channelsComboBox.Palette.BlendStyle = Nevron.UI.BlendStyle.Solid;
            this._channelsComboBox.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            this._channelsComboBox.Size = new System.Drawing.Size(176, 18);
            this._channelsComboBox.TabIndex = 1;
            this._channelsComboBox.Text = "nComboBox2";
            // 
            // _filterValueBox
            // 
            this._filterValueBox.Location = new System.Drawing.Point(258, 55);
            this._filterValueBox.Name = "_filterValueBox";
            this._filterValueBox.Size = new System.Drawing.Size(131, 18);
            this._filterValueBox.TabIndex = 2;
            this._filterValueBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _signalTypeLabel
            // 
            this._signalTypeLabel.Location = new System.Drawing.Point(17, 33);
            this._signalTypeLabel.Name = "_signalTypeLabel";
            this._signalTypeLabel.Size = new System.Drawing.Size(235, 18);
            this._signalTypeLabel.TabIndex = 3;
            this._signalTypeLabel.Text = "label1";
            this._signalTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _filterLabel
            // 
            this._filterLabel.Location = new System.Drawing.Point(17, 55);
            this._filterLabel.Name = "_filterLabel";
            this._filterLabel.Size = new System.Drawing.Size(235, 18);
            this._filterLabel.TabIndex = 4;
            this._filterLabel.Text = "label2";
            this._filterLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _signalsTooltip
            // 
            this._signalsTooltip.BackgroundImage = ProgramRelayFBD.Properties.Resources.Information_16;
            this._signalsTooltip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._signalsTooltip.Border.Style = Nevron.UI.BorderStyle3D.None;
            this._signalsTooltip.FillInfo.Draw = false;
            this._signalsTooltip.Location = new System.Drawing.Point(395, 33);
            this._signalsTooltip.Name = "_signalsTooltip";
            this._signalsTooltip.Size = new System.Drawing.Size(18, 18);
            this._signalsTooltip.TabIndex = 5;
            this._signalsTooltip.Text = "nuiPanel1";
            // 
            // _filterTooltip
            // 
            this._filterTooltip.BackgroundImage = ProgramRelayFBD.Properties.Resources.Information_16;
            this._filterTooltip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._filterTooltip.Border.Style = Nevron.UI.BorderStyle3D.None;
            this._filterTooltip.Cursor = System.Windows.Forms.Cursors.Default;
            this._filterTooltip.FillInfo.Draw = false;
            this._filterTooltip.Location = new System.Drawing.Point(395, 54);
            this._filterTooltip.Name = "_filterTooltip";
            this._filterTooltip.Size = new System.Drawing.Size(18, 18);
            this._filterTooltip.TabIndex = 6;
            this._filterTooltip.Text = "nuiPanel2";
            // 
            // _groupBox
            // 
            this._groupBox.Controls.Add(this._filterTooltip);
            this._groupBox.Controls.Add(this._calibrationTypeComboBox);
            this._groupBox.Controls.Add(this._filterValueBox);
            this._groupBox.Controls.Add(this._signalTypeLabel);
            this._groupBox.Controls.Add(this._filterLabel);
            this._groupBox.Controls.Add(this._signalsTooltip);
            this._groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._groupBox.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
            this._groupBox.HeaderFillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
            this._groupBox.HeaderItem.Text = "NGroupBoxEx";
            this._groupBox.HeaderShadowInfo.Draw = false;
            this._groupBox.Location = new System.Drawing.Point(5, 5);
            this._groupBox.Name = "_groupBox";
            this._groupBox.ShadowInfo.Draw = false;
            this._groupBox.Size = new System.Drawing.Size(427, 131);
            this._groupBox.TabIndex = 0;
            // 
            // _resetLink
            // 
            this._resetLink.AutoSize = true;
            this._resetLink.Location = new System.Drawing.Point(3, 147);
            this._resetLink.Name = "_resetLink";
            this._resetLink.Size = new System.Drawing.Size(55, 13);
            this._resetLink.TabIndex = 3;
            this._resetLink.TabStop = true;
            this._resetLink.Text = "linkLabel1";
            // 
            // _channelsLabel
            // 
            this._channelsLabel.Location = new System.Drawing.Point(64, 147);
            this._channelsLabel.Name = "_channelsLabel";
            this._channelsLabel.Size = new System.Drawing.Size(152, 18);
            this._channelsLabel.TabIndex = 2;
            this._channelsLabel.Text = "label3";
            this._channelsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _channelsTooltip
            // 
            this._channelsTooltip.BackgroundImage = ProgramRelayFBD.Properties.Resources.Information_16;
            this._channelsTooltip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._channelsTooltip.Border.Style = Nevron.UI.BorderStyle3D.None;
            this._channelsTooltip.FillInfo.Draw = false;
            this._channelsTooltip.Location = new System.Drawing.Point(403, 147);
            this._channelsTooltip.Name = "_channelsTooltip";
            this._channelsTooltip.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this._channelsTooltip.Palette.BlendStyle = Nevron.UI.BlendStyle.Solid;
            this._channelsTooltip.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            this._channelsTooltip.Size = new System.Drawing.Size(18, 18);
            this._channelsTooltip.TabIndex = 4;
            // 
            // _filterError
            // 
            this._filterError.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this._filterError.ContainerControl = this;
            // 
            // _marginPanel
            // 
            this._marginPanel.Controls.Add(this._groupBox);
            this._marginPanel.Location = new System.Drawing.Point(3, 0);
            this._marginPanel.Name = "_marginPanel";
            this._marginPanel.Padding = new System.Windows.Forms.Padding(5);
            this._marginPanel.Size = new System.Drawing.Size(437, 141);
            this._marginPanel.TabIndex = 7;
            // 
            // CalibrationTypeSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._marginPanel);
            this.Controls.Add(this._resetLink);
            this.Controls.Add(this._channelsLabel);
            this.Controls.Add(this._channelsComboBox);
            this.Controls.Add(this._channelsTooltip);
            this.Name = "CalibrationTypeSelectionPage";
            this.Size = new System.Drawing.Size(440, 175);
            ((System.ComponentModel.ISupportInitialize)(this._groupBox)).EndInit();
            this._groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._filterError)).EndInit();
            this._marginPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Nevron.UI.WinForm.Controls.NComboBox _calibrationTypeComboBox;
        private Nevron.UI.WinForm.Controls.NComboBox _channelsComboBox;
        private Nevron.UI.WinForm.Controls.NTextBox _filterValueBox;
        private System.Windows.Forms.Label _signalTypeLabel;
        private System.Windows.Forms.Label _filterLabel;
        private Nevron.UI.WinForm.Controls.NUIPanel _signalsTooltip;
        private Nevron.UI.WinForm.Controls.NUIPanel _filterTooltip;
        private Nevron.UI.WinForm.Controls.NGroupBoxEx _groupBox;
        private System.Windows.Forms.LinkLabel _resetLink;
        private System.Windows.Forms.Label _channelsLabel;
        private Nevron.UI.WinForm.Controls.NUIPanel _channelsTooltip;
        private System.Windows.Forms.ErrorProvider _filterError;
        private System.Windows.Forms.Panel _marginPanel;
    }
}
