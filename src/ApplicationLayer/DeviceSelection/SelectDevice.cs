/*
 * Shows a dialog where the user picks a device from a filterable grid, with a preview image beside
 * it. The form holds no selection state of its own: the presenter wrapped in a BindingSource is
 * the source of the selected description, image, filter text and clear-filter availability, and
 * the grid shows the presenter's device source. The presenter's initial values are pushed into the
 * grid when the form loads. Only after that do grid selection changes get written back to the
 * presenter. Double-click, Enter or the OK button close the dialog with an OK result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ControlLibrary;
using Owen.General;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.DeviceSelection
{
    /// <summary>
    /// Диалоговое окно выбора устройства.
    /// </summary>
    public class SelectDevice : NForm
    {
        [Bindable(true, BindingDirection.OneWay)]
        public Image DeviceImage
        {
            get => imageDevice.BackgroundImage;
            // Returns early when the same image is already shown, so rebinding with an unchanged
            // value leaves the panel as it is.
            set
            {
                if (imageDevice.BackgroundImage == value)
                    return;
                imageDevice.BackgroundImage = value;
            }
        }

        private readonly SelectDevicePresenter _presenter;

        [Bindable(true, BindingDirection.TwoWay)]
        public DeviceDescriptionViewModel SelectedItem
        {
            get
            {
                // The grid uses full-row, single selection, so at most the first selected row
                // matters; null comes back when nothing is selected or the bound item is not a
                // device description.
                var deviceDescriptionViewModel = listDevices.SelectedRows;
                return deviceDescriptionViewModel.Count != 0
                    ? deviceDescriptionViewModel[0].DataBoundItem as DeviceDescriptionViewModel
                    : null;
            }
            set
            {
                // A null value is ignored, so the current selection is kept rather than cleared.
                if (value == null)
                    return;
                // The row is found by equality with its bound item; if the item is not in the
                // grid, for example because the filter hides it, nothing changes.
                var row = listDevices.Rows.OfType<DataGridViewRow>().FirstOrDefault(item => Equals(item.DataBoundItem, value));
                if (row == null || row.Selected)
                    return;
                row.Selected = true;
            }
        }

        /// <summary>
        /// Создает экземпляр диалогового окна выбора устройства.
        /// </summary>
        public SelectDevice()
        {
            InitializeComponent();
        }

        internal SelectDevice(SelectDevicePresenter presenter) : this()
        {
            _presenter = presenter;
            // The form's component container is replaced so the binding source created next
            // belongs to it and is disposed with the form.
            components = new ContainerThatFirstClearBindings(this);
            var bindingSource = new BindingSource(components) { presenter };
            // Mono's BindingSource does not pass on the changes of its item's properties, so the
            // bindings are refreshed whenever the presenter reports one.
            presenter.PropertyChanged += (sender, args) => bindingSource.ResetBindings(false);

            // Binds the form's selection to the presenter's selected description.
            var selectedItemBinding = new Binding("SelectedItem", bindingSource, "SelectedDescription", true, DataSourceUpdateMode.OnPropertyChanged);
            // Format runs whenever the presenter's value is pushed to the form, so the OK button
            // is enabled only while the presenter has a selection.
            selectedItemBinding.Format += delegate (object sender, ConvertEventArgs args)
            {
                buttonOk.Enabled = args.Value != null;
            };
            DataBindings.Add(selectedItemBinding);
            DataBindings.Add("DeviceImage", bindingSource, "DeviceImage", true, DataSourceUpdateMode.OnPropertyChanged);
            filterTextBox.DataBindings.Add("Text", bindingSource, "FilterText", true, DataSourceUpdateMode.OnPropertyChanged);
            clearFilterButton.DataBindings.Add("Enabled", bindingSource, "CanClearFilter", false, DataSourceUpdateMode.OnPropertyChanged);
            // Clearing only changes the presenter; the text box empties through its binding once
            // the presenter reports the change.
            clearFilterButton.Click += (s, e) => presenter.FilterText = string.Empty;
            buttonOk.ButtonProperties.TooltipInfo.ContentText = Resources.String649;
            nButton2.ButtonProperties.TooltipInfo.ContentText = Resources.String650;
            listDevices.DataSource = presenter.DevicesSource;

                // These indexes need the device source to give the grid at least three columns:
                // the first fills the spare width, the other two fit their headers.
                var column1 = listDevices.Columns[0];
                column1.FillWeight = 300;
                column1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                listDevices.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                listDevices.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;

            // BeginInvoke delays closing until the grid has finished handling the double-click.
            listDevices.CellDoubleClick += (a, b) => BeginInvoke(new Action(() =>
            {
                DialogResult = DialogResult.OK;
                Close();
            }));
            listDevices.Paint += DataGridOnPaint;
            // Focus starts in the filter box so typing filters the list at once.
            ActiveControl = filterTextBox;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The initial selection and image are copied from the presenter before the
            // SelectionChanged handler exists, so these changes are not written back.
            SelectedItem = _presenter.SelectedDescription;
            DeviceImage = _presenter.DeviceImage;
            if (listDevices.SelectedRows.Count != 0)
                listDevices.FirstDisplayedScrollingRowIndex = listDevices.SelectedRows[0].Index;
            listDevices.SelectionChanged += (a, b) =>
            {
                var selectedRows = listDevices.SelectedRows;
                if (selectedRows.Count == 0)
                    return;

                _presenter.SelectedDescription = selectedRows[0].DataBoundItem as DeviceDescriptionViewModel;
            };
        }

        private void DataGridOnPaint(object sender, PaintEventArgs e)
        {
            // The message is drawn only while the grid has no rows, such as when the filter
            // matches nothing.
            if (listDevices.RowCount > 0)
                return;

            // The text is centered horizontally, with its top at the middle of the area below the
            // headers: with height 300 and header 20, y is 160.
            e.Graphics.DrawString(Resources.DeviceNameOnFilterNotFound, new Font("Microsoft Sans Serif", 8.25F), new SolidBrush(SystemColors.ActiveCaptionText), new Point(listDevices.Width / 2, (listDevices.Height + listDevices.ColumnHeadersHeight) / 2), new StringFormat { Alignment = StringAlignment.Center });
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter closes with OK only when the presenter has a selection; the base method still
            // runs afterwards.
            if (keyData == Keys.Enter && _presenter.SelectedDescription != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void OnImageDevicePaint(object sender, PaintEventArgs e)
        {
            // Outlines the preview in the grid's line color so it matches the grid.
            ControlPaint.DrawBorder(e.Graphics, imageDevice.ClientRectangle, listDevices.GridColor, ButtonBorderStyle.Solid);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposing the container also releases the binding source added to it by the
                // presenter constructor.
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDevice));
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            var dataGridViewCellStyle3 = new DataGridViewCellStyle();
            var dataGridViewCellStyle4 = new DataGridViewCellStyle();
            var dataGridViewCellStyle5 = new DataGridViewCellStyle();
            this.buttonOk = new NButton();
            this.nButton2 = new NButton();
            this.imageDevice = new Panel();
            this.listDevices = new NDataGridView();
            this.panel1 = new Panel();
            this.nSplitter1 = new NSplitter();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.clearFilterButton = new NButton();
            this.filterTextBox = new WatermarkTextBox();
            this.mainPanel = new Panel();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.listDevices)).BeginInit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = false;
            // 
            // nButton2
            // 
            resources.ApplyResources(this.nButton2, "nButton2");
            this.nButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.nButton2.Name = "nButton2";
            this.nButton2.UseVisualStyleBackColor = false;
            // 
            // imageDevice
            // 
            this.imageDevice.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.imageDevice, "imageDevice");
            this.imageDevice.Name = "imageDevice";
            this.imageDevice.Paint += new PaintEventHandler(this.OnImageDevicePaint);
            // 
            // listDevices
            // 
            this.listDevices.AllowUserToAddRows = false;
            this.listDevices.AllowUserToDeleteRows = false;
            this.listDevices.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.listDevices.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.listDevices.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.listDevices.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            this.listDevices.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.listDevices.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            this.listDevices.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.listDevices, "listDevices");
            this.listDevices.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.listDevices.MultiSelect = false;
            this.listDevices.Name = "listDevices";
            this.listDevices.ReadOnly = true;
            this.listDevices.RowHeadersVisible = false;
            this.listDevices.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.listDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.nButton2);
            this.panel1.Controls.Add(this.buttonOk);
            this.panel1.Name = "panel1";
            // 
            // nSplitter1
            // 
            resources.ApplyResources(this.nSplitter1, "nSplitter1");
            this.nSplitter1.Name = "nSplitter1";
            this.nSplitter1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.clearFilterButton, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.filterTextBox, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // clearFilterButton
            // 
            resources.ApplyResources(this.clearFilterButton, "clearFilterButton");
            this.clearFilterButton.Image = global::ProgramRelayFBD.Properties.Resources.Clean_16;
            this.clearFilterButton.Name = "clearFilterButton";
            this.clearFilterButton.UseVisualStyleBackColor = false;
            // 
            // filterTextBox
            // 
            resources.ApplyResources(this.filterTextBox, "filterTextBox");
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Watermark = global::ProgramRelayFBD.Properties.Resources.EnterDeviceName;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.listDevices);
            this.mainPanel.Controls.Add(this.nSplitter1);
            this.mainPanel.Controls.Add(this.imageDevice);
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Name = "mainPanel";
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewTextBoxColumn1.FillWeight = 130.8863F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridViewTextBoxColumn2.FillWeight = 31.21673F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.FillWeight = 31.21673F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // SelectDevice
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.nButton2;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDevice";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.listDevices)).EndInit();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private NButton buttonOk;
        private NButton nButton2;
        private Panel imageDevice;
        private NDataGridView listDevices;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private Panel panel1;
        private NSplitter nSplitter1;
        private TableLayoutPanel tableLayoutPanel1;
        private WatermarkTextBox filterTextBox;
        private NButton clearFilterButton;
        private Panel mainPanel;

        #endregion
    }
}
