/*
 * A user control that shows one macro's metadata: a title, an image, date, author, group and
 * access labels, and two read-only grids listing the macro's inputs and outputs. The constructor
 * first builds the controls in InitializeComponent, then hooks grid events and binds the columns.
 * DisplayMetaData fills every label and rebinds both grids each time it is called. The
 * BindingSources it creates go into the components container, which Dispose releases.
 */
using ProgramRelayFBD.DomainLayer.Entities;
namespace ProgramRelayFBD.PresentationLayer.Views
{
    using Properties;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DomainLayer.Macroes;
    using Owen.ExternalInterfaces.Interfaces;
    using Owen.General;

    public class MacroDetailsView : UserControl, IMetaDataView<MacroMetaData>
    {
        #region properties

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The table has three columns. The name label spans row 0, the image spans rows 1–5 of
        /// column 0, the labels sit in columns 1–2 of rows 2–4, and the input and output grids fill
        /// rows 6 and 7 across all three columns.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
        private Label modificationDateLabel;
        private Label creationDateLabel;
        private Nevron.UI.WinForm.Controls.NDataGridView outputsNDataGridView;
        private DataGridViewTextBoxColumn outputNameColumn;
        private DataGridViewTextBoxColumn outputDataTypeColumn;
        private DataGridViewTextBoxColumn outputDescriptionColumn;
        private Label passwordLabel;
        private Label groupLabel;
        private Label authorLabel;
        private Nevron.UI.WinForm.Controls.NDataGridView inputsNDataGridView;
        private DataGridViewTextBoxColumn inputNameColumn;
        private DataGridViewTextBoxColumn inputDataTypeColumn;
        private DataGridViewTextBoxColumn inputDescriptionColumn;
        private PictureBox macroImagePictureBox;
        private Label nameLabel;
        #endregion

        #region ctors

        public MacroDetailsView()
        {
            // The container must exist before DisplayMetaData runs, because each BindingSource
            // created there is registered in it and disposed with it.
            this.components = new ContainerThatFirstClearBindings(this);

            // This must run before the event wiring below, since the grid and column fields stay
            // null until it assigns them.
            this.InitializeComponent();

            // The grid's height is recomputed whenever rows are added or removed, so it follows
            // the row count.
            inputsNDataGridView.RowsAdded += (obj, arg) => this.AutoHeightGrid(inputsNDataGridView);
            inputsNDataGridView.RowsRemoved += (obj, arg) => this.AutoHeightGrid(inputsNDataGridView);
            // Once binding finishes the selection is cleared, so no row shows as highlighted.
            inputsNDataGridView.DataBindingComplete += (sender, args) => inputsNDataGridView.ClearSelection();

            outputsNDataGridView.RowsAdded += (obj, arg) => this.AutoHeightGrid(outputsNDataGridView);
            outputsNDataGridView.RowsRemoved += (obj, arg) => this.AutoHeightGrid(outputsNDataGridView);
            outputsNDataGridView.DataBindingComplete += (sender, args) => outputsNDataGridView.ClearSelection();

            // DataPropertyName must match a property name on the items in component.Inputs, or the
            // column stays empty. These header texts run after InitializeComponent, so they
            // replace its placeholder headers.
            this.inputNameColumn.DataPropertyName = "InputName";
            this.inputNameColumn.HeaderText = Properties.Resources.String63;
            this.inputNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            this.inputDataTypeColumn.DataPropertyName = "InputType";
            this.inputDataTypeColumn.HeaderText = Properties.Resources.Type;
            this.inputDataTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            // Description has no AutoSizeMode of its own, so under the grid's Fill mode it takes
            // the remaining width.
            this.inputDescriptionColumn.DataPropertyName = "Description";
            this.inputDescriptionColumn.HeaderText = Properties.Resources.String172;

            this.outputNameColumn.DataPropertyName = "OutputName";
            this.outputNameColumn.HeaderText = Properties.Resources.String64;
            this.outputNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            this.outputDataTypeColumn.DataPropertyName = "OutputType";
            this.outputDataTypeColumn.HeaderText = Properties.Resources.Type;
            this.outputDataTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            this.outputDescriptionColumn.DataPropertyName = "Description";
            this.outputDescriptionColumn.HeaderText = Properties.Resources.String172;
        }

