using Nevron.UI.WinForm.Controls;
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    partial class ComponentManagerForm
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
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
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this.closeNButton = new Nevron.UI.WinForm.Controls.NButton();
         this.metaDataPanel = new System.Windows.Forms.Panel();
         this.pdfControlsPanel = new System.Windows.Forms.FlowLayoutPanel();
         this.pdfViewPanel = new System.Windows.Forms.FlowLayoutPanel();
         this._docViewer = new Spire.PdfViewer.Forms.PdfDocumentViewer();
         this.pdfButtonsPanel = new System.Windows.Forms.FlowLayoutPanel();
         this.printButton = new System.Windows.Forms.Button();
         this.saveButton = new System.Windows.Forms.Button();
         this.nSplitter1 = new Nevron.UI.WinForm.Controls.NSplitter();
         this.logPanel = new System.Windows.Forms.TableLayoutPanel();
         this.managerNTabControl = new Nevron.UI.WinForm.Controls.NTabControl();
         this.tableLayoutPanel1.SuspendLayout();
         this.metaDataPanel.SuspendLayout();
         this.pdfControlsPanel.SuspendLayout();
         this.pdfViewPanel.SuspendLayout();
         this.pdfButtonsPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel1
         // 
         this.tableLayoutPanel1.ColumnCount = 1;
         this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
         this.tableLayoutPanel1.Controls.Add(this.closeNButton, 0, 2);
         this.tableLayoutPanel1.Controls.Add(this.metaDataPanel, 0, 1);
         this.tableLayoutPanel1.Dock = DockStyle.Right;
         this.tableLayoutPanel1.Location = new System.Drawing.Point(502, 3);
         this.tableLayoutPanel1.Margin = new Padding(4, 3, 4, 3);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         this.tableLayoutPanel1.RowCount = 3;
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24f));
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel1.Size = new System.Drawing.Size(747, 835);
         this.tableLayoutPanel1.TabIndex = 26;
         // 
         // closeNButton
         // 
         this.closeNButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.closeNButton.Dock = DockStyle.Right;
         this.closeNButton.Location = new System.Drawing.Point(632, 800);
         this.closeNButton.Margin = new System.Windows.Forms.Padding(8);
         this.closeNButton.Name = "closeNButton";
         this.closeNButton.Size = new System.Drawing.Size(107, 27);
         this.closeNButton.TabIndex = 0;
         this.closeNButton.Text = "Закрыть";
         this.closeNButton.UseVisualStyleBackColor = false;
         // 
         // metaDataPanel
         // 
         this.metaDataPanel.AutoScroll = true;
         this.metaDataPanel.AutoSize = true;
         this.metaDataPanel.BorderStyle = BorderStyle.FixedSingle;
         this.metaDataPanel.Controls.Add(this.pdfControlsPanel);
         this.metaDataPanel.Dock = DockStyle.Fill;
         this.metaDataPanel.Location = new System.Drawing.Point(0, 24);
         this.metaDataPanel.Margin = new Padding(0);
         this.metaDataPanel.Name = "metaDataPanel";
         this.metaDataPanel.Size = new System.Drawing.Size(747, 768);
         this.metaDataPanel.TabIndex = 1;
         // 
         // pdfControlsPanel
         // 
         this.pdfControlsPanel.AutoSize = true;
         this.pdfControlsPanel.Controls.Add(this.pdfViewPanel);
         this.pdfControlsPanel.Controls.Add(this.pdfButtonsPanel);
         this.pdfControlsPanel.Dock = DockStyle.Top;
         this.pdfControlsPanel.Location = new System.Drawing.Point(0, 0);
         this.pdfControlsPanel.Margin = new Padding(4, 3, 4, 3);
         this.pdfControlsPanel.Name = "pdfControlsPanel";
         this.pdfControlsPanel.Size = new System.Drawing.Size(728, 974);
         this.pdfControlsPanel.TabIndex = 1;
         this.pdfControlsPanel.Visible = false;
         // 
         // pdfViewPanel
         // 
         this.pdfViewPanel.AutoSize = true;
         this.pdfViewPanel.Controls.Add(this._docViewer);
         this.pdfViewPanel.Dock = DockStyle.Top;
         this.pdfViewPanel.Location = new System.Drawing.Point(4, 3);
         this.pdfViewPanel.Margin = new Padding(4, 3, 4, 3);
         this.pdfViewPanel.Name = "pdfViewPanel";
         this.pdfViewPanel.Size = new System.Drawing.Size(756, 929);
         this.pdfViewPanel.TabIndex = 3;
         // 
         // _docViewer
         // 
         this._docViewer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
         this._docViewer.Dock = DockStyle.Top;
         this._docViewer.Location = new System.Drawing.Point(3, 3);
         this._docViewer.MinimumSize = new System.Drawing.Size(0, 923);
         this._docViewer.MultiPagesThreshold = 60;
         this._docViewer.Name = "_docViewer";
         this._docViewer.Size = new System.Drawing.Size(750, 923);
         this._docViewer.TabIndex = 0;
         this._docViewer.Threshold = 60;
         this._docViewer.Visible = false;
         this._docViewer.ZoomMode = Spire.PdfViewer.Forms.ZoomMode.FitWidth;
         // 
         // pdfButtonsPanel
         // 
         this.pdfButtonsPanel.AutoSize = true;
         this.pdfButtonsPanel.Controls.Add(this.printButton);
         this.pdfButtonsPanel.Controls.Add(this.saveButton);
         this.pdfButtonsPanel.Dock = DockStyle.Top;
         this.pdfButtonsPanel.Location = new System.Drawing.Point(4, 938);
         this.pdfButtonsPanel.Margin = new Padding(4, 3, 4, 3);
         this.pdfButtonsPanel.Name = "pdfButtonsPanel";
         this.pdfButtonsPanel.Size = new System.Drawing.Size(192, 33);
         this.pdfButtonsPanel.TabIndex = 2;
         // 
         // printButton
         // 
         this.printButton.Location = new System.Drawing.Point(4, 3);
         this.printButton.Margin = new Padding(4, 3, 4, 3);
         this.printButton.Name = "printButton";
         this.printButton.Size = new System.Drawing.Size(88, 27);
         this.printButton.TabIndex = 3;
         this.printButton.Text = "Друк";
         this.printButton.UseVisualStyleBackColor = true;
         this.printButton.Click += this.OnPrintButtonClick;
         // 
         // saveButton
         // 
         this.saveButton.Location = new System.Drawing.Point(100, 3);
         this.saveButton.Margin = new Padding(4, 3, 4, 3);
         this.saveButton.Name = "saveButton";
         this.saveButton.Size = new System.Drawing.Size(88, 27);
         this.saveButton.TabIndex = 2;
         this.saveButton.Text = "Зберегти";
         this.saveButton.UseVisualStyleBackColor = true;
         this.saveButton.Click += this.OnSaveButtonClick;
         // 
         // nSplitter1
         // 
         this.nSplitter1.Dock = DockStyle.Right;
         this.nSplitter1.Location = new System.Drawing.Point(496, 3);
         this.nSplitter1.Margin = new Padding(4, 3, 4, 3);
         this.nSplitter1.MinimumSize = new System.Drawing.Size(5, 34);
         this.nSplitter1.Name = "nSplitter1";
         this.nSplitter1.Size = new System.Drawing.Size(6, 835);
         this.nSplitter1.TabIndex = 27;
         this.nSplitter1.TabStop = false;
         // 
         // logPanel
         // 
         this.logPanel.AutoSize = true;
         this.logPanel.ColumnCount = 1;
         this.logPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
         this.logPanel.Dock = DockStyle.Bottom;
         this.logPanel.Location = new System.Drawing.Point(3, 838);
         this.logPanel.Margin = new Padding(4, 3, 4, 3);
         this.logPanel.Name = "logPanel";
         this.logPanel.RowCount = 1;
         this.logPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
         this.logPanel.Size = new System.Drawing.Size(493, 0);
         this.logPanel.TabIndex = 29;
         // 
         // managerNTabControl
         // 
         this.managerNTabControl.Dock = DockStyle.Fill;
         this.managerNTabControl.Location = new System.Drawing.Point(3, 3);
         this.managerNTabControl.Margin = new Padding(4, 3, 4, 3);
         this.managerNTabControl.Name = "managerNTabControl";
         this.managerNTabControl.Padding = new Padding(4, 24, 4, 4);
         this.managerNTabControl.Selectable = true;
         this.managerNTabControl.SelectedIndex = -1;
         this.managerNTabControl.Size = new System.Drawing.Size(493, 835);
         this.managerNTabControl.TabIndex = 30;
         // 
         // ComponentManagerForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
         this.AutoScaleMode = AutoScaleMode.Font;
         this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(233)))), ((int)(((byte)(240)))));
         this.CancelButton = this.closeNButton;
         this.ClientSize = new System.Drawing.Size(1252, 841);
         this.Controls.Add(this.managerNTabControl);
         this.Controls.Add(this.logPanel);
         this.Controls.Add(this.nSplitter1);
         this.Controls.Add(this.tableLayoutPanel1);
         this.Margin = new Padding(4, 3, 4, 3);
         this.Name = "ComponentManagerForm";
         this.Padding = new Padding(3);
         this.WindowState = FormWindowState.Maximized;
         this.tableLayoutPanel1.ResumeLayout(false);
         this.tableLayoutPanel1.PerformLayout();
         this.metaDataPanel.ResumeLayout(false);
         this.metaDataPanel.PerformLayout();
         this.pdfControlsPanel.ResumeLayout(false);
         this.pdfControlsPanel.PerformLayout();
         this.pdfViewPanel.ResumeLayout(false);
         this.pdfButtonsPanel.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      private TableLayoutPanel tableLayoutPanel1;
      private Nevron.UI.WinForm.Controls.NButton closeNButton;
      private NSplitter nSplitter1;
        private TableLayoutPanel logPanel;
        private NTabControl managerNTabControl;
        private Panel metaDataPanel;
      private Spire.PdfViewer.Forms.PdfDocumentViewer _docViewer;
        private FlowLayoutPanel pdfControlsPanel;
        private FlowLayoutPanel pdfButtonsPanel;
        private FlowLayoutPanel pdfViewPanel;
        private Button printButton;
        private Button saveButton;
    }
   #endregion

}
