/*
 * Shows watched variables in a grid bound through a BindingSource to the view model's
 * SourceVariables. The caller supplies the columns. The view model decides cell fonts and styles
 * and which cells create new rows. SetViewModel swaps the bound source, disposing the old one.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Behaviors;
using Owen.General;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using System.ComponentModel;

namespace ProgramRelayFBD.Views
{
    public class VariablesWatchView : UserControl
    {
        private NDataGridView nDataGridView1;
        /// <summary>
        /// Replaced by SetViewModel; the new-row behaviour reads this field, so it follows the
        /// current view model.
        /// </summary>
        private IVariablesWatchViewModel _variablesWatchViewModel;
        private DataGridViewTextBoxColumn _nameColumn;
        private DataGridViewTextBoxColumn _valueTextBoxColumn;
        private DataGridViewTextBoxColumn _keyColumn;
        private IContainer components;

        internal VariablesWatchView(
            VariablesWatchViewModel variablesWatchViewModel, IEnumerable<DataGridViewColumn> columns)
        {
            _variablesWatchViewModel = 
                variablesWatchViewModel ?? throw new ArgumentNullException(nameof(variablesWatchViewModel));
            // Owns the BindingSources created here and in SetViewModel, so they are released when
            // the control is disposed.
            components = new ContainerThatFirstClearBindings(this);

            InitializeComponent();
            // A regular font and a bold font are handed to SetCellStyle for each cell. Both are
            // disposed when the control is disposed.
            var defaultFont = new Font(ElementBlock.FontName, ElementBlock.FontSize);
            var modifiedFont = new Font(ElementBlock.FontName, ElementBlock.FontSize, FontStyle.Bold);
            nDataGridView1.DefaultCellStyle.Font = defaultFont;
            // Without this, the grid would add its own columns for the bound properties next to
            // the supplied ones.
            nDataGridView1.AutoGenerateColumns = false;
            foreach (var dataGridViewColumn in columns)
            {
                nDataGridView1.Columns.Add(dataGridViewColumn);
            }
            var source = new BindingSource(components)
            {
                DataSource = variablesWatchViewModel.SourceVariables
            };
            nDataGridView1.DataSource = source;


            // Cells the view model recognises as variable descriptor cells lead to
            // AddNewVariableViewModel. EmptyVariableInfo.Instance serves as the behaviour's
            // NullCellValue.
            new AddNewRowBehavior(this, nDataGridView1,
                cell => _variablesWatchViewModel.IsVariableDescriptorCell(cell),
                () => _variablesWatchViewModel.AddNewVariableViewModel())
            {
                NullCellValue = EmptyVariableInfo.Instance
            }.Optimize();

            // Rows whose bound item is not a VariableViewModel pass null to SetCellStyle.
            nDataGridView1.CellPainting += (_, args) => 
                variablesWatchViewModel.SetCellStyle(
                    args.CellStyle, args.ColumnIndex, nDataGridView1.Rows[args.RowIndex].DataBoundItem as VariableViewModel, defaultFont, modifiedFont);
            nDataGridView1.CellBeginEdit += (sender, args) => 
            {
                // Rows without a VariableViewModel stay editable.
                if (!(nDataGridView1.Rows[args.RowIndex].DataBoundItem is VariableViewModel vm))
                {
                    return;
                }
                // Editing the second supplied column is cancelled for virtual variables; edits in
                // every other column are allowed.
                args.Cancel = args.ColumnIndex == 1 
                    && vm.InfoVariable.IsVirtual;
            };
            nDataGridView1.LostFocus += (_, _) => nDataGridView1.ClearSelection();
            Disposed += (_, _) =>
            {
                defaultFont.Dispose();
                modifiedFont.Dispose();
            };
            // The new row is selected only if the grid actually took focus. Otherwise it stays
            // unselected.
            nDataGridView1.RowsAdded += (s, args) =>
            {
                nDataGridView1.Focus();
                nDataGridView1.Rows[args.RowIndex].Selected = nDataGridView1.Focused;
            };
        }

        internal void SetViewModel(IVariablesWatchViewModel viewModel)
        {
            // The grid is detached before the old source is disposed, so it never stays bound to a
            // disposed source.
            var oldSource = nDataGridView1.DataSource as IDisposable;
            nDataGridView1.DataSource = null;
            oldSource?.Dispose();
            // A null view model leaves the grid empty and keeps the previous
            // _variablesWatchViewModel.
            if (viewModel == null)
            {
                return;
            }
            _variablesWatchViewModel = viewModel;
            nDataGridView1.DataSource = new BindingSource(components)
            {
                DataSource = viewModel.SourceVariables
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(VariablesWatchView));
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.nDataGridView1 = new Nevron.UI.WinForm.Controls.NDataGridView();
            this._nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._valueTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._keyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.nDataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // nDataGridView1
            // 
            this.nDataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.nDataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.nDataGridView1.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.nDataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.nDataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.nDataGridView1.DefaultCellStyle = dataGridViewCellStyle1;
            this.nDataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nDataGridView1.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.nDataGridView1.Location = new System.Drawing.Point(0, 0);
            this.nDataGridView1.MultiSelect = false;
            this.nDataGridView1.Name = "nDataGridView1";
            this.nDataGridView1.Palette = ((Nevron.UI.WinForm.Controls.NPalette)(componentResourceManager.GetObject("nDataGridView1.Palette")));
            this.nDataGridView1.RowHeadersVisible = false;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            this.nDataGridView1.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.nDataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.nDataGridView1.Size = new System.Drawing.Size(390, 192);
            this.nDataGridView1.TabIndex = 4;
            // 
            // _nameColumn
            // 
            this._nameColumn.HeaderText = Resources.String170;
            this._nameColumn.Name = "dataGridViewTextBoxColumn1";
            this._nameColumn.ReadOnly = true;
            this._nameColumn.Width = 129;
            // 
            // _valueTextBoxColumn
            // 
            this._valueTextBoxColumn.HeaderText = Resources.ValueString;
            this._valueTextBoxColumn.Name = "dataGridViewTextBoxColumn2";
            this._valueTextBoxColumn.Width = 129;
            // 
            // _keyColumn
            // 
            this._keyColumn.HeaderText = Resources.String46;
            this._keyColumn.Name = "dataGridViewTextBoxColumn3";
            this._keyColumn.ReadOnly = true;
            this._keyColumn.Width = 129;
            // 
            // VariablesWatchView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nDataGridView1);
            this.Name = "VariablesWatchView";
            this.Size = new System.Drawing.Size(390, 192);
            ((System.ComponentModel.ISupportInitialize)(this.nDataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