        private void AutoHeightGrid(DataGridView grid)
        {
            // A proposed size of (0,0) means no constraint, so the preferred height covers every
            // row. A fixed 28 pixels is then subtracted, so a preferred height of 183 gives 155.
            Size calcSize = grid.GetPreferredSize(new Size(0, 0));
            grid.Height = calcSize.Height - 28;
        }
        /// <summary>
        /// Заполнение элементов data-грида
        /// </summary>
        public void DisplayMetaData(MacroMetaData component)
        {
            // Null parts become empty strings. A null Description with Name "X" gives " X",
            // keeping the leading space.
            this.nameLabel.Text = $"{component.Description ?? string.Empty} {component.Name ?? string.Empty}";

            this.authorLabel.Text = $"{Resources.String354}: {component.Author ?? string.Empty}";
            this.groupLabel.Text =
                $"{Resources.Group}: {(component.GroupName ?? string.Empty)}";

            // ToLongDateString drops the time and formats with the current culture.
            this.creationDateLabel.Text = $"{Resources.CreationDate}: {component.CreationDateTime.ToLongDateString()}";
                        
            this.modificationDateLabel.Text =
                $"{Resources.ModificationDate}: {component.ModificationDateTime.ToLongDateString()}";

            this.passwordLabel.Text = $"{Resources.Access}: {(component.Password ? Resources.HasPassword : Resources.PasswordFree)}";
            this.macroImagePictureBox.Image = component.Image;

            // Each call adds two new BindingSources to the container, and they stay there until
            // the control is disposed.
            this.inputsNDataGridView.DataSource = new BindingSource(this.components) {DataSource = component.Inputs};
            this.outputsNDataGridView.DataSource = new BindingSource(this.components) {DataSource = component.Outputs};
        }
        
