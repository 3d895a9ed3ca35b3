/*
 * Shows the online component catalogue in a grid and loads the checked components into the project
 * or the library through the presenter. The grid is bound to the presenter's ManagerComponents.
 * The text filter, type combobox, category filter and both button Enabled states are data-bound to
 * presenter properties, and any change is written back at once. Row selection goes to the
 * presenter only while the page is active, which OnActivatedView and OnDeactivatedView switch. The
 * protected constructor builds the controls, and the public constructor then wires them; the
 * wiring needs the presenter and behaviour fields set first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Owen.ExternalInterfaces;
using System.Linq;
using Owen.General.Interfaces;
using Owen.General.OnlineDescriptions;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.Properties;


namespace ProgramRelayFBD.PresentationLayer.Views
{
    public class OnlineComponentManagerPage : UserControl, IActivatedView
    {
        private readonly OnlineComponentManagerPresenter _presenter;
        /// <summary>
        /// Replaces CheckColumn's header cell in InitComponentsDataGrid.
        /// </summary>
        private readonly DataGridViewColumnHeaderCell _customCheckBoxHeader;
        /// <summary>
        /// Told which columns take part in text filtering, receives the filter text, and paints the
        /// grid's cells.
        /// </summary>
        private readonly IDataGridViewCellHighlightBehaviour _filterBehaviour;
        /// <summary>
        /// Null after the protected constructor alone, because InitializeComponent never assigns
        /// it; Dispose checks for this.
        /// </summary>
        private IContainer components;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private NUIPanel nuiPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private CategoryFilterView categoryFilterView;
        private NGroupBox nGroupBox1;
        private ValueBindingNComboBox typesComboBox;
        private NSplitter nSplitter1;
        private TableLayoutPanel tableLayoutPanel1;
        private NDataGridView componentDataGridView;
        private DataGridViewCheckBoxColumn CheckColumn;
        private DataGridViewComponentTypeColumn ImageColumn;
        private DataGridViewTextBoxColumn NameColumn;
        private DataGridViewTextBoxColumn DescriptionColumn;
        private DataGridViewGifColumn LibraryStateColumn;
        private DataGridViewGifColumn ProjectStateColumn;
        private TextFilterView _textFilterView;
        private NButton toProjectNButton;
        private NButton toLibraryNButton;
        /// <summary>
        /// Gates whether grid selection changes reach the presenter.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Builds the designer layout, then overwrites the designer's Name with the resource string
        /// and sets the group box caption.
        /// </summary>
        protected OnlineComponentManagerPage()
        {
            InitializeComponent();

            Name = Resources.OnlineBase;
            nGroupBox1.Text = Resources.Components;
        }

        public OnlineComponentManagerPage(OnlineComponentManagerPresenter presenter, DataGridViewColumnHeaderCell 
            checkBoxHeader, IDataGridViewCellHighlightBehaviour behaviour)
            : this()
        {
            // Set before any wiring so the BindingSource created in InitComponentsDataGrid is
            // owned by this container and disposed with the page.
            components = new ContainerThatFirstClearBindings(this);

            _customCheckBoxHeader = checkBoxHeader;
            _presenter = presenter;
            _filterBehaviour = behaviour;
            // Must follow the field assignments above, since it reads _customCheckBoxHeader,
            // _presenter and _filterBehaviour.
            InitComponentsDataGrid(components);

            InitComponentsTextFilter();
            InitComponentsTypes();
            InitLoadButtons();
        }

        private void InitLoadButtons()
        {
            toProjectNButton.Text = Resources.LoadToProject;
            toProjectNButton.Click += OnLoadToProject;
            toProjectNButton.ButtonProperties.TooltipInfo.ContentText = Resources.LoadSelectedComponentsToProject;
            toProjectNButton.ButtonProperties.TooltipInfo.CanDisplay = true;

            // Both buttons follow the presenter's IsReadyToInstalling. Each button gets its own
            // Binding, because a Binding object is attached to a single control.
            var graphUpdateForRead = new Binding("Enabled", _presenter,
            "IsReadyToInstalling", false, DataSourceUpdateMode.OnPropertyChanged);
            toProjectNButton.DataBindings.Add(graphUpdateForRead);

            

            toLibraryNButton.Text = Resources.LoadToLibrary;
            toLibraryNButton.Click += OnLoadToLibrary;
            toLibraryNButton.ButtonProperties.TooltipInfo.ContentText = Resources.LoadSelectedComponentsToLibrary;
            toLibraryNButton.ButtonProperties.TooltipInfo.CanDisplay = true;

            var graphUpdateForSave = new Binding("Enabled", _presenter,
            "IsReadyToInstalling", false, DataSourceUpdateMode.OnPropertyChanged);
            toLibraryNButton.DataBindings.Add(graphUpdateForSave);

        }

        /// <summary>
        /// Errors from loading are caught as AggregateException. GetBaseException returns the
        /// innermost exception, and its message is shown in a dialog owned by this page.
        /// </summary>
        private async void OnLoadToLibrary(object sender, EventArgs e)
        {
            try
            {
                await _presenter.LoadSelectedComponents(LoadDestination.ToLibrary).WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
							OwenSystemImages.Exclamation, this);
            }
        }

        private async void OnLoadToProject(object sender, EventArgs e)
        {
            try
            {
                await _presenter.LoadSelectedComponents(LoadDestination.ToProject).WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
							OwenSystemImages.Exclamation, this);
            }
        }

        /// <summary>
        /// AutoGenerateColumns is off, so only the six designer columns appear. Each
        /// DataPropertyName names a property read from the items in ManagerComponents. Widths set
        /// here override the designer values, for example CheckColumn goes from 21 to 30.
        /// </summary>
        private void InitComponentsDataGrid(IContainer container)
        {
            componentDataGridView.AutoGenerateColumns = false;
            CheckColumn.HeaderCell = _customCheckBoxHeader;
            CheckColumn.HeaderText = "";
            CheckColumn.DataPropertyName = "IsSelected";
            CheckColumn.Width = 30;
            

            NameColumn.HeaderText = Resources.String170;
            NameColumn.DataPropertyName = "Name";
            NameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            // Column indices are passed, so the filter behaviour matches by position within the
            // grid's Columns collection.
            _filterBehaviour.AddFilteringColumnIndex(NameColumn.Index);

            DescriptionColumn.HeaderText = Resources.String172;
            DescriptionColumn.DataPropertyName = "Description";
            _filterBehaviour.AddFilteringColumnIndex(DescriptionColumn.Index);

            ImageColumn.DataPropertyName = "Type";

            ProjectStateColumn.HeaderText = Resources.Project;
            ProjectStateColumn.DataPropertyName = "InProjectState";
            ProjectStateColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            ProjectStateColumn.Width = 80;

            LibraryStateColumn.HeaderText = Resources.Library;
            LibraryStateColumn.DataPropertyName = "InLibraryState";
            LibraryStateColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            LibraryStateColumn.Width = 80;

            var dataSource = new BindingSource(components)
                {
                    DataSource = _presenter.ManagerComponents
                };
            componentDataGridView.DataSource = dataSource;
            componentDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Rows start sorted by component name, ascending.
            componentDataGridView.Sort(NameColumn, ListSortDirection.Ascending);
            componentDataGridView.CellPainting += ComponentDataGridViewOnCellPainting;
        }

        private void ComponentDataGridViewOnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // All cell painting goes through the filter behaviour, using the grid's own palette.
            _filterBehaviour.OnCellPainting(e, componentDataGridView.Palette);
        }

        private void InitComponentsTextFilter()
        {
            // Two-way link between the view's FilterText and the presenter's TextFilter.
            var t = new Binding("FilterText", _presenter, "TextFilter", false, DataSourceUpdateMode.OnPropertyChanged);
            _textFilterView.DataBindings.Add(t);
            // The same text also goes to the filter behaviour, which uses it when painting Name
            // and Description cells.
            _textFilterView.FilterTextChanged += TextFilterViewOnFilterTextChanged;
        }

        private void TextFilterViewOnFilterTextChanged(object sender, EventArgs eventArgs)
        {
            _filterBehaviour.UpdateText(_textFilterView.FilterText);
        }

        private void InitComponentsTypes()
        {
            // Index 0 is selected as the starting entry, so this list is expected to be non-empty.
            Object[] comboData = _presenter.ComponentNames.ToArray();
            FillComponentTypesCombobox(comboData);
            // The category view recalculates its list whenever the presenter raises
            // CategoriesChanging.
            _presenter.CategoriesChanging += categoryFilterView.CalculateCategories;
            var categoryBinding = new Binding("SelectedCategories", _presenter, "CategoryFilters", false, DataSourceUpdateMode.OnPropertyChanged);
            categoryFilterView.DataBindings.Add(categoryBinding);
        }

        private void FillComponentTypesCombobox(object[] values)
        {
            typesComboBox.Items.AddRange(values);
            typesComboBox.SelectedIndex = 0;
            var t = new Binding("SelectedValue", _presenter, "TypeFilter", false, DataSourceUpdateMode.OnPropertyChanged);
            typesComboBox.DataBindings.Add(t);
        }

        /// <summary>
        /// Обработчик события нажатия на ячейку таблицы с флагами 
        /// </summary>
        private void componentDataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Committing on mouse-up writes the new check state to the bound IsSelected property
            // right away, instead of when the cell loses focus.
            if (e.ColumnIndex == CheckColumn.Index)
            {
                componentDataGridView.EndEdit();                                  //сохранение измененного флага
            }
        }

        private void componentDataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            // Every Space key-up is marked handled, whether or not the check cell was toggled.
            if (e.KeyCode != Keys.Space) return;

            DataGridViewCell currentCell = componentDataGridView.CurrentCell;
            if (componentDataGridView.IsCurrentCellInEditMode && currentCell.ColumnIndex == CheckColumn.Index)
            {
                // Flips the check state by hand while the check cell is in edit mode.
                currentCell.Value = !(bool) currentCell.Value;
            }
            e.Handled = true;

        }

        /// <summary>
        /// Обработчик выбора строки в таблице компонентов
        /// </summary>
        private void componentDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // While the presenter is filtering, rows are not kept selected. ClearSelection raises
            // SelectionChanged again, and that nested call finds no selected rows. The method
            // returns here even when the page is active.
            if (_presenter.IsFiltering)
            {
                if (componentDataGridView.SelectedRows.Count > 0)
                {
                    componentDataGridView.ClearSelection();
                    FireSelectedComponentChanged();
                }
                return;
            }
            if (_isActive)
                FireSelectedComponentChanged();
        }

        /// <summary>
        /// Unlike OnActivatedView, the setter changes the flag without notifying the presenter.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public void OnActivatedView()
        {
            _isActive = true;
            // Pushes the current row on activation, so the presenter reflects this page's
            // selection.
            FireSelectedComponentChanged();
        }

        /// <summary>
        /// Оповещение слушателей о смене выбранного компонента
        /// </summary>
        private void FireSelectedComponentChanged()
        {
            // With FullRowSelect, SelectedRows[0] gives the bound item of the selected row. Any
            // exception, including one thrown by the presenter call, leads to a second
            // notification with null.
            try
            {
                if (componentDataGridView.SelectedRows.Count == 0)                //таблица пуста, либо ничего не выбрано
                    return;

                _presenter.OnSelectedComponentChanged(componentDataGridView.SelectedRows[0].DataBoundItem);
            }
            catch (Exception)
            {
                _presenter.OnSelectedComponentChanged(null);
            }
        }

        

        public void OnDeactivatedView()
        {
            _isActive = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the container that holds the grid's BindingSource.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 215-pixel left panel with the type combobox in row 1 and the category
        /// filter below it, then a splitter. On the right is a table whose first row holds the two
        /// load buttons and the text filter. The grid spans all three columns from row 1 down. The
        /// grid events for mouse-up, key-up and selection are wired here, and the column headers
        /// stay empty until InitComponentsDataGrid fills them.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OnlineComponentManagerPage));
            var alternatingCellStyle = new DataGridViewCellStyle();
            dataGridViewCheckBoxColumn1 = new DataGridViewCheckBoxColumn();
            nuiPanel1 = new NUIPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            categoryFilterView = new CategoryFilterView();
            nGroupBox1 = new NGroupBox();
            typesComboBox = new ValueBindingNComboBox();
            nSplitter1 = new NSplitter();
            tableLayoutPanel1 = new TableLayoutPanel();
            componentDataGridView = new NDataGridView();
            CheckColumn = new DataGridViewCheckBoxColumn();
            ImageColumn = new DataGridViewComponentTypeColumn();
            NameColumn = new DataGridViewTextBoxColumn();
            DescriptionColumn = new DataGridViewTextBoxColumn();
            LibraryStateColumn = new DataGridViewGifColumn();
            ProjectStateColumn = new DataGridViewGifColumn();
            _textFilterView = new TextFilterView();
            toProjectNButton = new NButton();
            toLibraryNButton = new NButton();
            nuiPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            nGroupBox1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)componentDataGridView).BeginInit();
            SuspendLayout();
            // 
            // dataGridViewCheckBoxColumn1
            // 
            dataGridViewCheckBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            dataGridViewCheckBoxColumn1.Width = 21;
            // 
            // nuiPanel1
            // 
            nuiPanel1.Controls.Add(tableLayoutPanel2);
            nuiPanel1.Dock = DockStyle.Left;
            nuiPanel1.Location = new Point(0, 0);
            nuiPanel1.Name = "nuiPanel1";
            nuiPanel1.Palette.BaseScheme = (ColorScheme)29;
            nuiPanel1.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            nuiPanel1.Palette.Window = Color.FromArgb(245, 245, 245);
            nuiPanel1.Size = new Size(215, 600);
            nuiPanel1.TabIndex = 6;
            nuiPanel1.Text = "nuiPanel1";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(categoryFilterView, 0, 2);
            tableLayoutPanel2.Controls.Add(nGroupBox1, 0, 1);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 3;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(213, 598);
            tableLayoutPanel2.TabIndex = 0;
            // 
            // categoryFilterView
            // 
            categoryFilterView.Dock = DockStyle.Fill;
            categoryFilterView.Location = new Point(3, 81);
            categoryFilterView.Name = "categoryFilterView";
            categoryFilterView.SelectedCategories = (List<string>)resources.GetObject("categoryFilterView.SelectedCategories");
            categoryFilterView.Size = new Size(207, 514);
            categoryFilterView.TabIndex = 3;
            // 
            // nGroupBox1
            // 
            nGroupBox1.AutoSize = true;
            nGroupBox1.Controls.Add(typesComboBox);
            nGroupBox1.Dock = DockStyle.Fill;
            nGroupBox1.Location = new Point(3, 31);
            nGroupBox1.Name = "nGroupBox1";
            nGroupBox1.Palette.BaseScheme = (ColorScheme)29;
            nGroupBox1.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            nGroupBox1.Palette.Window = Color.FromArgb(245, 245, 245);
            nGroupBox1.Size = new Size(207, 44);
            nGroupBox1.TabIndex = 2;
            nGroupBox1.TabStop = false;
            // 
            // typesComboBox
            // 
            typesComboBox.Dock = DockStyle.Fill;
            typesComboBox.DropDownWidth = 200;
            typesComboBox.ListProperties.ColumnOnLeft = false;
            typesComboBox.Location = new Point(3, 16);
            typesComboBox.Name = "typesComboBox";
            typesComboBox.Palette.BaseScheme = (ColorScheme)29;
            typesComboBox.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            typesComboBox.Palette.Window = Color.FromArgb(245, 245, 245);
            typesComboBox.SelectedValue = "";
            typesComboBox.Size = new Size(201, 25);
            typesComboBox.TabIndex = 0;
            // 
            // nSplitter1
            // 
            nSplitter1.Location = new Point(215, 0);
            nSplitter1.MinimumSize = new Size(5, 34);
            nSplitter1.Name = "nSplitter1";
            nSplitter1.Size = new Size(10, 600);
            nSplitter1.TabIndex = 7;
            nSplitter1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(componentDataGridView, 0, 1);
            tableLayoutPanel1.Controls.Add(_textFilterView, 2, 0);
            tableLayoutPanel1.Controls.Add(toProjectNButton, 0, 0);
            tableLayoutPanel1.Controls.Add(toLibraryNButton, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(225, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(675, 600);
            tableLayoutPanel1.TabIndex = 8;
            // 
            // componentDataGridView
            // 
            componentDataGridView.AllowUserToAddRows = false;
            componentDataGridView.AllowUserToResizeRows = false;
            alternatingCellStyle.BackColor = SystemColors.GradientInactiveCaption;
            componentDataGridView.AlternatingRowsDefaultCellStyle = alternatingCellStyle;
            componentDataGridView.BackgroundColor = Color.FromArgb(225, 225, 225);
            componentDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            componentDataGridView.Columns.AddRange(new DataGridViewColumn[] {
                CheckColumn,
                ImageColumn,
                NameColumn,
                DescriptionColumn,
                LibraryStateColumn,
                ProjectStateColumn});
            tableLayoutPanel1.SetColumnSpan(componentDataGridView, 3);
            componentDataGridView.Dock = DockStyle.Fill;
            componentDataGridView.GridColor = Color.FromArgb(180, 180, 180);
            componentDataGridView.Location = new Point(3, 31);
            componentDataGridView.Name = "componentDataGridView";
            componentDataGridView.RowHeadersVisible = false;
            componentDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            tableLayoutPanel1.SetRowSpan(componentDataGridView, 2);
            componentDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            componentDataGridView.Size = new Size(669, 566);
            componentDataGridView.TabIndex = 4;
            componentDataGridView.CellMouseUp += componentDataGridView_CellMouseUp;
            componentDataGridView.SelectionChanged += componentDataGridView_SelectionChanged;
            componentDataGridView.KeyUp += componentDataGridView_KeyUp;
            // 
            // CheckColumn
            // 
            CheckColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            CheckColumn.HeaderText = "";
            CheckColumn.Name = "CheckColumn";
            CheckColumn.Width = 21;
            // 
            // ImageColumn
            // 
            ImageColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            ImageColumn.HeaderText = "";
            ImageColumn.Name = "ImageColumn";
            ImageColumn.ReadOnly = true;
            ImageColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            ImageColumn.Width = 30;
            // 
            // NameColumn
            // 
            NameColumn.HeaderText = "";
            NameColumn.Name = "NameColumn";
            NameColumn.ReadOnly = true;
            // 
            // DescriptionColumn
            // 
            DescriptionColumn.HeaderText = "";
            DescriptionColumn.Name = "DescriptionColumn";
            DescriptionColumn.ReadOnly = true;
            // 
            // LibraryStateColumn
            // 
            LibraryStateColumn.HeaderText = "";
            LibraryStateColumn.Name = "LibraryStateColumn";
            LibraryStateColumn.ReadOnly = true;
            LibraryStateColumn.Resizable = DataGridViewTriState.True;
            // 
            // ProjectStateColumn
            // 
            ProjectStateColumn.HeaderText = "";
            ProjectStateColumn.Name = "ProjectStateColumn";
            ProjectStateColumn.ReadOnly = true;
            ProjectStateColumn.Resizable = DataGridViewTriState.True;
            // 
            // _textFilterView
            // 
            _textFilterView.AutoSize = true;
            _textFilterView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _textFilterView.Dock = DockStyle.Fill;
            _textFilterView.FilterText = "";
            _textFilterView.Location = new Point(311, 1);
            _textFilterView.Margin = new Padding(1);
            _textFilterView.Name = "_textFilterView";
            _textFilterView.Size = new Size(363, 26);
            _textFilterView.TabIndex = 5;
            // 
            // toProjectNButton
            // 
            toProjectNButton.AutoSize = true;
            toProjectNButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            toProjectNButton.Dock = DockStyle.Fill;
            toProjectNButton.Image = Resources.LoadToProject_16;
            toProjectNButton.Location = new Point(5, 3);
            toProjectNButton.Margin = new Padding(5, 3, 5, 3);
            toProjectNButton.MinimumSize = new Size(145, 0);
            toProjectNButton.Name = "toProjectNButton";
            toProjectNButton.Size = new Size(145, 22);
            toProjectNButton.TabIndex = 6;
            toProjectNButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            // 
            // toLibraryNButton
            // 
            toLibraryNButton.AutoSize = true;
            toLibraryNButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            toLibraryNButton.Dock = DockStyle.Fill;
            toLibraryNButton.Image = Resources.LoadToLibrary_16;
            toLibraryNButton.Location = new Point(160, 3);
            toLibraryNButton.Margin = new Padding(5, 3, 5, 3);
            toLibraryNButton.MinimumSize = new Size(145, 0);
            toLibraryNButton.Name = "toLibraryNButton";
            toLibraryNButton.Size = new Size(145, 22);
            toLibraryNButton.TabIndex = 7;
            toLibraryNButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            // 
            // OnlineComponentManagerPage
            // 
            Controls.Add(tableLayoutPanel1);
            Controls.Add(nSplitter1);
            Controls.Add(nuiPanel1);
            Name = "OnlineComponentManagerPage";
            Size = new Size(900, 600);
            nuiPanel1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            nGroupBox1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)componentDataGridView).EndInit();
            ResumeLayout(false);
        }
    }
}
