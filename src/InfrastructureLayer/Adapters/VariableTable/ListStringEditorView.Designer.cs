using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public partial class ListStringEditorView
    {
        private System.ComponentModel.IContainer components;

        private NDataGridView nDataGridView;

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
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            nDataGridView = new NDataGridView();
            ((System.ComponentModel.ISupportInitialize)nDataGridView).BeginInit();
            SuspendLayout();
            // 
            // nDataGridView
            // 
            nDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            nDataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            nDataGridView.BackgroundColor = Color.FromArgb(225, 225, 225);
            nDataGridView.BorderStyle = BorderStyle.None;
            nDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            nDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            nDataGridView.DefaultCellStyle = dataGridViewCellStyle1;
            nDataGridView.Dock = DockStyle.Fill;
            nDataGridView.GridColor = Color.FromArgb(180, 180, 180);
            nDataGridView.Location = new Point(0, 0);
            nDataGridView.Margin = new Padding(2, 2, 2, 2);
            nDataGridView.Name = "nDataGridView";
            nDataGridView.RowHeadersVisible = false;
            nDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            nDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle2;
            nDataGridView.RowTemplate.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            nDataGridView.RowTemplate.Height = 24;
            nDataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            nDataGridView.Size = new Size(334, 168);
            nDataGridView.TabIndex = 0;
            // 
            // ListStringEditorView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(nDataGridView);
            Margin = new Padding(2, 2, 2, 2);
            Name = "ListStringEditorView";
            Size = new Size(334, 168);
            ((System.ComponentModel.ISupportInitialize)nDataGridView).EndInit();
            ResumeLayout(false);
        }
    }
}