        /// <summary>
        /// Освободите все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, the managed container is left alone and only the base
            // cleanup runs.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region form code

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.nameLabel = new Label();
            this.outputsNDataGridView = new Nevron.UI.WinForm.Controls.NDataGridView();
            this.outputNameColumn = new DataGridViewTextBoxColumn();
            this.outputDataTypeColumn = new DataGridViewTextBoxColumn();
            this.outputDescriptionColumn = new DataGridViewTextBoxColumn();
            this.inputsNDataGridView = new Nevron.UI.WinForm.Controls.NDataGridView();
            this.inputNameColumn = new DataGridViewTextBoxColumn();
            this.inputDataTypeColumn = new DataGridViewTextBoxColumn();
            this.inputDescriptionColumn = new DataGridViewTextBoxColumn();
            this.macroImagePictureBox = new PictureBox();
            this.passwordLabel = new Label();
            this.modificationDateLabel = new Label();
            this.groupLabel = new Label();
            this.creationDateLabel = new Label();
            this.authorLabel = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outputsNDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputsNDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.macroImagePictureBox)).BeginInit();
            this.SuspendLayout();            
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.nameLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.macroImagePictureBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.creationDateLabel, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.authorLabel, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.modificationDateLabel, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupLabel, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.passwordLabel, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.inputsNDataGridView, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.outputsNDataGridView, 0, 7);
            this.tableLayoutPanel1.SetRowSpan(this.macroImagePictureBox, 5);
            this.tableLayoutPanel1.SetColumnSpan(this.inputsNDataGridView, 3);
            this.tableLayoutPanel1.SetColumnSpan(this.outputsNDataGridView, 3);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(4, 3, 4, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 9;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 48F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 17F));
            this.tableLayoutPanel1.Size = new Size(563, 202);
            this.tableLayoutPanel1.TabIndex = 1;            
            this.nameLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.nameLabel, 3);
            this.nameLabel.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point);
            this.nameLabel.ImageAlign = ContentAlignment.MiddleLeft;
            this.nameLabel.Location = new Point(6, 12);
            this.nameLabel.Margin = new Padding(6, 12, 6, 12);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(0, 26);
            this.nameLabel.TabIndex = 8;
            this.nameLabel.TextAlign = ContentAlignment.MiddleLeft;            
            this.outputsNDataGridView.AllowUserToAddRows = false;
            this.outputsNDataGridView.AllowUserToDeleteRows = false;
            this.outputsNDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.outputsNDataGridView.BackgroundColor = Color.FromArgb(225, 225, 225);
            this.outputsNDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.outputsNDataGridView.Columns.AddRange(new DataGridViewColumn[]
            {
                this.outputNameColumn,
                this.outputDataTypeColumn,
                this.outputDescriptionColumn
            });
            this.outputsNDataGridView.Dock = DockStyle.Top;
            this.outputsNDataGridView.GridColor = Color.FromArgb(180, 180, 180);
            this.outputsNDataGridView.Location = new Point(12, 451);
            this.outputsNDataGridView.Margin = new Padding(12, 29, 12, 3);
            this.outputsNDataGridView.MultiSelect = false;
            this.outputsNDataGridView.Name = "outputsNDataGridView";
            this.outputsNDataGridView.ReadOnly = true;
            this.outputsNDataGridView.RowHeadersVisible = false;
            this.outputsNDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.outputsNDataGridView.Size = new Size(539, 155);
            this.outputsNDataGridView.TabIndex = 11;            
            this.outputNameColumn.HeaderText = "NameColumn";
            this.outputNameColumn.Name = "outputNameColumn";
            this.outputNameColumn.ReadOnly = true;            
            this.outputDataTypeColumn.HeaderText = "DataTypeColum";
            this.outputDataTypeColumn.Name = "outputDataTypeColumn";
            this.outputDataTypeColumn.ReadOnly = true;            
            this.outputDescriptionColumn.HeaderText = "CommentaryColumn";
            this.outputDescriptionColumn.Name = "outputDescriptionColumn";
            this.outputDescriptionColumn.ReadOnly = true;            
            this.inputsNDataGridView.AllowUserToAddRows = false;
            this.inputsNDataGridView.AllowUserToDeleteRows = false;
            this.inputsNDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.inputsNDataGridView.BackgroundColor = Color.FromArgb(225, 225, 225);
            this.inputsNDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.inputsNDataGridView.Columns.AddRange(new DataGridViewColumn[]
            {
                this.inputNameColumn,
                this.inputDataTypeColumn,
                this.inputDescriptionColumn
            });
            this.inputsNDataGridView.Dock = DockStyle.Top;
            this.inputsNDataGridView.GridColor = Color.FromArgb(180, 180, 180);
            this.inputsNDataGridView.Location = new Point(12, 264);
            this.inputsNDataGridView.Margin = new Padding(12, 29, 12, 3);
            this.inputsNDataGridView.MultiSelect = false;
            this.inputsNDataGridView.Name = "inputsNDataGridView";
            this.inputsNDataGridView.ReadOnly = true;
            this.inputsNDataGridView.RowHeadersVisible = false;
            this.inputsNDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.inputsNDataGridView.Size = new Size(539, 155);
            this.inputsNDataGridView.TabIndex = 6;            
            this.inputNameColumn.HeaderText = "NameColumn";
            this.inputNameColumn.Name = "inputNameColumn";
            this.inputNameColumn.ReadOnly = true;            
            this.inputDataTypeColumn.HeaderText = "DataTypeColum";
            this.inputDataTypeColumn.Name = "inputDataTypeColumn";
            this.inputDataTypeColumn.ReadOnly = true;            
            this.inputDescriptionColumn.HeaderText = "CommentaryColumn";
            this.inputDescriptionColumn.Name = "inputDescriptionColumn";
            this.inputDescriptionColumn.ReadOnly = true;            
            this.macroImagePictureBox.Dock = DockStyle.Fill;
            this.macroImagePictureBox.Location = new Point(12, 56);
            this.macroImagePictureBox.Margin = new Padding(12, 6, 6, 6);
            this.macroImagePictureBox.MinimumSize = new Size(149, 148);
            this.macroImagePictureBox.Name = "macroImagePictureBox";
            this.macroImagePictureBox.Size = new Size(163, 173);
            this.macroImagePictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.macroImagePictureBox.TabIndex = 7;
            this.macroImagePictureBox.TabStop = false;            
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Dock = DockStyle.Fill;
            this.passwordLabel.Location = new Point(193, 158);
            this.passwordLabel.Margin = new Padding(12, 2, 12, 2);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new Size(95, 25);
            this.passwordLabel.TabIndex = 10;
            this.passwordLabel.Text = "Доступ";
            this.passwordLabel.TextAlign = ContentAlignment.MiddleLeft;            
            this.modificationDateLabel.AutoSize = true;
            this.modificationDateLabel.Dock = DockStyle.Fill;
            this.modificationDateLabel.Location = new Point(193, 129);
            this.modificationDateLabel.Margin = new Padding(12, 2, 12, 2);
            this.modificationDateLabel.Name = "modificationDateLabel";
            this.modificationDateLabel.Size = new Size(95, 25);
            this.modificationDateLabel.TabIndex = 5;
            this.modificationDateLabel.Text = "Дата изменения";
            this.modificationDateLabel.TextAlign = ContentAlignment.MiddleLeft;            
            this.groupLabel.AutoSize = true;
            this.groupLabel.Dock = DockStyle.Fill;
            this.groupLabel.Location = new Point(312, 129);
            this.groupLabel.Margin = new Padding(12, 2, 12, 2);
            this.groupLabel.Name = "groupLabel";
            this.groupLabel.Size = new Size(239, 25);
            this.groupLabel.TabIndex = 4;
            this.groupLabel.Text = "Группа";
            this.groupLabel.TextAlign = ContentAlignment.MiddleLeft;            
            this.creationDateLabel.AutoSize = true;
            this.creationDateLabel.Dock = DockStyle.Fill;
            this.creationDateLabel.Location = new Point(193, 100);
            this.creationDateLabel.Margin = new Padding(12, 2, 12, 2);
            this.creationDateLabel.Name = "creationDateLabel";
            this.creationDateLabel.Size = new Size(95, 25);
            this.creationDateLabel.TabIndex = 3;
            this.creationDateLabel.Text = "Дата создания";
            this.creationDateLabel.TextAlign = ContentAlignment.MiddleLeft;            
            this.authorLabel.AutoSize = true;
            this.authorLabel.Dock = DockStyle.Fill;
            this.authorLabel.Location = new Point(312, 100);
            this.authorLabel.Margin = new Padding(12, 2, 12, 2);
            this.authorLabel.Name = "authorLabel";
            this.authorLabel.Size = new Size(239, 25);
            this.authorLabel.TabIndex = 2;
            this.authorLabel.Text = "Автор";
            this.authorLabel.TextAlign = ContentAlignment.MiddleLeft;            
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new Padding(4, 3, 4, 3);
            this.Name = "MacroDetailsView";
            this.Size = new Size(563, 202);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outputsNDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputsNDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.macroImagePictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
