/*
 * Shows the component library as a grid bound to the presenter's component list, with a type combo
 * box, a category filter and a text filter whose values flow through data bindings into the
 * presenter's filter properties. The buttons hand load, import, export and delete to the
 * presenter. Import and export pass the dialog as a callback, so the presenter decides when it is
 * shown. Selection changes reach the presenter as metadata selection only while the page is
 * active, as set by the IActivatedView calls. The public constructor wires presenter, header cell
 * and highlight behaviour; the protected one only builds the layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.General.Interfaces;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    public partial class ComponentManagerLibraryPage : UserControl, IActivatedView
    {
        /// <summary>
        /// Source of the grid's list, the filter properties and every library action; its
        /// old-component event is subscribed in the constructor.
        /// </summary>
        private readonly ComponentLibraryPresenter _presenter;
        private readonly DataGridViewColumnHeaderCell _customCheckBoxHeader;
        /// <summary>
        /// Draws filter-text highlights in the grid cells; it is told which column indices to
        /// search and the current filter text.
        /// </summary>
        private readonly IDataGridViewCellHighlightBehaviour _filterBehaviour;
        
        private NUIPanel nuiPanel1;
        private NSplitter nSplitter1;
        private TableLayoutPanel tableLayoutPanel2;
        private CategoryFilterView categoryFilterView;
        private NGroupBox nGroupBox1;
        private ValueBindingNComboBox typesComboBox;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel gridPanel;
        private NDataGridView componentDataGridView;
        private DataGridViewCheckBoxColumn CheckColumn;
        private DataGridViewComponentTypeColumn ImageColumn;
        private DataGridViewTextBoxColumn NameColumn;
        private DataGridViewTextBoxColumn DescriptionColumn;
        private DataGridViewTextBoxColumn ModificationDateColumn;
        private DataGridViewGifColumn ProjectStateColumn;
        private TextFilterView _textFilterView;
        private NButton loadNButton;
        private Label _emptyLabel;
        private ValueBindingNComboBox valueBindingNComboBox;
        private NButton importNButton;
        private NButton exportNButton;
        private NButton deleteNButton;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewComponentTypeColumn dataGridViewComponentTypeColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewGifColumn dataGridViewGifColumn1;
        /// <summary>
        /// Gates selection forwarding: while false, SelectionChanged outside filtering is not
        /// passed to the presenter.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Runs the designer layout and sets the page name and group caption; the public
        /// constructor chains here so every control exists before it is configured.
        /// </summary>
        protected ComponentManagerLibraryPage()
        {
            InitializeComponent();

            Name = Properties.Resources.Library;
            nGroupBox1.Text = Properties.Resources.Components;
        }

        public ComponentManagerLibraryPage(ComponentLibraryPresenter presenter,
            DataGridViewColumnHeaderCell customCheckBoxHeader, IDataGridViewCellHighlightBehaviour behaviour) : this()
        {
            // Replaces the designer's empty container before InitComponentsDataGrid, because the
            // BindingSource is created inside it and is disposed along with it by Dispose.
            components = new ContainerThatFirstClearBindings(this);
            _customCheckBoxHeader = customCheckBoxHeader;
            _presenter = presenter;

            _presenter.OldComponentFoundEvent += OnOldComponentFoundHandler;

            // Must be assigned before InitComponentsDataGrid, which registers filtering columns on
            // this behaviour.
            _filterBehaviour = behaviour;

            InitComponentsDataGrid(components);
            InitComponentsTextFilter();
            InitComponentsTypes();
            InitLoadButton();

            deleteNButton.ButtonProperties.TooltipInfo.ContentText = Properties.Resources.DeleteSelectedComponents;
            deleteNButton.ButtonProperties.TooltipInfo.CanDisplay = true;

            importNButton.ButtonProperties.TooltipInfo.ContentText = Properties.Resources.ImportToLibrary;
            importNButton.ButtonProperties.TooltipInfo.CanDisplay = true;

            exportNButton.ButtonProperties.TooltipInfo.ContentText = Properties.Resources.ExportFromLibrary;
            exportNButton.ButtonProperties.TooltipInfo.CanDisplay = true;
        }

        private void InitLoadButton()
        {
            loadNButton.Text = Properties.Resources.LoadToProject;
            // The button's Enabled state follows the presenter's IsReadyToInstalling through this
            // binding, so loading is only possible when the presenter allows it.
            Binding enableBinding = new Binding("Enabled", _presenter, "IsReadyToInstalling", false,
                DataSourceUpdateMode.OnPropertyChanged);
            loadNButton.DataBindings.Add(enableBinding);
            loadNButton.ButtonProperties.TooltipInfo.ContentText = Properties.Resources.LoadSelectedComponentsToProject;
            loadNButton.ButtonProperties.TooltipInfo.CanDisplay = true;
        }

        /// <summary>
        /// Asks whether to reformat old components. On Yes it builds a rename processor wrapping a
        /// reformat processor, both sharing one file-name service, and awaits the presenter. On No
        /// it only raises the presenter's loaded notification.
        /// </summary>
        private async void OnOldComponentFoundHandler(object sender, EventArgs args)
        {
            DialogResult result = MessageBoxEx.Show(Properties.Resources.LibraryOldComponentsFound,
                Properties.Resources.OldComponents, MessageBoxButtons.YesNo, null, this, null);

            var indexFileNameService = new IndexFileNameIfNeededService();
            var processor = new RenameComponentFileAsOldProcessor(indexFileNameService,
                new ReformatBinaryFormatComponentsProcessor(new RunProjectJsonConverter(), _presenter, indexFileNameService));

            var cancellationSource = new CancellationTokenSource();
            // Disposing the page cancels a reformat still in progress; the source is created even
            // when the answer is No.
            Disposed += (_, _) => cancellationSource.Cancel();

            if (result == DialogResult.Yes)
                await _presenter.ReformatOldComponents(processor, cancellationSource.Token);
            else _presenter.FireLoaded();
        }

        private void InitComponentsDataGrid(IContainer container)
        {
            // Built in code rather than by the designer; it fills the same panel as the grid, and
            // its z-order decides which of the two is visible.
            _emptyLabel = new Label
            {
                Dock = DockStyle.Fill, 
                TextAlign = ContentAlignment.MiddleCenter, 
                ForeColor = Color.Gray,
                Text = Properties.Resources.EmptyOfflineComponentBase
            };
            
            gridPanel.Controls.Add(_emptyLabel);
            // Starts the label behind the grid; the paint handler moves it in front when there are
            // no rows.
            gridPanel.Controls.SetChildIndex(_emptyLabel, 2);
            
            componentDataGridView.Paint += ComponentDataGridViewOnPaint;
            // Row changes may not repaint the grid, so the z-order check runs here too with null
            // paint arguments, which the handler never reads.
            componentDataGridView.RowsAdded += (_, _) => ComponentDataGridViewOnPaint(componentDataGridView, null);
            componentDataGridView.RowsRemoved += (_, _) => ComponentDataGridViewOnPaint(componentDataGridView, null);

            // Only the designer columns are shown; each binds to an item property through
            // DataPropertyName.
            this.componentDataGridView.AutoGenerateColumns = false;
            this.CheckColumn.HeaderCell = _customCheckBoxHeader;
            this.CheckColumn.HeaderText = "";
            this.CheckColumn.DataPropertyName = "IsSelected";
            this.CheckColumn.Width = 30;
            this.NameColumn.HeaderText = Properties.Resources.String170;
            this.NameColumn.DataPropertyName = "Name";
            this.NameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            // Indices follow the designer's AddRange order (check 0, image 1, name 2, description
            // 3), so the name and description columns are searched as 2 and 3.
            _filterBehaviour.AddFilteringColumnIndex(NameColumn.Index);

            this.DescriptionColumn.HeaderText = Properties.Resources.String172;
            this.DescriptionColumn.DataPropertyName = "Description";
            _filterBehaviour.AddFilteringColumnIndex(DescriptionColumn.Index);

            this.ImageColumn.DataPropertyName = "Type";
            this.ProjectStateColumn.HeaderText = Properties.Resources.Project;
            this.ProjectStateColumn.DataPropertyName = "InProjectState";
            this.ProjectStateColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.ProjectStateColumn.Width = 80;
            this.ModificationDateColumn.HeaderText = Properties.Resources.ModificationDate;
            this.ModificationDateColumn.DataPropertyName = "ModificationDateTime";

            // The list is wrapped in a BindingSource owned by the container, and the name sort is
            // applied only after the grid has its data source.
            BindingSource source = new BindingSource(container) {DataSource = _presenter.ManagerComponents};
            componentDataGridView.DataSource = source;
            componentDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            componentDataGridView.Sort(NameColumn, ListSortDirection.Ascending);

            componentDataGridView.CellPainting += ComponentDataGridView_CellPainting;
        }

        private void ComponentDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Passes the grid palette so the highlight drawing matches the grid colours.
            _filterBehaviour.OnCellPainting(e, componentDataGridView.Palette);
        }

        private void ComponentDataGridViewOnPaint(object sender, PaintEventArgs paintEventArgs)
        {
            NDataGridView dataGrid = (NDataGridView) sender;
            // An empty grid puts the label at index 0, in front, so the empty-library text shows.
            // With rows it goes back to index 2, behind the grid. This runs on every repaint and
            // whenever rows are added or removed, so it follows loading, filtering and deletes.
            gridPanel.Controls.SetChildIndex(_emptyLabel, dataGrid.Rows.Count == 0 ? 0 : 2);
        }

        private void InitComponentsTextFilter()
        {
            // Two-way binding to the presenter's text filter; the change event also sends the text
            // to the highlight behaviour so matches are redrawn.
            Binding binding = new Binding("FilterText", _presenter, "TextFilter", false,
                DataSourceUpdateMode.OnPropertyChanged);
            _textFilterView.DataBindings.Add(binding);
            _textFilterView.FilterTextChanged += TextFilterViewOnFilterTextChanged;
        }

        private void TextFilterViewOnFilterTextChanged(object sender, EventArgs e)
        {
            _filterBehaviour.UpdateText(_textFilterView.FilterText);
        }

        private void InitComponentsTypes()
        {
            var names = _presenter.ComponentNames.ToArray();

            FillComponentTypesCombobox(names);
            
            // The presenter triggers the category recalculation; the selected categories then bind
            // back to its CategoryFilters.
            _presenter.CategoriesChanging += categoryFilterView.CalculateCategories;
            var categoryFilterBinding = new Binding("SelectedCategories", _presenter, "CategoryFilters", false,
                DataSourceUpdateMode.OnPropertyChanged);
            categoryFilterView.DataBindings.Add(categoryFilterBinding);
        }

        private void FillComponentTypesCombobox(object[] values)
        {
            typesComboBox.Items.AddRange(values);
            // Selects the first type first; adding the binding afterwards loads the presenter's
            // TypeFilter into the combo box.
            typesComboBox.SelectedIndex = 0;
            var binding = new Binding("SelectedValue", _presenter, "TypeFilter", false,
                DataSourceUpdateMode.OnPropertyChanged);
            typesComboBox.DataBindings.Add(binding);
        }

        private async void loadNButton_Click(object sender, EventArgs e)
        {
            await _presenter.LoadSelectedComponentsToProject();
        }

        private void componentDataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Commits the check-box edit at once, so IsSelected reaches the bound item without
            // leaving the cell.
            if (e.ColumnIndex == CheckColumn.Index)
            {
                componentDataGridView.EndEdit();
            }
        }

        private void componentDataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            // Space is always marked handled. The value is flipped only when the current check
            // cell is in edit mode.
            if (e.KeyCode != Keys.Space)
                return;
            var cell = componentDataGridView.CurrentCell;
            if (componentDataGridView.IsCurrentCellInEditMode && cell.ColumnIndex == CheckColumn.Index)
            {
                cell.Value = !(bool) cell.Value;
            }

            e.Handled = true;
        }

        private void deleteNButton_Click(object sender, EventArgs e)
        {
            _presenter.RemoveSelectedComponents();
        }

        private void componentDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // While a filter is active the selection is cleared. ClearSelection raises this
            // handler again, and that call stops at the zero-row check, so nothing is forwarded.
            if (_presenter.IsFiltering)
            {
                if (componentDataGridView.SelectedRows.Count <= 0) return;
                componentDataGridView.ClearSelection();
                FireSelectedComponentChanged();
                return;
            }

            if (_isActive)
                FireSelectedComponentChanged();
        }

        /// <summary>
        /// MultiSelect is off, so the first selected row is the only one. Any exception while
        /// reading it is reported as a null selection.
        /// </summary>
        private void FireSelectedComponentChanged()
        {
            try
            {
                if (componentDataGridView.SelectedRows.Count == 0) return;
                _presenter.FireMetaDataSelectionChanged(componentDataGridView.SelectedRows[0].DataBoundItem, null);
            }
            catch (Exception)
            {
                _presenter.FireMetaDataSelectionChanged(null, null);
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public void OnActivatedView()
        {
            // The flag is set before the current selection is pushed, so the presenter is
            // synchronized as soon as the page becomes active.
            _isActive = true;
            FireSelectedComponentChanged();
        }

        public void OnDeactivatedView()
        {
            _isActive = false;
        }

        private async void importNButton_Click(object sender, EventArgs e)
        {
            string filter = Properties.Resources.ImportToLibraryFilter;
            using var dialog = new OpenFileDialog
            {
                Filter = filter,
                Multiselect = true,
                RestoreDirectory = true,
                Title = Properties.Resources.ImportToLibraryTitle
            };

            // The presenter calls the lambda to show the dialog; cancelling yields an empty array.
            // The using declaration keeps the dialog alive until the await completes.
            await _presenter.ImportComponents(() => dialog.ShowDialog() != DialogResult.OK ? Array.Empty<string>() : dialog.FileNames);
        }

        private async void exportNButton_Click(object sender, EventArgs e)
        {
            using var folderDialog = new FolderBrowserDialog
            {
                Description = Properties.Resources.ExportFromLibraryTitle
            };

            // Cancelling the folder dialog gives the presenter null instead of a path.
            await _presenter.ExportComponents(() => folderDialog.ShowDialog() == DialogResult.OK
                ? folderDialog.SelectedPath
                : null);
        }
    }
}
