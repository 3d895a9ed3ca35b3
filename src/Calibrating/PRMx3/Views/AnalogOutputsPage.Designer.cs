namespace ProgramRelayFBD.Calibrating.PRMx3.Views
{
    partial class AnalogOutputsPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary> Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalogOutputsPage));
            this.label1 = new System.Windows.Forms.Label();
            this.comboTypeSensor = new Nevron.UI.WinForm.Controls.NComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboSelectChannel = new Nevron.UI.WinForm.Controls.NComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // comboTypeSensor
            // 
            this.comboTypeSensor.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(this.comboTypeSensor, "comboTypeSensor");
            this.comboTypeSensor.Name = "comboTypeSensor";
            this.comboTypeSensor.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.System;
            this.comboTypeSensor.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.comboTypeSensor.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // comboSelectChannel
            // 
            resources.ApplyResources(this.comboSelectChannel, "comboSelectChannel");
            this.comboSelectChannel.ListProperties.ColumnOnLeft = false;
            this.comboSelectChannel.Name = "comboSelectChannel";
            this.comboSelectChannel.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.System;
            this.comboSelectChannel.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.comboSelectChannel.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // AnalogOutputsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboSelectChannel);
            this.Controls.Add(this.comboTypeSensor);
            this.Controls.Add(this.label2);
            this.Name = "AnalogOutputsPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label label1;
        private Nevron.UI.WinForm.Controls.NComboBox comboTypeSensor;
        private System.Windows.Forms.Label label2;
        private Nevron.UI.WinForm.Controls.NComboBox comboSelectChannel;
    }
}
