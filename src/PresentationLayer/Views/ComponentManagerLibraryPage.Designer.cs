using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    partial class ComponentManagerLibraryPage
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComponentManagerLibraryPage));
            this.nuiPanel1 = new Nevron.UI.WinForm.Controls.NUIPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.nGroupBox1 = new Nevron.UI.WinForm.Controls.NGroupBox();
            this.nSplitter1 = new Nevron.UI.WinForm.Controls.NSplitter();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.deleteNButton = new Nevron.UI.WinForm.Controls.NButton();
            this.importNButton = new Nevron.UI.WinForm.Controls.NButton();
            this.gridPanel = new System.Windows.Forms.Panel();
            this.componentDataGridView = new Nevron.UI.WinForm.Controls.NDataGridView();
            this.loadNButton = new Nevron.UI.WinForm.Controls.NButton();
            this.exportNButton = new Nevron.UI.WinForm.Controls.NButton();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewComponentTypeColumn1 = new ProgramRelayFBD.ApplicationLayer.DataGridViewComponentTypeColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewGifColumn1 = new ProgramRelayFBD.ApplicationLayer.DataGridViewGifColumn();
            this.CheckColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ImageColumn = new ProgramRelayFBD.ApplicationLayer.DataGridViewComponentTypeColumn();
            this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ModificationDateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ProjectStateColumn = new ProgramRelayFBD.ApplicationLayer.DataGridViewGifColumn();
            this._textFilterView = new ProgramRelayFBD.TextFilterView();
            this.categoryFilterView = new ProgramRelayFBD.PresentationLayer.Views.CategoryFilterView();
            this.typesComboBox = new ProgramRelayFBD.ValueBindingNComboBox();
            this.valueBindingNComboBox = new ProgramRelayFBD.ValueBindingNComboBox();
            this.nuiPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.nGroupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.gridPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.componentDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // nuiPanel1
            // 
            this.nuiPanel1.Controls.Add(this.tableLayoutPanel2);
            this.nuiPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.nuiPanel1.Location = new System.Drawing.Point(0, 0);
            this.nuiPanel1.Name = "nuiPanel1";
            this.nuiPanel1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.CustomPalette;
            this.nuiPanel1.Palette.BlendStyle = Nevron.UI.BlendStyle.LinearReflectionBlend;
            this.nuiPanel1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.nuiPanel1.Size = new System.Drawing.Size(215, 600);
            this.nuiPanel1.TabIndex = 5;
            this.nuiPanel1.Text = "nuiPanel1";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.categoryFilterView, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.nGroupBox1, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(213, 598);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // nGroupBox1
            // 
            this.nGroupBox1.AutoSize = true;
            this.nGroupBox1.Controls.Add(this.typesComboBox);
            this.nGroupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nGroupBox1.Location = new System.Drawing.Point(3, 31);
            this.nGroupBox1.Name = "nGroupBox1";
            this.nGroupBox1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.CustomPalette;
            this.nGroupBox1.Palette.BlendStyle = Nevron.UI.BlendStyle.LinearReflectionBlend;
            this.nGroupBox1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.nGroupBox1.Size = new System.Drawing.Size(207, 44);
            this.nGroupBox1.TabIndex = 2;
            this.nGroupBox1.TabStop = false;
            // 
            // nSplitter1
            // 
            this.nSplitter1.Location = new System.Drawing.Point(215, 0);
            this.nSplitter1.MinimumSize = new System.Drawing.Size(5, 34);
            this.nSplitter1.Name = "nSplitter1";
            this.nSplitter1.Size = new System.Drawing.Size(5, 600);
            this.nSplitter1.TabIndex = 6;
            this.nSplitter1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.deleteNButton, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.importNButton, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.gridPanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._textFilterView, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.loadNButton, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.exportNButton, 2, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(220, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(680, 600);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // deleteNButton
            // 
            this.deleteNButton.AutoSize = true;
            this.deleteNButton.Image = global::ProgramRelayFBD.Properties.Resources.DeleteSelection_16;
            this.deleteNButton.Location = new System.Drawing.Point(228, 3);
            this.deleteNButton.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.deleteNButton.Name = "deleteNButton";
            this.deleteNButton.Size = new System.Drawing.Size(22, 22);
            this.deleteNButton.TabIndex = 8;
            this.deleteNButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.deleteNButton.Click += new System.EventHandler(this.deleteNButton_Click);
            // 
            // importNButton
            // 
            this.importNButton.AutoSize = true;
            this.importNButton.Image = global::ProgramRelayFBD.Properties.Resources.LoadToLibrary_16;
            this.importNButton.Location = new System.Drawing.Point(156, 3);
            this.importNButton.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.importNButton.Name = "importNButton";
            this.importNButton.Size = new System.Drawing.Size(26, 22);
            this.importNButton.TabIndex = 7;
            this.importNButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.importNButton.Click += new System.EventHandler(this.importNButton_Click);
            // 
            // gridPanel
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.gridPanel, 5);
            this.gridPanel.Controls.Add(this.componentDataGridView);
            this.gridPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPanel.Location = new System.Drawing.Point(3, 31);
            this.gridPanel.Name = "gridPanel";
            this.gridPanel.Size = new System.Drawing.Size(674, 566);
            this.gridPanel.TabIndex = 2;
            // 
            // componentDataGridView
            // 
            this.componentDataGridView.AllowUserToAddRows = false;
            this.componentDataGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.componentDataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle2;
            this.componentDataGridView.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.componentDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.componentDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CheckColumn,
            this.ImageColumn,
            this.NameColumn,
            this.DescriptionColumn,
            this.ModificationDateColumn,
            this.ProjectStateColumn});
            this.componentDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.componentDataGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.componentDataGridView.Location = new System.Drawing.Point(0, 0);
            this.componentDataGridView.MultiSelect = false;
            this.componentDataGridView.Name = "componentDataGridView";
            this.componentDataGridView.RowHeadersVisible = false;
            this.componentDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.componentDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.componentDataGridView.Size = new System.Drawing.Size(672, 564);
            this.componentDataGridView.TabIndex = 4;
            this.componentDataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.componentDataGridView_CellMouseUp);
            this.componentDataGridView.SelectionChanged += new System.EventHandler(this.componentDataGridView_SelectionChanged);
            this.componentDataGridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.componentDataGridView_KeyUp);
            // 
            // loadNButton
            // 
            this.loadNButton.Image = global::ProgramRelayFBD.Properties.Resources.LoadToProject_16;
            this.loadNButton.Location = new System.Drawing.Point(3, 3);
            this.loadNButton.MinimumSize = new System.Drawing.Size(145, 0);
            this.loadNButton.Name = "loadNButton";
            this.loadNButton.Size = new System.Drawing.Size(145, 22);
            this.loadNButton.TabIndex = 6;
            this.loadNButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.loadNButton.Click += new System.EventHandler(this.loadNButton_Click);
            // 
            // exportNButton
            // 
            this.exportNButton.AutoSize = true;
            this.exportNButton.Image = global::ProgramRelayFBD.Properties.Resources.ExportFromLibrary_16;
            this.exportNButton.Location = new System.Drawing.Point(192, 3);
            this.exportNButton.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.exportNButton.Name = "exportNButton";
            this.exportNButton.Size = new System.Drawing.Size(26, 22);
            this.exportNButton.TabIndex = 9;
            this.exportNButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.exportNButton.Click += new System.EventHandler(this.exportNButton_Click);
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewCheckBoxColumn1.HeaderText = "";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Width = 21;
            // 
            // dataGridViewComponentTypeColumn1
            // 
            this.dataGridViewComponentTypeColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewComponentTypeColumn1.HeaderText = "";
            this.dataGridViewComponentTypeColumn1.Name = "dataGridViewComponentTypeColumn1";
            this.dataGridViewComponentTypeColumn1.ReadOnly = true;
            this.dataGridViewComponentTypeColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewComponentTypeColumn1.Width = 30;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.HeaderText = "";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // dataGridViewGifColumn1
            // 
            this.dataGridViewGifColumn1.HeaderText = "";
            this.dataGridViewGifColumn1.Name = "dataGridViewGifColumn1";
            this.dataGridViewGifColumn1.ReadOnly = true;
            // 
            // CheckColumn
            // 
            this.CheckColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.CheckColumn.HeaderText = "";
            this.CheckColumn.Name = "CheckColumn";
            this.CheckColumn.Width = 21;
            // 
            // ImageColumn
            // 
            this.ImageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ImageColumn.HeaderText = "";
            this.ImageColumn.Name = "ImageColumn";
            this.ImageColumn.ReadOnly = true;
            this.ImageColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ImageColumn.Width = 30;
            // 
            // NameColumn
            // 
            this.NameColumn.HeaderText = "";
            this.NameColumn.Name = "NameColumn";
            this.NameColumn.ReadOnly = true;
            // 
            // DescriptionColumn
            // 
            this.DescriptionColumn.HeaderText = "";
            this.DescriptionColumn.Name = "DescriptionColumn";
            this.DescriptionColumn.ReadOnly = true;
            // 
            // ModificationDateColumn
            // 
            this.ModificationDateColumn.HeaderText = "";
            this.ModificationDateColumn.Name = "ModificationDateColumn";
            this.ModificationDateColumn.ReadOnly = true;
            // 
            // ProjectStateColumn
            // 
            this.ProjectStateColumn.HeaderText = "";
            this.ProjectStateColumn.Name = "ProjectStateColumn";
            this.ProjectStateColumn.ReadOnly = true;
            // 
            // _textFilterView
            // 
            this._textFilterView.AutoSize = true;
            this._textFilterView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._textFilterView.FilterText = "";
            this._textFilterView.Location = new System.Drawing.Point(256, 1);
            this._textFilterView.Margin = new System.Windows.Forms.Padding(1);
            this._textFilterView.Name = "_textFilterView";
            this._textFilterView.Size = new System.Drawing.Size(423, 26);
            this._textFilterView.TabIndex = 5;
            // 
            // categoryFilterView
            // 
            this.categoryFilterView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.categoryFilterView.Location = new System.Drawing.Point(3, 81);
            this.categoryFilterView.Name = "categoryFilterView";
            this.categoryFilterView.SelectedCategories = ((System.Collections.Generic.List<string>)(resources.GetObject("categoryFilterView.SelectedCategories")));
            this.categoryFilterView.Size = new System.Drawing.Size(207, 514);
            this.categoryFilterView.TabIndex = 3;
            // 
            // typesComboBox
            // 
            this.typesComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.typesComboBox.DropDownWidth = 200;
            this.typesComboBox.ListProperties.ColumnOnLeft = false;
            this.typesComboBox.Location = new System.Drawing.Point(3, 16);
            this.typesComboBox.Name = "typesComboBox";
            this.typesComboBox.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.CustomPalette;
            this.typesComboBox.Palette.BlendStyle = Nevron.UI.BlendStyle.LinearReflectionBlend;
            this.typesComboBox.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.typesComboBox.SelectedValue = "";
            this.typesComboBox.Size = new System.Drawing.Size(201, 25);
            this.typesComboBox.TabIndex = 0;
            // 
            // valueBindingNComboBox
            // 
            this.valueBindingNComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.valueBindingNComboBox.DropDownWidth = 200;
            this.valueBindingNComboBox.ListProperties.ColumnOnLeft = false;
            this.valueBindingNComboBox.Location = new System.Drawing.Point(3, 16);
            this.valueBindingNComboBox.Name = "valueBindingNComboBox";
            this.valueBindingNComboBox.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.CustomPalette;
            this.valueBindingNComboBox.Palette.BlendStyle = Nevron.UI.BlendStyle.LinearReflectionBlend;
            this.valueBindingNComboBox.Palette.ControlDark = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.valueBindingNComboBox.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.valueBindingNComboBox.SelectedValue = "";
            this.valueBindingNComboBox.Size = new System.Drawing.Size(137, 25);
            this.valueBindingNComboBox.TabIndex = 0;
            // 
            // ComponentManagerLibraryPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.nSplitter1);
            this.Controls.Add(this.nuiPanel1);
            this.Name = "ComponentManagerLibraryPage";
            this.Size = new System.Drawing.Size(900, 600);
            this.nuiPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.nGroupBox1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.gridPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.componentDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
