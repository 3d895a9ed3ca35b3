/*
 * Shows the document's variables in an editable grid and lets the user add, duplicate, delete,
 * filter and save them, while duplicate names are flagged on the name cells. The constructor wraps
 * each presenter variable in a RamVariableInfoDecorator and binds them through a BindingSource to
 * the grid. Each decorator marks the document modified when it changes and rechecks names when it
 * is renamed. Named variables reach the document through AddNewVariable, from the add and
 * duplicate commands or from the new-row behavior's ItemAdding event, and every path then runs
 * ValidateVariableNames. Filtering is delegated to the presenter and works on the same source
 * list. The page mode limits editing and decides which commands are enabled.
 */
using ProgramRelayFBD.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Behaviors;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views;

public sealed class VariablesPage : UserControl, IVariablesTablePage, IFilterableView, IVariablesCommandsPage
{
    /// <summary>
    /// Supplies the document, its variables, the grid columns and widths, filtering, indexed names
    /// and the name-error check.
    /// </summary>
    private readonly VariablesPresenter _presenter;

    /// <summary>
    /// Bold copy of the control font, used by OnCellPainting for selected cells outside the first
    /// column.
    /// </summary>
    private readonly Font _fontSelected;

    /// <summary>
    /// Font and brush below are used only to draw the "not found" text on an empty grid.
    /// </summary>
    private readonly Font _defaultFont;

    /// <summary>
    /// Block font applied to first-column cells while they are painted and edited.
    /// </summary>
    private readonly Font _variableFont;

    private readonly SolidBrush _defaultBrush;

    /// <summary>
    /// Its DataSource is the SourceList of decorators, and its Current item backs
    /// SelectedVariableDecorator.
    /// </summary>
    private readonly BindingSource _sourceVariables;

    private readonly DataGridBaseBehavior _dataGridBehavior;

    private readonly IVariableReferenceService _variableReferenceService;

    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    /// <summary>
    /// Compared against CreateOnly, SelectOnly and Default to gate editing, deleting and saving.
    /// </summary>
    private readonly VariablePageMode _mode;

    /// <summary>
    /// Italic copy of the control font, handed to the presenter for the name column.
    /// </summary>
    private readonly Font _fontWaterMark;

    /// <summary>
    /// Null until SetFilter or ClearFilter runs; null and empty both count as "no filter" in the
    /// checks below.
    /// </summary>
    private string _filter;

    /// <summary>
    /// The four command instances are built once in the constructor and returned by
    /// VariablesCommands.
    /// </summary>
    private readonly NCommand _addVariableCommand;

    private readonly NCommand _duplicateVariableCommand;

    private readonly NCommand _deleteVariableCommand;

    private readonly NCommand _saveToFileCommand;

    /// <summary>
    /// Replaced in the internal constructor, and disposed together with everything added to it in
    /// Dispose.
    /// </summary>
    private IContainer components;

    private NDataGridView dataGrid;

    /// <summary>
    /// Raised by ProcessCmdKey when Return is pressed on a named row that is not being edited.
    /// </summary>
    public event EventHandler EnterPressed;

    /// <summary>
    /// Raised on a right-click over a data cell, carrying that row's variable.
    /// </summary>
    public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;

    public string Title => ProgramRelayFBD.Properties.Resources.DefaultVariables;

    /// <summary>
    /// Never returns null: a current item that is not a decorator, or one with a null or empty
    /// name, yields the shared EmptyVariableDecorator instance.
    /// </summary>
    public VariableInfoBaseDecorator SelectedVariableDecorator
    {
        get
        {
            if (_sourceVariables.Current is not VariableInfoBaseDecorator variableInfoBaseDecorator || string.IsNullOrEmpty(variableInfoBaseDecorator.InfoVariable.NameVariable))
            {
                return EmptyVariableDecorator.Instance;
            }

            return variableInfoBaseDecorator;
        }
    }

