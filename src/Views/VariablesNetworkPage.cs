/*
 * Shows a device's network variables in an editable grid that is bound through a BindingSource to
 * decorators supplied by the presenter. Each decorator's events are wired so that register and bit
 * edits pass a validator chain before they are applied, and so that applied changes make the
 * presenter revalidate names and addresses. Adding, duplicating, deleting and saving go through
 * commands, and filtering resets the decorators' filtration state before the presenter filters
 * them. The parameterless constructor builds the grid and fonts, the internal constructor binds
 * the data, and OnLoad then replaces the name and type columns, drops columns hidden for the
 * device and validates the whole table.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Behaviors;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.Validators;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Attributes;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using VariablesNetworkPresenter = ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.VariablesNetworkPresenter;

namespace ProgramRelayFBD.Views;

public sealed class VariablesNetworkPage : UserControl, IVariablesTablePage, IFilterableView, IVariablesCommandsPage
{
    /// <summary>
    /// OnLoad inserts the name and type columns at these positions, and the painting and edit-begin
    /// handlers use the name index to style the name cell.
    /// </summary>
    private const int VariableNameColumnIndex = 0;
    private const int VariableTypeColumnIndex = 1;

    private readonly VariablesNetworkPresenter _presenter;
    private readonly IVariableReferenceService _variableReferenceService;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly Font _fontSelected;
    private readonly Font _variableFont;

    private readonly BindingSource _sourceVariables;
    private readonly NetworkDataGridBaseBehavior _dataGridBehavior;
    private readonly VariablePageMode _mode;
    private readonly BaseValidator<IRs485VariableInfo> _validatorChain;
    private readonly Font _fontWaterMark;
    /// <summary>
    /// Set by the register and bit changing handlers when the validator rejects a value. OnOk reads
    /// and clears it, so one rejection refuses exactly one OK.
    /// </summary>
    private bool _incorrectInput;
    private readonly NCommand _addVariableCommand;
    private readonly NCommand _duplicateVariableCommand;
    private readonly NCommand _deleteVariableCommand;
    private readonly NCommand _saveToFileCommand;

    private IContainer components;
    private NDataGridView dataGrid;

    public event EventHandler? EnterPressed;
    public event EventHandler<ActionEventArgs<IVariableDescriptor>>? ContextMenuShow;
    public string Title => _presenter.PageTitle;

    /// <summary>
    /// Falls back to EmptyVariableDecorator.Instance when nothing is current or the current name is
    /// null or empty, so callers can read InfoVariable without a null check.
    /// </summary>
    public VariableInfoBaseDecorator SelectedVariableDecorator
    {
        get
        {
            var sourceVariablesCurrent = (VariableInfoBaseDecorator)_sourceVariables.Current;
            return string.IsNullOrEmpty(sourceVariablesCurrent?.InfoVariable.NameVariable) ? EmptyVariableDecorator.Instance : sourceVariablesCurrent;
        }
    }

    public VariablesNetworkPage()
    {
        // The container is created before InitializeComponent so that the BindingSource built in
        // the other constructor can register with it and be disposed in Dispose.
        components = new ContainerThatFirstClearBindings(this);

        InitializeComponent();

        _fontSelected = new Font(Font, FontStyle.Bold);
        _variableFont = new Font(ElementBlock.FontName, Font.Size, FontStyle.Regular);
        _fontWaterMark = new Font(Font, FontStyle.Italic);

        Load += OnLoad;
        Disposed += (_, _) =>
        {
            _fontSelected.Dispose();
            _variableFont.Dispose();
            _fontWaterMark.Dispose();
            _addVariableCommand.Dispose();
            _duplicateVariableCommand.Dispose();
            _deleteVariableCommand.Dispose();
        };
    }

    /// <summary>
    /// The order matters: decorators are wired and passed through the behavior's Filter before they
    /// are bound, the presenter sets up the grid, and the validator chain is built before the
    /// add-row behavior and the commands that use it.
    /// </summary>
    internal VariablesNetworkPage(VariablesNetworkPresenter presenter, NetworkDataGridBaseBehavior dataGridBehavior, IVariableReferenceService variableReferenceService, IProjectSettingsModelRepository projectSettingsModelRepo,
        VariablePageMode mode = VariablePageMode.Default)
        : this()
    {
        _presenter = presenter;
        _variableReferenceService = variableReferenceService;
        _projectSettingsModelRepo = projectSettingsModelRepo;
        _dataGridBehavior = dataGridBehavior ?? throw new ArgumentNullException(nameof(dataGridBehavior));
        _mode = mode;

        var deviceDescription = _presenter.Document.DeviceDescription;

        // Every decorator gets its handlers before binding, so edits made in the grid reach
        // validation and set the document's modified flag.
        var sourceDecorators = _presenter.GetSourceDecorators(_variableReferenceService, this);
        foreach (var networkVariableDecorator in sourceDecorators)
        {
            AttachToEvents(networkVariableDecorator);
        }

        dataGridBehavior.Filter(sourceDecorators);
        _sourceVariables = new BindingSource(components) { DataSource = sourceDecorators };

        dataGrid.DataSource = _sourceVariables;

        // The Comment column may be missing, so left alignment is applied only when it exists.
        var commentColumn = dataGrid.Columns["Comment"];
        if (commentColumn != null)
        {
            commentColumn.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
        }

        _presenter.InitiliazeDataGrid<NetworkVariableDecorator>(dataGrid);

        dataGrid.DataError += OnDataGridDataError;
        dataGrid.MouseUp += DataGridOnMouseUp;
        dataGrid.Sorted += OnDataGridSorted;

        var storageDescriptions = deviceDescription.Architecture.GetNetworkDescriptions();
        // The nested constructors form the chain: register ranges come from the device's network
        // storage descriptions, and the innermost address validator receives null as its next
        // link.
        _validatorChain = new ModbusRegisterRangeValidator(storageDescriptions.GetModbusRegisterRanges(),
            new NetworkVariableBitValidator(
                new NetworkVariableAddressValidator(null)));

        // The behavior reacts only to cells in the column named NameVariable, compared ordinally.
        // Its callback creates an unnamed variable only when no filter is set, and it swallows
        // ModbusRegisterOutOfRangeException so that a full register range silently skips the new
        // row.
        var addNewRowBehavior = new AddNewRowBehavior(this, dataGrid, cell => string.Equals(cell.OwningColumn.Name, "NameVariable", StringComparison.Ordinal), () =>
        {
            if (!string.IsNullOrEmpty(Filter))
            {
                return;
            }

            try
            {
                CreateVariable();
            }
            catch (ModbusRegisterOutOfRangeException)
            {
            }
        })
        {
            IsSelectedModeOnly = _mode == VariablePageMode.SelectOnly,
        };

        addNewRowBehavior.Optimize();
        // Items added by the behavior are registered with the presenter and validated against the
        // current rows.
        addNewRowBehavior.ItemAdding += (_, variableDecorator) =>
                                        {
                                            _presenter.AddVariable(((NetworkVariableDecorator)variableDecorator).InfoVariable, dataGrid.Rows, _validatorChain);
                                        };

        // These command instances are exposed by VariablesCommands, and UpdateCommandsStatus
        // identifies them by equality.
        _addVariableCommand = ManagerVariablesCommandFactory.GetAddCommand(AddNewVariable);
        _duplicateVariableCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
        _deleteVariableCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, _presenter.VariablesController, _variableReferenceService);
        _saveToFileCommand = ManagerVariablesCommandFactory.GetSaveToFileCommand(_presenter.SaveVariablesToFile);

        dataGrid.RowsRemoved += DataGridRowsRemoved;

        dataGrid.Resize += DataGridOnResize;
        // This one-shot handler sets the initial column widths.
        dataGrid.Resize += OnFirstResizeInitColumnsWidth;
        dataGrid.Paint += DataGridOnPaint;
        // Publishes the selected variable's UniqueId through deferred creation and skips the event
        // when there is no current item.
        _sourceVariables.CurrentChanged += (_, _) => { if (_sourceVariables.Current != null) { DomainEvents.RaiseWithDeferredCreation(() => new NetworkVariableSelectedEvent(((VariableInfoBaseDecorator)_sourceVariables.Current).InfoVariable.UniqueId)); } };
    }

    /// <summary>
    /// Handles right clicks only. A pending edit must commit first; if EndEdit fails, no menu is
    /// shown and the editor keeps the invalid value.
    /// </summary>
    private void DataGridOnMouseUp(object o, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Right)
        {
            return;
        }
        if (dataGrid.IsCurrentCellInEditMode && !dataGrid.EndEdit())
        {
            return;
        }

        // The handler is copied into a local so that the null check and the invocation use the
        // same delegate list.
        var contextMenuShow = ContextMenuShow;
        if (contextMenuShow == null)
        {
            return;
        }

        var hitTestInfo = dataGrid.HitTest(e.X, e.Y);
        // A hit test on headers or on empty grid area gives -1, and those clicks are ignored.
        if (hitTestInfo.ColumnIndex == -1 || hitTestInfo.RowIndex == -1)
        {
            return;
        }

        var dataGridViewCell = dataGrid.Rows[hitTestInfo.RowIndex].Cells[hitTestInfo.ColumnIndex];
        // The clicked cell becomes current and the grid is refreshed so that the selection is
        // visible before the menu opens.
        dataGrid.CurrentCell = dataGridViewCell;
        dataGrid.Refresh();

        var actionEventArgs = new ActionEventArgs<IVariableDescriptor>(((VariableInfoBaseDecorator)dataGrid.Rows[hitTestInfo.RowIndex].DataBoundItem).InfoVariable);
        contextMenuShow(this, actionEventArgs);
    }

    private void OnFirstResizeInitColumnsWidth(object? sender, EventArgs e)
    {
        // The handler unsubscribes itself first, so later resizes do not reset widths the user has
        // changed.
        dataGrid.Resize -= OnFirstResizeInitColumnsWidth;

        _presenter.SetColumnsWidth(dataGrid);
    }

    /// <summary>
    /// Callers pass a null name from the add-row path and a generated name from AddNewVariable.
    /// With no filter and a name, the item goes before the last entry: with Count 5 it is inserted
    /// at 4, and with Count 0 or 1 it is inserted at 0. Otherwise it is appended.
    /// </summary>
    private void CreateVariable(string? name = null)
    {
        var offsetAddress = _dataGridBehavior.GetPreferVariableType();

        var newVariable = _presenter.CreateVariable(name, offsetAddress, _dataGridBehavior.Storages);

        var newItem = new NetworkVariableDecorator(newVariable, _variableReferenceService, this);

        AttachToEvents(newItem);

        // Only named variables are registered and validated here. Items created by the add-row
        // behavior are registered by the ItemAdding handler.
        if (!string.IsNullOrWhiteSpace(name))
        {
            _presenter.AddVariable(newVariable, dataGrid.Rows, _validatorChain);
        }

        if (string.IsNullOrWhiteSpace(_filter) && !string.IsNullOrWhiteSpace(name))
        {
            _sourceVariables.Insert(_sourceVariables.Count - 1 > 0 ? _sourceVariables.Count - 1 : 0, newItem);

            // After the insert, the last entry is the trailing one. If its name is blank and a
            // free Modbus address exists for the new variable's type, that address is written into
            // it.
            var lastItem = (NetworkVariableDecorator)_sourceVariables[_sourceVariables.Count - 1];

            if (string.IsNullOrWhiteSpace(lastItem.NameVariable) && _presenter.GetFreeModbusAddress(_dataGridBehavior.Storages, newVariable.TypeVariable, out var freeAddress, out _))
            {
                lastItem.AddressRegisterString = freeAddress.ToString();
            }
        }
        else
        {
            _sourceVariables.Add(newItem);
        }

        dataGrid.FirstDisplayedScrollingRowIndex = dataGrid.RowCount - 1;

        // A named item becomes the current position and the page takes focus.
        if (newItem.NameVariable != null)
        {
            _sourceVariables.Position = _sourceVariables.IndexOf(newItem);
            Focus();
        }
    }

    /// <summary>
    /// Decorators from the constructor, CreateVariable and DuplicateVariable all pass through here.
    /// After that, any modification sets the document's IsModified, register and bit changes are
    /// validated before they apply, and applied changes re-mark addresses or names.
    /// </summary>
    private void AttachToEvents(NetworkVariableDecorator decorator)
    {
        decorator.Modified += (_, _) =>
        {
            _presenter.Document.IsModified = true;
        };
        decorator.BitChanging += OnBitChanging;
        decorator.BitChanged += OnDecoratorParamsChanged;
        decorator.RegisterChanging += OnRegisterChanging;
        decorator.RegisterChanged += OnDecoratorParamsChanged;
        decorator.TypeChanged += OnDecoratorParamsChanged;
        decorator.NameVariableChanged += OnDecoratorNameVariableChanged;
    }

    /// <summary>
    /// Reads DeviceBrowsableAttribute from the decorator property the column binds to and returns
    /// true if any of those attributes hides it for this device. A column whose DataPropertyName
    /// matches no property throws InvalidOperationException.
    /// </summary>
    private static bool IsNotBrowsableColumn(DataGridViewColumn column, DeviceDescription deviceDescription)
    {
        var attributes = (typeof(NetworkVariableDecorator).GetProperty(column.DataPropertyName) ?? throw new InvalidOperationException()).GetCustomAttributes<DeviceBrowsableAttribute>();

        return attributes.Any(item => !item.IsBrowsable(deviceDescription));
    }
    
    private void DataGridRowsRemoved(object? sender, DataGridViewRowsRemovedEventArgs? e)
    {
        // Removing rows revalidates the whole table with the chain, not only the removed entries.
        _presenter.ValidateVariableTable(dataGrid.Rows, _validatorChain);
    }

    private void OnDataGridSorted(object o, EventArgs eventArgs)
    {
        _presenter.ValidateVariableNames(dataGrid.Rows);
    }

    private void DataGridOnResize(object? sender, EventArgs eventArgs)
    {
        dataGrid.Invalidate();
    }

    /// <summary>
    /// Draws only when the grid has no rows. The text is centred horizontally, and vertically over
    /// the grid height plus the header height. For example, width 562, height 352 and header height
    /// 23 give the point (281, 187).
    /// </summary>
    private void DataGridOnPaint(object? sender, PaintEventArgs e)
    {
        if (dataGrid.RowCount > 0)
        {
            return;
        }

        var g = e.Graphics;
        using var font = new Font("Microsoft Sans Serif", 8.25f);
        using var brush = new SolidBrush(SystemColors.ActiveCaptionText);

        g.DrawString(ProgramRelayFBD.Properties.Resources.VariableSearchNotFound, font, brush, new Point(dataGrid.Width / 2, (dataGrid.Height + dataGrid.ColumnHeadersHeight) / 2), new StringFormat
        {
            Alignment = StringAlignment.Center,
        });
    }

    private void OnDecoratorNameVariableChanged(object? o, EventArgs eventArgs)
    {
        _presenter.ValidateVariableNames(dataGrid.Rows);
    }

    /// <summary>
    /// The proposed register value is checked against the variable model with the AddressRegister
    /// parameter. A failure cancels the change, shows the validator's message through
    /// ShowErrorMessage and records the rejection for OnOk.
    /// </summary>
    private void OnRegisterChanging(object? sender, CancelableEventArgs e)
    {
        var infoVariable = ((NetworkVariableInfo)((NetworkVariableDecorator)sender).InfoVariable).VariableModel;

        e.Cancel = !_validatorChain.IsValid(e.NewValue, infoVariable, new Rs485Request(Rs485ValidatingParameter.AddressRegister), ShowErrorMessage);

        _incorrectInput = e.Cancel;
    }

    private void OnBitChanging(object? sender, CancelableEventArgs e)
    {
        // Does the same as the register check, but with the AddressBit parameter.
        var infoVariable = ((NetworkVariableInfo)((NetworkVariableDecorator)sender).InfoVariable).VariableModel;

        e.Cancel = !_validatorChain.IsValid(e.NewValue, infoVariable, new Rs485Request(Rs485ValidatingParameter.AddressBit), ShowErrorMessage);

        _incorrectInput = e.Cancel;
    }

    private void OnDecoratorParamsChanged(object? o, EventArgs eventArgs)
    {
        // Runs after a bit, register or type change has been applied, and re-marks invalid
        // addresses across all rows.
        _presenter.MarkInvalidAddress(dataGrid.Rows, _validatorChain);
    }

    private void ShowErrorMessage(string message)
    {
        MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
    }

    private void OnDataGridDataError(object? sender, DataGridViewDataErrorEventArgs? e)
    {
        // Handling DataError replaces the grid's default error dialog with the innermost
        // exception's message.
        MessageBoxEx.Show(e.Exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
    }

    public void SetCurrentVariable(BaseVariableInfo variableInfo)
    {
        var sourceVariables = _sourceVariables.Cast<VariableInfoBaseDecorator>().ToList();
        // When the variable is not found, the position moves to the first entry whose name is
        // null.
        var currentVariablePosition = sourceVariables.FindIndex(item => Equals(item.InfoVariable, variableInfo));

        _sourceVariables.Position = currentVariablePosition < 0 ? sourceVariables.FindIndex(item => item.InfoVariable.NameVariable == null) : currentVariablePosition;
    }

    public bool ContainsVariable(Guid variableInfoUId)
    {
        // A default Guid returns false at once, so an unset id never matches an entry.
        if (variableInfoUId == default)
        {
            return false;
        }

        var sourceVariables = _sourceVariables.Cast<VariableInfoBaseDecorator>();
        return sourceVariables.Any(item => Equals(item.InfoVariable.UniqueId, variableInfoUId));
    }

    /// <summary>
    /// Builds fresh commands on each call, with the delete command using a new controller over the
    /// document's variable manager. In CreateOnly mode, references and delete are disabled, while
    /// duplicate stays enabled.
    /// </summary>
    public NCommand[] GetContextMenuCommands()
    {
        var enabled = _mode != VariablePageMode.CreateOnly;
        var controller = new DocumentVariablesController(_presenter.Document.ManagerInfoVariables, _projectSettingsModelRepo);

        var variableReferencesCommand = ManagerVariablesCommandFactory.GetVariableReferencesCommand(SelectedVariableDecorator.InfoVariable, ParentForm, _variableReferenceService, enabled);
        var duplicateVariableCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
        var deleteVariableCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, controller, _variableReferenceService);
        deleteVariableCommand.Enabled = enabled;
        return new[]
        {
            variableReferencesCommand,
            duplicateVariableCommand,
            deleteVariableCommand,
        };
    }

    public string GetTitleOwnerWindow()
    {
        // Default mode uses one resource title, and every other mode uses the other.
        return _mode == VariablePageMode.Default ? ProgramRelayFBD.Properties.Resources.String547 : ProgramRelayFBD.Properties.Resources.String211;
    }

    /// <summary>
    /// Ends any edit, then blocks closing when a row has an address error.
    /// </summary>
    public bool OnClosing()
    {
        dataGrid.EndEdit();

        return !IsErrorsExists();
    }

    /// <summary>
    /// The commit can raise the changing handlers. If a value was rejected, the edit is ended, the
    /// flag is cleared and false is returned, so a repeated OK proceeds.
    /// </summary>
    public bool OnOk()
    {
        dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        if (_incorrectInput)
        {
            dataGrid.EndEdit();
            _incorrectInput = false;
            return false;
        }

        return true;
    }

    public void OnActivated()
    {
        _presenter.ValidateVariableNames(dataGrid.Rows);
    }

    /// <summary>
    /// Checks the AddressRegisterString error text of every row except the last, showing one
    /// message naming the device at the first error. With RowCount 3, rows 0 and 1 are checked;
    /// with 0 or 1 rows, nothing is checked.
    /// </summary>
    public bool IsErrorsExists()
    {
        var addressRegisterStringColumnIndex = dataGrid.Columns.IndexOf(dataGrid.Columns["AddressRegisterString"]);
        for (int i = 0, count = dataGrid.RowCount - 1; i < count; ++i)
        {
            if (!string.IsNullOrEmpty(dataGrid.Rows[i].Cells[addressRegisterStringColumnIndex].ErrorText))
            {
                MessageBoxEx.Show(string.Format(Owen.ExternalInterfaces.Properties.Resources.InvalidParams, _presenter.DeviceInfo.Name), Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
                return true;
            }
        }

        return false;
    }

    public DataGridView GetDataGrid()
    {
        return dataGrid;
    }

    public VariablesPageConfig GetCurrentPageConfig()
    {
        // The key combines the page type name with the slot number; for slot 2 it is
        // "VariablesNetworkPage2".
        return _presenter.CreateCurrentPageConfig(dataGrid, $@"{nameof(VariablesNetworkPage)}{_presenter.SlotNumber}");
    }
    
    private void OnLoad(object? sender, EventArgs e)
    {
        // Type is reinserted at 1 before name is removed. Inserting name at 0 then shifts type
        // back to 1, so the two end up at their constant indexes.
        dataGrid.Columns.Remove("TypeVariable");
        dataGrid.Columns.Insert(VariableTypeColumnIndex, _presenter.GetTypeVariableColumn());
        dataGrid.Columns.Remove("NameVariable");
        dataGrid.Columns.Insert(VariableNameColumnIndex, _presenter.GetNameVariableColumn(_fontWaterMark));
        var deviceDescription = _presenter.Document.DeviceDescription;

        // ToList snapshots the matches before removal, so the column collection is not changed
        // while it is enumerated.
        foreach (var item in dataGrid.Columns.Cast<DataGridViewColumn>().Where(item => IsNotBrowsableColumn(item, deviceDescription)).ToList())
        {
            dataGrid.Columns.Remove(item);
        }

        _presenter.ValidateVariableTable(dataGrid.Rows, _validatorChain);
    }

    /// <summary>
    /// The name column always uses the variable font, even when selected. Other cells turn bold
    /// only when selected, and both paths then defer to the behavior for colours.
    /// </summary>
    private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        var dataGridViewCell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
        if (e.ColumnIndex == VariableNameColumnIndex)
        {
            e.CellStyle.Font = _variableFont;

            _dataGridBehavior.OnCellPainting(dataGridViewCell, e.CellStyle, dataGrid.Palette);
            return;
        }

        if (dataGridViewCell.Selected)
        {
            e.CellStyle.Font = _fontSelected;
        }

        _dataGridBehavior.OnCellPainting(dataGridViewCell, e.CellStyle, dataGrid.Palette);
    }

    private void OnCellBeginEdit(object? sender, DataGridViewCellCancelEventArgs e)
    {
        var dataGridViewCell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
        // The behavior decides whether a cell may be edited, and returning false cancels the edit.
        e.Cancel = !_dataGridBehavior.OnCellBeginEdit(dataGridViewCell);

        if (e.ColumnIndex == VariableNameColumnIndex)
        {
            dataGridViewCell.Style.Font = _variableFont;
        }
    }

    /// <summary>
    /// Enter on a named row that is not being edited raises EnterPressed and consumes the key, and
    /// Space starts editing. Delete inside an editor briefly disables the delete command, so the
    /// key edits text instead of deleting the variable, and the finally block restores the command.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (keyData == Keys.Return && dataGrid.CurrentRow != null && !string.IsNullOrEmpty(((NetworkVariableDecorator)_sourceVariables.Current).NameVariable) && !dataGrid.IsCurrentCellInEditMode)
        {
            EnterPressed?.Invoke(this, new EventArgs());
            return true;
        }

        if (keyData == Keys.Space && dataGrid.CurrentCell != null && !dataGrid.CurrentCell.IsInEditMode)
        {
            return dataGrid.BeginEdit(false);
        }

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

    private void OnFilterTextChanged()
    {
        // The presenter's data source must be a SourceList of network decorators for this cast to
        // succeed.
        var source = (SourceList<NetworkVariableDecorator>)_sourceVariables.DataSource;

        foreach (var decorator in source)
        {
            // Old filtration state is cleared on every decorator before the presenter applies the
            // new filter string.
            decorator.ClearFiltrationProperties();
        }

        _presenter.FilteredVariablesByString(_dataGridBehavior, source, _filter);

        if (source.Any())
        {
            dataGrid.ClearSelection();
        }
    }

    private void AddNewVariable()
    {
        // The filter text, when set, becomes the base name, and the presenter turns it into the
        // next indexed name.
        var nameVariable = string.IsNullOrEmpty(_filter) ? ProgramRelayFBD.Properties.Resources.VariableDefaultName : _filter;

        try
        {
            CreateVariable(_presenter.GetNextIndexedVariableName(nameVariable));
        }
        catch (ModbusRegisterOutOfRangeException outOfRangeException)
        {
            MessageBoxEx.Show(outOfRangeException.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }
    }

    private void DuplicateVariable()
    {
        try
        {
            var duplicateVariable = new NetworkVariableDecorator(_presenter.DuplicateVariable((NetworkVariableInfo)SelectedVariableDecorator.InfoVariable,
                                                                                              _dataGridBehavior.Storages, dataGrid.Rows, _validatorChain), _variableReferenceService, this);
            AttachToEvents(duplicateVariable);

            // The duplicate is inserted directly after the current position, and a range failure
            // is shown to the user instead of adding anything.
            _sourceVariables.Insert(_sourceVariables.Position + 1, duplicateVariable);
        }
        catch (ArgumentOutOfRangeException argumentOutOfRangeException)
        {
            MessageBoxEx.Show(argumentOutOfRangeException.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }
    }


    private string? _filter;

    public string? Filter => _filter;

    public void SetFilter(string filter)
    {
        // Storing the filter and then reapplying it also affects CreateVariable and the add-row
        // callback, which both read the filter.
        _filter = filter;

        OnFilterTextChanged();
    }

    public void ClearFilter()
    {
        // After the reset, names are revalidated because filtering may have left stale name marks.
        _filter = string.Empty;
        OnFilterTextChanged();

        _presenter.ValidateVariableNames(dataGrid.Rows);
    }

    /// <summary>
    /// A new list is created on each read, but it always holds the same four command instances.
    /// </summary>
    public IEnumerable<NCommand> VariablesCommands => new List<NCommand>(4) { _addVariableCommand, _duplicateVariableCommand, _deleteVariableCommand, _saveToFileCommand };

    /// <summary>
    /// Commands are matched to the fields by Equals. Delete needs a non-CreateOnly mode, a selected
    /// row and a non-empty variable; duplicate needs only the last two. Save needs Default mode, no
    /// filter and at least one named variable, and any other command is left unchanged.
    /// </summary>
    public void UpdateCommandsStatus(Managers.CommandCollection collection)
    {
        foreach (var ncommand in collection)
        {
            if (ncommand.Equals(_deleteVariableCommand))
            {
                ncommand.Enabled = _mode != VariablePageMode.CreateOnly && dataGrid.SelectedRows.Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
            }
            else if (ncommand.Equals(_duplicateVariableCommand))
            {
                ncommand.Enabled = dataGrid.SelectedRows.Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
            }
            else if (ncommand.Equals(_saveToFileCommand))
            {
                ncommand.Enabled = _mode == VariablePageMode.Default && string.IsNullOrEmpty(Filter) && _sourceVariables.List.OfType<VariableInfoBaseDecorator>().Where(v => v.InfoVariable.NameVariable != null).Any();
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            // Disposing the container also disposes the BindingSource registered with it.
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets up a fill-docked grid with single full-row selection, no user row deletion and
    /// clipboard copy turned off. CellBeginEdit and CellPainting are wired here, and the other grid
    /// events are wired in the internal constructor.
    /// </summary>
    private void InitializeComponent()
    {
        var columnHeadersCellStyle = new DataGridViewCellStyle();
        var rowHeadersCellStyle = new DataGridViewCellStyle();
        var rowsCellStyle = new DataGridViewCellStyle();
        dataGrid = new NDataGridView();
        ((ISupportInitialize)dataGrid).BeginInit();
        SuspendLayout();

        dataGrid.AllowUserToDeleteRows = false;
        dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
        dataGrid.BackgroundColor = Color.FromArgb(225, 225, 225);
        dataGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
        columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        columnHeadersCellStyle.BackColor = SystemColors.Control;
        columnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        columnHeadersCellStyle.ForeColor = SystemColors.WindowText;
        columnHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
        columnHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
        columnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
        dataGrid.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
        dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGrid.Dock = DockStyle.Fill;
        dataGrid.GridColor = Color.FromArgb(180, 180, 180);
        dataGrid.Location = new Point(0, 0);
        dataGrid.MultiSelect = false;
        dataGrid.Name = "dataGrid";
        rowHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        rowHeadersCellStyle.BackColor = SystemColors.Control;
        rowHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        rowHeadersCellStyle.ForeColor = SystemColors.WindowText;
        rowHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
        rowHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
        rowHeadersCellStyle.WrapMode = DataGridViewTriState.True;
        dataGrid.RowHeadersDefaultCellStyle = rowHeadersCellStyle;
        dataGrid.RowHeadersVisible = false;
        rowsCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        dataGrid.RowsDefaultCellStyle = rowsCellStyle;
        dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dataGrid.Size = new Size(562, 352);
        dataGrid.TabIndex = 0;
        dataGrid.CellBeginEdit += OnCellBeginEdit;
        dataGrid.CellPainting += OnCellPainting;

        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(dataGrid);
        Name = "VariablesNetworkPage";
        Size = new Size(562, 352);
        ((ISupportInitialize)dataGrid).EndInit();
        ResumeLayout(false);
    }
}
