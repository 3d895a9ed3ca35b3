/*
 * Shows measurement results as a read-only table with channel number, sensor type and measurement
 * columns. The table's contents are filled and updated by MeasurementPresenter. On entry the
 * presenter sets up the table and starts polling it. Two exception types are reported and end the
 * wizard. Moving forward restores the device under a wait cursor and disposes the presenter. The
 * presenter is also disposed when the page is disposed.
 */
namespace ProgramRelayFBD.Calibrating.PR200.Views
{
    using Nevron.GraphicsCore;
    using Nevron.UI;
    using Nevron.UI.WinForm.Controls;
    using Owen.ExternalInterfaces;
    using ProgramRelayFBD.Calibrating.PR200.Presenters;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MeasurementPage : PageBase, IWizardPage, IDisposable
    {
        private readonly Device _device;
        private readonly MeasurementPresenter _presenter;
        private System.ComponentModel.IContainer components;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private NDataGridView dataGrid;
        private NGroupBoxEx nGroupBoxEx1;
        private DataGridViewTextBoxColumn ChannelNumberColumn;
        private DataGridViewTextBoxColumn SensorTypeColumn;
        private DataGridViewTextBoxColumn MeasurementColumn;

        public override string Title => Properties.Resources.MeasResult;

        private MeasurementPage()
        {
            InitializeComponent();
        }
       
        public MeasurementPage(MeasurementPresenter presenter, Device device):this()
        {
            _presenter = presenter;
            _device = device;
            // The presenter has a concrete type here, so it is disposed directly with the page,
            // without a cast.
            Disposed +=((sender,args)=>
                            {
                                _presenter.Dispose();
                            });
        }

        public void DisplayErrorMessage(string errorMessage)
        {
            MessageBoxEx.Show(errorMessage, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation,
                              this);
        }

        public override void OnGoneToNext()
        {
            try
            {
                // The table must be initialized before polling starts, because polling writes into
                // that same grid.
                _presenter.InitializeTable(dataGrid);
                _presenter.StartPolling(dataGrid);
            }
            catch (ObjectDisposedException e)
            {
                DisplayErrorMessage(e.Message);
                Wizard.Finish();
            }
            catch (ArgumentOutOfRangeException e)
            {
                DisplayErrorMessage(e.Message);
                Wizard.Finish();
            }
            
        }

        public override bool StepForward()
        {
            // The wait cursor is tied to the using block, which ends it even if the restore
            // throws.
            using (new WaitCursor(Wizard.Window as Control))
            {
                _presenter.RestoreAfterMeasurement(_device);
            }
            // The presenter is disposed right after the restore, before the wizard advances on
            // true.
            _presenter.Dispose();
            return true;
        }

        protected override void Initialize()
        {
            // Back is hidden when the page is initialized, so finished measurements cannot be
            // revisited.
            Wizard.SetVisiblePrevButton(false);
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
        
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementPage));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGrid = new Nevron.UI.WinForm.Controls.NDataGridView();
            this.ChannelNumberColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SensorTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MeasurementColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nGroupBoxEx1 = new Nevron.UI.WinForm.Controls.NGroupBoxEx();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nGroupBoxEx1)).BeginInit();
            this.nGroupBoxEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ChannelNumberColumn,
            this.SensorTypeColumn,
            this.MeasurementColumn});
            resources.ApplyResources(this.dataGrid, "dataGrid");
            this.dataGrid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.RowHeadersVisible = false;
            // 
            // ChannelNumberColumn
            // 
            this.ChannelNumberColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ChannelNumberColumn.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.ChannelNumberColumn, "ChannelNumberColumn");
            this.ChannelNumberColumn.Name = "ChannelNumberColumn";
            this.ChannelNumberColumn.ReadOnly = true;
            // 
            // SensorTypeColumn
            // 
            this.SensorTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.SensorTypeColumn.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.SensorTypeColumn, "SensorTypeColumn");
            this.SensorTypeColumn.Name = "SensorTypeColumn";
            this.SensorTypeColumn.ReadOnly = true;
            // 
            // MeasurementColumn
            // 
            this.MeasurementColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.MeasurementColumn.DefaultCellStyle = dataGridViewCellStyle4;
            resources.ApplyResources(this.MeasurementColumn, "MeasurementColumn");
            this.MeasurementColumn.Name = "MeasurementColumn";
            this.MeasurementColumn.ReadOnly = true;
            // 
            // nGroupBoxEx1
            // 
            this.nGroupBoxEx1.Controls.Add(this.dataGrid);
            resources.ApplyResources(this.nGroupBoxEx1, "nGroupBoxEx1");
            this.nGroupBoxEx1.HeaderFillInfo.FillStyle = ((Nevron.UI.WinForm.Controls.FillStyle)(1));
            this.nGroupBoxEx1.HeaderItem.Padding = new Nevron.UI.NPadding(4, 0, 0, 0);
            this.nGroupBoxEx1.HeaderItem.Text = resources.GetString("nGroupBoxEx1.HeaderItem.Text");
            this.nGroupBoxEx1.HeaderShadowInfo.Draw = false;
            this.nGroupBoxEx1.HeaderStrokeInfo.Rounding = 4;
            this.nGroupBoxEx1.Name = "nGroupBoxEx1";
            this.nGroupBoxEx1.StrokeInfo.Rounding = 5;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nGroupBoxEx1);
            this.Name = "MeasurementPage";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nGroupBoxEx1)).EndInit();
            this.nGroupBoxEx1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Forwards the interface's Tag to the control's Tag.
        /// </summary>
        object IWizardPage.Tag { get => base.Tag; set => base.Tag = value; }
    }
}
