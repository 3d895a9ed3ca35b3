using ProgramRelayFBD.Properties;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    partial class TextFilterView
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.clearNButton = new Nevron.UI.WinForm.Controls.NButton();
            this.filterFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.filterNTextBox = new Owen.ControlLibrary.WatermarkTextBox();
            this.filterFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // clearNButton
            // 
            this.clearNButton.AutoSize = true;
            this.clearNButton.Image = global::ProgramRelayFBD.Properties.Resources.Clean_16;
            this.clearNButton.Location = new System.Drawing.Point(276, 2);
            this.clearNButton.Margin = new System.Windows.Forms.Padding(2);
            this.clearNButton.Name = "clearNButton";
            this.clearNButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.White;
            this.clearNButton.Palette.BlendStyle = Nevron.UI.BlendStyle.Gel;
            this.clearNButton.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.clearNButton.Size = new System.Drawing.Size(22, 22);
            this.clearNButton.TabIndex = 8;
            this.clearNButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.clearNButton.UseVisualStyleBackColor = false;
            this.clearNButton.Click += new System.EventHandler(this.clearNButton_Click);
            // 
            // filterFlowLayoutPanel
            // 
            this.filterFlowLayoutPanel.Controls.Add(this.clearNButton);
            this.filterFlowLayoutPanel.Controls.Add(this.filterNTextBox);
            this.filterFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.filterFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.filterFlowLayoutPanel.Name = "filterFlowLayoutPanel";
            this.filterFlowLayoutPanel.Size = new System.Drawing.Size(300, 26);
            this.filterFlowLayoutPanel.TabIndex = 10;
            this.filterFlowLayoutPanel.Resize += new System.EventHandler(this.filterFlowLayoutPanel_Resize);
            // 
            // filterNTextBox
            // 
            this.filterNTextBox.Location = new System.Drawing.Point(4, 4);
            this.filterNTextBox.Margin = new System.Windows.Forms.Padding(4, 4, 3, 3);
            this.filterNTextBox.Name = "filterNTextBox";
            this.filterNTextBox.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.White;
            this.filterNTextBox.Palette.BlendStyle = Nevron.UI.BlendStyle.Gel;
            this.filterNTextBox.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.filterNTextBox.Size = new System.Drawing.Size(267, 18);
            this.filterNTextBox.TabIndex = 10;
            this.filterNTextBox.Watermark = "";
            this.filterNTextBox.TextChanged += new System.EventHandler(this.filterNTextBox_TextChanged);
            // 
            // TextFilterView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.filterFlowLayoutPanel);
            this.Name = "TextFilterView";
            this.Size = new System.Drawing.Size(300, 26);
            this.filterFlowLayoutPanel.ResumeLayout(false);
            this.filterFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private NButton clearNButton;
        private System.Windows.Forms.FlowLayoutPanel filterFlowLayoutPanel;
        private Owen.ControlLibrary.WatermarkTextBox filterNTextBox;
    }

}