    /// <summary>
    /// Builds only the designer controls; the internal constructor chains to it before wiring the
    /// presenter and commands.
    /// </summary>
    public VariablesPage()
    {
        InitializeComponent();
    }

    internal VariablesPage(VariablesPresenter presenter, DataGridBaseBehavior dataGridBehavior, IVariableReferenceService variableReferenceService, IProjectSettingsModelRepository projectSettingsModelRepo, VariablePageMode mode = VariablePageMode.Default)
        : this()
    {
        // Set before the BindingSource is created with it, so disposing the page also disposes
        // that binding source.
        components = new ContainerThatFirstClearBindings(this);
        this._presenter = presenter;
        this._dataGridBehavior = dataGridBehavior;
        this._variableReferenceService = variableReferenceService;
        this._projectSettingsModelRepo = projectSettingsModelRepo;
        this._mode = mode;
        _fontSelected = new Font(Font, FontStyle.Bold);
        _defaultFont = new Font("Microsoft Sans Serif", 8.25f);
        _variableFont = new Font(ElementBlock.FontName, Font.Size, FontStyle.Regular);
        _defaultBrush = new SolidBrush(SystemColors.ActiveCaptionText);
        _fontWaterMark = new Font(Font, FontStyle.Italic);
        DrawingDocument document = presenter.Document;
        // Each existing variable gets the same wiring as one made by CreateVariableDecorator: any
        // change marks the document modified, and a rename reruns the duplicate-name check.
        SourceList<RamVariableInfoDecorator> sourceList = new SourceList<RamVariableInfoDecorator>(_presenter.PagesVariables.Select(delegate(VariableInfo item)
        {
            RamVariableInfoDecorator ramVariableInfoDecorator = new RamVariableInfoDecorator(item, dataGrid, _variableReferenceService);
            ramVariableInfoDecorator.Modified += delegate
            {
                document.IsModified = true;
            };
            ramVariableInfoDecorator.NameVariableChanged += OnDecoratorNameVariableChanged;
            return ramVariableInfoDecorator;
        }));
        // Runs the behavior's filter with no filter text before the list is bound to the grid.
        dataGridBehavior.Filter(sourceList, null);
        _sourceVariables = new BindingSource(components)
        {
            DataSource = sourceList
        };
        dataGrid.DataSource = _sourceVariables;
        dataGrid.DataError += dataGrid_DataError;
        dataGrid.CellBeginEdit += dataGrid_CellBeginEdit;
        dataGrid.MouseUp += OnDataGridMouseUp;
        dataGrid.Sorted += OnDataGridSorted;
        // Generic column setup runs first, and OnLoad later swaps in the name and type columns.
        _presenter.InitiliazeDataGrid<RamVariableInfoDecorator>(dataGrid);
        // This controller is used only by the delete command built below.
        DocumentVariablesController variableController = new DocumentVariablesController(document.ManagerInfoVariables, _projectSettingsModelRepo);
        _addVariableCommand = ManagerVariablesCommandFactory.GetAddCommand(CreateNewVariable);
        _duplicateVariableCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
        _deleteVariableCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, variableController, _variableReferenceService);
        _saveToFileCommand = ManagerVariablesCommandFactory.GetSaveToFileCommand(_presenter.SaveVariablesToFile);
        base.Load += OnLoad;
        // Frees the fonts, the brush and three of the commands when the control is disposed.
        base.Disposed += delegate
        {
            _fontSelected.Dispose();
            _fontWaterMark.Dispose();
            _defaultFont.Dispose();
            _defaultBrush.Dispose();
            _addVariableCommand.Dispose();
            _duplicateVariableCommand.Dispose();
            _deleteVariableCommand.Dispose();
        };
        // Unfiltered input in a NameVariable cell creates an unnamed variable. While a filter is
        // active, no variable is created. SelectOnly mode switches the behavior to selection only.
        AddNewRowBehavior addNewRowBehavior = new AddNewRowBehavior(this, dataGrid, (DataGridViewCell cell) => string.Equals(cell.OwningColumn.Name, "NameVariable", StringComparison.Ordinal), delegate
        {
            if (string.IsNullOrEmpty(Filter))
            {
                CreateVariable(document);
            }
        })
        {
            IsSelectedModeOnly = (mode == VariablePageMode.SelectOnly)
        };
        addNewRowBehavior.Optimize();
        // When the behavior adds a row, its variable is registered with the document.
        addNewRowBehavior.ItemAdding += OnAddNewRowBehaviorItemAdding;
        // Column widths are set on the first resize, and every resize repaints so the centered
        // empty-grid text moves with the grid.
        dataGrid.Resize += OnFirstResizeInitColumnsWidth;
        dataGrid.Resize += DataGridOnResize;
        dataGrid.Paint += DataGridOnPaint;
    }

    /// <summary>
    /// Unsubscribes itself before doing any work, so the presenter sets the widths only once.
    /// </summary>
    private void OnFirstResizeInitColumnsWidth(object sender, EventArgs e)
    {
        dataGrid.Resize -= OnFirstResizeInitColumnsWidth;
        _presenter.SetColumnsWidth(dataGrid);
    }

    /// <summary>
    /// The type comes from the behavior and the name is optional. Only a named variable is passed
    /// to AddNewVariable here and made current.
    /// </summary>
    private void CreateVariable(DrawingDocument document, string name = null)
    {
        BaseVariableInfo baseVariableInfo = new VariableInfo(_dataGridBehavior.GetPreferVariableType())
        {
            OwnerUniqueId = _presenter.Document.UniqueId,
            NameVariable = name
        };
        RamVariableInfoDecorator ramVariableInfoDecorator = CreateVariableDecorator(document, baseVariableInfo);
        // With no filter and a name, the item goes in at Count-1: 5 items puts it at index 4,
        // while 1 or 0 items puts it at index 0. Otherwise it is appended.
        if (string.IsNullOrWhiteSpace(_filter) && !string.IsNullOrWhiteSpace(name))
        {
            _sourceVariables.Insert((_sourceVariables.Count - 1 > 0) ? (_sourceVariables.Count - 1) : 0, ramVariableInfoDecorator);
        }
        else
        {
            _sourceVariables.Add(ramVariableInfoDecorator);
        }
        if (!string.IsNullOrWhiteSpace(name))
        {
            AddNewVariable(ramVariableInfoDecorator.InfoVariable);
        }
        if (ramVariableInfoDecorator.NameVariable != null)
        {
            // Moves the grid selection onto the new row and takes focus back to the page.
            _sourceVariables.Position = _sourceVariables.IndexOf(ramVariableInfoDecorator);
            base.Focus();
        }
    }

    /// <summary>
    /// The name is assigned after the handlers are attached, so any change notification from that
    /// assignment reaches them.
    /// </summary>
    private RamVariableInfoDecorator CreateVariableDecorator(DrawingDocument document, BaseVariableInfo variableInfo)
    {
        RamVariableInfoDecorator ramVariableInfoDecorator = new RamVariableInfoDecorator(variableInfo, dataGrid, _variableReferenceService);
        ramVariableInfoDecorator.Modified += delegate
        {
            document.IsModified = true;
        };
        ramVariableInfoDecorator.NameVariableChanged += OnDecoratorNameVariableChanged;
        ramVariableInfoDecorator.NameVariable = variableInfo.NameVariable;
        return ramVariableInfoDecorator;
    }

    /// <summary>
    /// Sorting moves the rows, so the error texts set per row are recomputed.
    /// </summary>
    private void OnDataGridSorted(object sender, EventArgs eventArgs)
    {
        ValidateVariableNames();
    }

    private void DataGridOnResize(object sender, EventArgs eventArgs)
    {
        dataGrid.Invalidate();
    }

    /// <summary>
    /// With no rows, draws the "not found" text centered on half the width. The y is midway between
    /// header and bottom: a height of 378 and a header of 23 give 200.
    /// </summary>
    private void DataGridOnPaint(object sender, PaintEventArgs e)
    {
        if (dataGrid.RowCount <= 0)
        {
            e.Graphics.DrawString(ProgramRelayFBD.Properties.Resources.VariableSearchNotFound, _defaultFont, _defaultBrush, new Point(dataGrid.Width / 2, (dataGrid.Height + dataGrid.ColumnHeadersHeight) / 2), new StringFormat
            {
                Alignment = StringAlignment.Center
            });
        }
    }

    /// <summary>
    /// Only the right button matters, and the menu is not raised if a pending edit cannot be ended.
    /// </summary>
    private void OnDataGridMouseUp(object o, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Right)
        {
            return;
        }

        if (dataGrid.IsCurrentCellInEditMode && !dataGrid.EndEdit())
        {
            return;
        }
        else if (ContextMenuShow != null)
        {
            DataGridView.HitTestInfo hitTestInfo = dataGrid.HitTest(e.X, e.Y);
            // Hits on headers or on empty space return -1, so no menu is shown for them.
            if (hitTestInfo.ColumnIndex != -1 && hitTestInfo.RowIndex != -1)
            {
                DataGridViewCell dataGridViewCell = dataGrid.Rows[hitTestInfo.RowIndex].Cells[hitTestInfo.ColumnIndex];
                // The cell is made current and the grid refreshed before the event, so
                // SelectedVariableDecorator matches the clicked row when handlers read it.
                dataGrid.CurrentCell = dataGridViewCell;
                dataGrid.Refresh();
                ActionEventArgs<IVariableDescriptor> actionEventArgs = new ActionEventArgs<IVariableDescriptor>(((RamVariableInfoDecorator)dataGrid.Rows[hitTestInfo.RowIndex].DataBoundItem).InfoVariable);
                ContextMenuShow(this, actionEventArgs);
            }
        }
    }

    private void OnAddNewRowBehaviorItemAdding(object sender, object variableDecorator)
    {
        AddNewVariable(((VariableInfoBaseDecorator)variableDecorator).InfoVariable);
    }

    /// <summary>
    /// Adds the variable to the document, marks the document modified and rechecks all names.
    /// </summary>
    private void AddNewVariable(BaseVariableInfo variable)
    {
        DrawingDocument document = _presenter.Document;
        document.AddVariableDescriptor(variable);
        document.IsModified = true;
        ValidateVariableNames();
    }

    private void OnDecoratorNameVariableChanged(object o, EventArgs eventArgs)
    {
        ValidateVariableNames();
    }

    private void OnLoad(object sender, EventArgs eventArgs)
    {
        dataGrid.Columns.Remove("NameVariable");
        dataGrid.Columns.Insert(0, _presenter.GetNameVariableColumn(_fontWaterMark));
        dataGrid.Columns.Remove("TypeVariable");
        dataGrid.Columns.Insert(1, _presenter.GetTypeVariableColumn());
        DataGridViewColumn dataGridViewColumn = dataGrid.Columns["IsRetain"];
        // A visible IsRetain column is made unsortable and commits on click. The current cell is
        // then moved to the first cell of the current row.
        if (dataGridViewColumn != null && dataGridViewColumn.Visible)
        {
            dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGrid.CellContentClick += OnCellContentClick;
            DataGridViewRow currentRow = dataGrid.CurrentRow;
            dataGrid.CurrentCell = currentRow?.Cells[0];
        }
        // Scrolls to the current row, or to the top when there is none.
        dataGrid.FirstDisplayedScrollingRowIndex = dataGrid.CurrentRow?.Index ?? 0;
        ValidateVariableNames();
    }

    /// <summary>
    /// Commits an IsRetain checkbox value on the click itself, instead of when the cell is left.
    /// </summary>
    private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        if (e.ColumnIndex == dataGrid.Columns["IsRetain"].Index)
        {
            dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
    }

    private void dataGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
        DataGridViewCell dataGridViewCell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
        // The behavior decides whether the cell may be edited; a false result cancels the edit.
        e.Cancel = !_dataGridBehavior.OnCellBeginEdit(dataGridViewCell);
        if (e.ColumnIndex == 0)
        {
            dataGridViewCell.Style.Font = _variableFont;
        }
    }

    /// <summary>
    /// Shows the innermost exception's message for any binding or formatting error.
    /// </summary>
    private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
        MessageBoxEx.Show(e.Exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this, null);
    }

    private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        try
        {
            DataGridViewCell dataGridViewCell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            // First-column cells always use the block font; other cells turn bold when selected.
            // Both cases then defer to the behavior.
            if (e.ColumnIndex == 0)
            {
                e.CellStyle.Font = _variableFont;
                _dataGridBehavior.OnCellPainting(dataGridViewCell, e.CellStyle, dataGrid.Palette);
            }
            else
            {
                if (dataGridViewCell.Selected)
                {
                    e.CellStyle.Font = _fontSelected;
                }
                _dataGridBehavior.OnCellPainting(dataGridViewCell, e.CellStyle, dataGrid.Palette);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Selects the row whose variable equals the argument. If there is none, it selects the first
    /// item with a null name, and FindIndex gives -1 when that is also missing.
    /// </summary>
    public void SetCurrentVariable(BaseVariableInfo variableInfo)
    {
        List<VariableInfoBaseDecorator> list = _sourceVariables.Cast<VariableInfoBaseDecorator>().ToList();
        int index = list.FindIndex((VariableInfoBaseDecorator item) => object.Equals(item.InfoVariable, variableInfo));
        _sourceVariables.Position = ((index < 0) ? list.FindIndex((VariableInfoBaseDecorator item) => item.InfoVariable.NameVariable == null) : index);
    }

    public bool ContainsVariable(Guid variableInfoUId)
    {
        // An empty Guid never matches. Otherwise the UniqueId is compared against every item in
        // the binding source.
        if (variableInfoUId == default(Guid))
        {
            return false;
        }

        return _sourceVariables.Cast<VariableInfoBaseDecorator>().Select((VariableInfoBaseDecorator item) => item.InfoVariable).Any((BaseVariableInfo item) => object.Equals(item.UniqueId, variableInfoUId));
    }

    /// <summary>
    /// Builds new command objects on each call. The references command is bound to the variable
    /// selected at that moment. In CreateOnly mode the references command gets allowEdit false and
    /// delete is disabled, while duplicate stays enabled.
    /// </summary>
    public NCommand[] GetContextMenuCommands()
    {
        bool allowEdit = _mode != VariablePageMode.CreateOnly;
        DocumentVariablesController variableController = new DocumentVariablesController(_presenter.Document.ManagerInfoVariables, _projectSettingsModelRepo);
        NCommand variableReferencesCommand = ManagerVariablesCommandFactory.GetVariableReferencesCommand(SelectedVariableDecorator.InfoVariable, ParentForm, _variableReferenceService, allowEdit);
        NCommand duplicateCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
        NCommand deleteCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, variableController, _variableReferenceService);
        deleteCommand.Enabled = allowEdit;
        return new NCommand[3] { variableReferencesCommand, duplicateCommand, deleteCommand };
    }

    public string GetTitleOwnerWindow()
    {
        // Any mode other than the one with value zero gets the alternate window title.
        if (_mode != 0)
        {
            return ProgramRelayFBD.Properties.Resources.String565;
        }

        return ProgramRelayFBD.Properties.Resources.String548;
    }

    public string GetTabTitle()
    {
        return ProgramRelayFBD.Properties.Resources.DefaultVariables;
    }

    /// <summary>
    /// Ends any pending edit and always allows the page to close.
    /// </summary>
    public bool OnClosing()
    {
        dataGrid.EndEdit();
        return true;
    }

    /// <summary>
    /// Commits the edited cell value and always reports success.
    /// </summary>
    public bool OnOk()
    {
        dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        return true;
    }

    public void OnActivated()
    {
        ValidateVariableNames();
    }

    public bool IsErrorsExists()
    {
        return false;
    }

    public DataGridView GetDataGrid()
    {
        return dataGrid;
    }

    /// <summary>
    /// The presenter builds the page config from the grid under the key "VariablesPage".
    /// </summary>
    public VariablesPageConfig GetCurrentPageConfig()
    {
        return _presenter.CreateCurrentPageConfig(dataGrid, "VariablesPage");
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // Return on a named, non-editing row is consumed and raises EnterPressed. The cast assumes
        // Current is a RamVariableInfoDecorator.
        if (keyData == Keys.Return && dataGrid.CurrentRow != null && !string.IsNullOrEmpty(((RamVariableInfoDecorator)_sourceVariables.Current).NameVariable) && !dataGrid.IsCurrentCellInEditMode)
        {
            this.EnterPressed?.Invoke(this, new EventArgs());
            return true;
        }
        // Space starts editing the current cell without selecting its text.
        if (keyData == Keys.Space && dataGrid.CurrentCell != null && !dataGrid.CurrentCell.IsInEditMode)
        {
            return dataGrid.BeginEdit(selectAll: false);
        }
        // While a cell is being edited, Delete is passed on with the delete command disabled. The
        // finally block sets it back to enabled, which was its state on entry, even if base
        // processing throws.
        if (keyData == Keys.Delete && dataGrid.IsCurrentCellInEditMode && _deleteVariableCommand.Enabled)
        {
            try
            {
                _deleteVariableCommand.Enabled = false;
                return base.ProcessCmdKey(ref msg, keyData);
            }
            finally
            {
                _deleteVariableCommand.Enabled = true;
            }
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// The presenter gets all grid rows, the duplicate-name message and the uniqueness service, and
    /// sets the name cells' error text.
    /// </summary>
    private void ValidateVariableNames()
    {
        _presenter.SetVariableNameCellErrorText(dataGrid.Rows.Cast<DataGridViewRow>(), ProgramRelayFBD.Properties.Resources.NameVariableIsAlreadyUsed, NameVariableUniquenessService.Instance);
    }

    /// <summary>
    /// Each item's filtration properties are reset before the presenter applies the new text.
    /// Selection is cleared when the list is not empty.
    /// </summary>
    private void OnFilterTextChanged()
    {
        try
        {
            SourceList<RamVariableInfoDecorator> sourceList = (SourceList<RamVariableInfoDecorator>)_sourceVariables.DataSource;
            foreach (RamVariableInfoDecorator item in sourceList)
            {
                item.ClearFiltrationProperties();
            }
            _presenter.FilteredVariablesByString(_dataGridBehavior, sourceList, _filter);
            if (sourceList.Any())
            {
                dataGrid.ClearSelection();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The filter text, if any, seeds the name; otherwise the default name does. The presenter then
    /// picks the next indexed name from it.
    /// </summary>
    private void CreateNewVariable()
    {
        string text = (string.IsNullOrEmpty(_filter) ? ProgramRelayFBD.Properties.Resources.VariableDefaultName : _filter);
        CreateVariable(_presenter.Document, _presenter.GetNextIndexedVariableName(text));
    }

    /// <summary>
    /// The clone gets a new id and an indexed name based on the source name, or on "" when that is
    /// null. It is registered before its decorator is inserted just below the current row.
    /// </summary>
    private void DuplicateVariable()
    {
        BaseVariableInfo baseVariableInfo = SelectedVariableDecorator.InfoVariable.CloneWithNewId();
        baseVariableInfo.NameVariable = _presenter.GetNextIndexedVariableName(baseVariableInfo.NameVariable ?? "");
        AddNewVariable(baseVariableInfo);
        RamVariableInfoDecorator value = CreateVariableDecorator(_presenter.Document, baseVariableInfo);
        _sourceVariables.Insert(_sourceVariables.Position + 1, value);
    }

    public string Filter => _filter;

    public void SetFilter(string filter)
    {
        _filter = filter;
        OnFilterTextChanged();
    }

    /// <summary>
    /// Resets the filter to empty, reapplies filtering and rechecks names over the full list.
    /// </summary>
    public void ClearFilter()
    {
        _filter = string.Empty;
        OnFilterTextChanged();
        ValidateVariableNames();
    }

    /// <summary>
    /// Returns a new list on each access, holding the same four command instances.
    /// </summary>
    public IEnumerable<NCommand> VariablesCommands => new List<NCommand>(4) { _addVariableCommand, _duplicateVariableCommand, _deleteVariableCommand, _saveToFileCommand };

    /// <summary>
    /// Only the delete, duplicate and save commands are touched. Delete and duplicate need a
    /// selected row with a non-empty variable, and delete is also refused in CreateOnly mode. Save
    /// needs Default mode, no filter and at least one item with a non-null name.
    /// </summary>
    public void UpdateCommandsStatus(CommandCollection collection)
    {
        foreach (NCommand item in collection)
        {
            if (item.Equals(_deleteVariableCommand))
            {
                item.Enabled = _mode != VariablePageMode.CreateOnly && dataGrid.SelectedRows.Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
            }
            else if (item.Equals(_duplicateVariableCommand))
            {
                item.Enabled = dataGrid.SelectedRows.Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
            }
            else if (item.Equals(_saveToFileCommand))
            {
                item.Enabled = _mode == VariablePageMode.Default && string.IsNullOrEmpty(Filter) && _sourceVariables.List.OfType<VariableInfoBaseDecorator>().Where((VariableInfoBaseDecorator v) => v.InfoVariable.NameVariable != null)
                    .Any();
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Also disposes the binding source, because it was created inside components.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets up a docked, single-selection, full-row grid with user row deletion and clipboard copy
    /// turned off. CellPainting is wired here, so it is attached for both constructors.
    /// </summary>
    private void InitializeComponent()
    {
        DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
        DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
        DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
        dataGrid = new NDataGridView();
        ((ISupportInitialize)dataGrid).BeginInit();
        SuspendLayout();
        dataGrid.AllowUserToDeleteRows = false;
        dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
        dataGrid.BackgroundColor = Color.FromArgb(225, 225, 225);
        dataGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
        columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        columnHeadersStyle.BackColor = SystemColors.Control;
        columnHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        columnHeadersStyle.ForeColor = SystemColors.WindowText;
        columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
        columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
        columnHeadersStyle.WrapMode = DataGridViewTriState.True;
        dataGrid.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
        dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGrid.Dock = DockStyle.Fill;
        dataGrid.GridColor = Color.FromArgb(180, 180, 180);
        dataGrid.Location = new Point(0, 0);
        dataGrid.MultiSelect = false;
        dataGrid.Name = "dataGrid";
        rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        rowHeadersStyle.BackColor = SystemColors.Control;
        rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        rowHeadersStyle.ForeColor = SystemColors.WindowText;
        rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
        rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
        rowHeadersStyle.WrapMode = DataGridViewTriState.True;
        dataGrid.RowHeadersDefaultCellStyle = rowHeadersStyle;
        dataGrid.RowHeadersVisible = false;
        rowsStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        dataGrid.RowsDefaultCellStyle = rowsStyle;
        dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dataGrid.Size = new Size(695, 378);
        dataGrid.TabIndex = 0;
        dataGrid.CellPainting += OnCellPainting;
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(dataGrid);
        Name = "VariablesPage";
        Size = new Size(695, 378);
        ((ISupportInitialize)dataGrid).EndInit();
        ResumeLayout(false);
    }
}
