/*
 * Shows and edits the network variables that the project reads from or writes to remote Modbus
 * devices, with one tab per device, each bound to its own BindingSource held in the presenter's
 * Sources map. The presenter owns the document, the device list and the current device; the page
 * swaps the grid's data source whenever the tab or the target variable changes. Every row is a
 * RemoteVariableDecorator whose changing and changed events feed a single validator chain, and the
 * results are written as cell error text. Cells with error text block tab switches and closing.
 * New, duplicated and row-added variables are registered through the presenter's
 * VariablesController and mark the document modified.
 */
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Behaviors;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.Validators;
using Owen.General;
using Owen.ProgrammableRelay;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.Views
{
	/// <summary>
	/// Страница таблицы переменных удалённого узла
	/// </summary>
	public sealed class VariablesRemoteDevicePage : UserControl, IVariablesTablePage, IFilterableView, IVariablesCommandsPage
	{
		private readonly
			VariablesRemoteDevicePresenter _presenter;

		/// <summary>
		/// Raised by ProcessCmdKey when Return is pressed on a named row that is not being edited.
		/// </summary>
		public event EventHandler EnterPressed;

		/// <summary>
		/// Positions at which OnLoad re-inserts the presenter-built name, type, read-function and
		/// write-function columns; OnCellPainting and OnCellBeginEdit also compare against the name
		/// column index.
		/// </summary>
		private const int VariableNameColumnIndex = 0;

		private const int VariableTypeColumnIndex = 1;

		private const int ReadFuncColumnIndex = 2;

		private const int WriteFuncColumnIndex = 3;

		/// <summary>
		/// Bold font for selected non-name cells; disposed with the other fonts in the Disposed
		/// handler.
		/// </summary>
		private Font _fontSelected;

		private Font _variableFont;

		private readonly DataGridBaseBehavior _dataGridBehavior;

		private readonly IVariableReferenceService _variableReferenceService;

		private readonly VariablePageMode _mode;

		/// <summary>
		/// Index of the last tab accepted by OnSelectedTabChanged, used to switch back when the
		/// current tab still has errors.
		/// </summary>
		private int _currentStorageIndex;

		/// <summary>
		/// Nested validator built once in the constructor; every register, bit and function check
		/// on this page goes through it.
		/// </summary>
		private readonly BaseValidator<IRs485VariableInfo> _variableValidatorChain;

		private readonly NetworkVariableFunctionManager _variableFunctionManager;

		private readonly Font _fontWaterMark;

		/// <summary>
		/// Set when a register or bit change was rejected by the validators; OnOk reads it to
		/// refuse confirmation once and then resets it.
		/// </summary>
		private bool _incorrectInput;

		public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;

		private readonly NCommand _addVariableCommand;

		private readonly NCommand _duplicateVariableCommand;

		private readonly NCommand _deleteVariableCommand;

		private readonly NCommand _saveToFileCommand;

		/// <summary>
		/// Current search text; starts as null, and every check on it treats null and empty alike.
		/// </summary>
		private string _filter;

		private IContainer components;

		private Panel panel1;

		private NDataGridView dataGrid;

		private NTabStrip tabStrip;

		public string Title
		{
			get
			{
				return _presenter.PageTitle;
			}
		}

		/// <summary>
		/// Current row's decorator when it has a variable name; for no current item or an unnamed
		/// placeholder row it falls back to EmptyVariableDecorator.Instance, so command code can
		/// read InfoVariable without a null check.
		/// </summary>
		public VariableInfoBaseDecorator SelectedVariableDecorator
		{
			get
			{
				VariableInfoBaseDecorator variableInfoBaseDecorator = (VariableInfoBaseDecorator)((BindingSource)dataGrid.DataSource).Current;
				if (!string.IsNullOrEmpty((variableInfoBaseDecorator != null) ? variableInfoBaseDecorator.InfoVariable.NameVariable : null))
				{
					return variableInfoBaseDecorator;
				}
				return EmptyVariableDecorator.Instance;
			}
		}

		public VariablesRemoteDevicePage()
		{
			// The container is created before InitializeComponent so the designer components and
			// the BindingSources added later in InitSources are all disposed through it in
			// Dispose.
			components = new ContainerThatFirstClearBindings(this);
			InitializeComponent();
			_fontSelected = new Font(Font, FontStyle.Bold);
			_variableFont = new Font(ElementBlock.FontName, Font.Size, FontStyle.Regular);
			_fontWaterMark = new Font(Font, FontStyle.Italic);
			Load += OnLoad;
			// Fonts and the add, delete and duplicate commands are owned by this page and released
			// when it is disposed.
			Disposed += delegate(object a, EventArgs b)
			{
				_fontSelected.Dispose();
				_variableFont.Dispose();
				_fontWaterMark.Dispose();
				_addVariableCommand.Dispose();
				_deleteVariableCommand.Dispose();
				_duplicateVariableCommand.Dispose();
			};
		}

		/// <summary>
		/// Builds one binding source per device, selects the first device, and then wires the
		/// validators, the row-adding behavior and the commands. DeviceInfos must hold at least one
		/// device, because index 0 is read unconditionally. The document must also describe a
		/// Modbus master, otherwise an ArgumentNullException is thrown.
		/// </summary>
		internal VariablesRemoteDevicePage(VariablesRemoteDevicePresenter presenter, DataGridBaseBehavior dataGridBehavior, IVariableReferenceService variableReferenceService, VariablePageMode mode = VariablePageMode.Default)
			: this()
		{
			_presenter = presenter;
			_dataGridBehavior = dataGridBehavior;
			_variableReferenceService = variableReferenceService;
			_mode = mode;
			InitSources(presenter);
			_presenter.InitTabStrip(tabStrip);
			tabStrip.SelectedTabChanged += OnSelectedTabChanged;
			_presenter.CurrentDevice = _presenter.DeviceInfos[0];
			dataGrid.DataSource = _presenter.CurrentSource;
			dataGrid.MouseUp += DataGridOnMouseUp;
			dataGrid.Sorted += OnDataGridSorted;
			Owen.ProgrammableRelay.MasterModbus masterModbus = presenter.Document.DeviceDescription.MasterModbus;
			if (masterModbus == null)
			{
				throw new ArgumentNullException("DeviceDescription.MasterModbus", Properties.Resources.MasterModbusError);
			}
			_variableFunctionManager = new NetworkVariableFunctionManager(masterModbus.ReadFunctions, masterModbus.WriteFunctions);
			_variableValidatorChain = CreateValidatorChain(_variableFunctionManager);
			// Only the NameVariable column starts a new row. The add callback is passed only when
			// VersionContainers is below 2, and it creates an unnamed variable only while no
			// filter is set.
			AddNewRowBehavior addNewRowBehavior = new AddNewRowBehavior(this, dataGrid, (DataGridViewCell cell) => string.Equals(cell.OwningColumn.Name, "NameVariable", StringComparison.Ordinal), (IsBooleanModbusFunctionsSupported() ? new Action(delegate
			{
				if (string.IsNullOrEmpty(Filter))
				{
					CreateVariable();
				}
			}
			) : null))
			{
				// In SelectOnly mode the behavior is told the page only picks variables.
				IsSelectedModeOnly = (_mode == VariablePageMode.SelectOnly)
			};
			addNewRowBehavior.Optimize();
			// A row committed by the behavior is registered with the document through
			// AddNewVariable.
			addNewRowBehavior.ItemAdding += delegate(object sender, object variableDecorator)
			{
				INetworkVariableInfo varInfo = (INetworkVariableInfo)((VariableInfoBaseDecorator)variableDecorator).InfoVariable;
				AddNewVariable(varInfo);
			};
			// The command callbacks are bound to this page's methods, so executing a command acts
			// on the grid's current tab.
			_addVariableCommand = ManagerVariablesCommandFactory.GetAddCommand(CreateNewVariable);
			_duplicateVariableCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
			_deleteVariableCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, _presenter.VariablesController, _variableReferenceService);
			_saveToFileCommand = ManagerVariablesCommandFactory.GetSaveToFileCommand(_presenter.SaveVariablesToFile);
			_presenter.InitiliazeDataGrid<RemoteVariableDecorator>(dataGrid);
			dataGrid.RowsRemoved += DataGridRowsRemoved;
			dataGrid.Resize += DataGridOnResize;
			// One-shot handler: it unsubscribes itself on the first resize so column widths are
			// applied once the grid has a real size.
			dataGrid.Resize += OnFirstResizeInitColumnsWidth;
			dataGrid.Paint += DataGridOnPaint;
		}

		/// <summary>
		/// Right-click on a data cell makes it current and raises ContextMenuShow with the row's
		/// variable. Clicks on headers or empty space (hit index -1) are ignored, as are clicks
		/// when nobody subscribed.
		/// </summary>
		private void DataGridOnMouseUp(object o, MouseEventArgs args)
		{
			if (args.Button != MouseButtons.Right)
			{
				return;
			}
			EventHandler<ActionEventArgs<IVariableDescriptor>> eventHandler = ContextMenuShow;
			if (eventHandler == null)
			{
				return;
			}
			DataGridView.HitTestInfo hitTestInfo = dataGrid.HitTest(args.X, args.Y);
			if (hitTestInfo.ColumnIndex == -1 || hitTestInfo.RowIndex == -1)
			{
				return;
			}
			DataGridViewCell dataGridViewCell = dataGrid.Rows[hitTestInfo.RowIndex].Cells[hitTestInfo.ColumnIndex];
			dataGrid.CurrentCell = dataGridViewCell;
			// The grid is refreshed before the event so the new current cell is painted before a
			// menu opens.
			dataGrid.Refresh();
			ActionEventArgs<IVariableDescriptor> e = new ActionEventArgs<IVariableDescriptor>(((RemoteVariableDecorator)dataGrid.Rows[hitTestInfo.RowIndex].DataBoundItem).InfoVariable);
			eventHandler(this, e);
		}

		private void OnFirstResizeInitColumnsWidth(object sender, EventArgs e)
		{
			dataGrid.Resize -= OnFirstResizeInitColumnsWidth;
			_presenter.SetColumnsWidth(dataGrid);
		}

		/// <summary>
		/// Registers the variable, marks the document modified, and re-runs the name-uniqueness and
		/// address checks across all rows.
		/// </summary>
		private void AddNewVariable(INetworkVariableInfo varInfo)
		{
			_presenter.VariablesController.AddVariableModelFromDescriptor(varInfo);
			((NDocument)_presenter.Document).IsModified = true;
			ValidateVariableNames();
			MarkInvalidAddress();
		}

		/// <summary>
		/// Base name is the filter text if any, else the default resource name; the presenter turns
		/// it into the next free indexed name.
		/// </summary>
		private void CreateNewVariable()
		{
			string variableName = (string.IsNullOrEmpty(_filter) ? Properties.Resources.VariableDefaultName : _filter);
			CreateVariable(_presenter.GetNextIndexedVariableName(variableName));
		}

		/// <summary>
		/// Creates a variable model of the preferred type on the selected tab's device at the first
		/// free Modbus address. When no address is free, it shows a message and adds nothing. A
		/// null or blank name yields an unnamed row that is added to the grid but not registered
		/// with the controller.
		/// </summary>
		private void CreateVariable(string name = null)
		{
			IRs485DeviceInfo iRs485DeviceInfo = _presenter.DeviceInfos[tabStrip.SelectedIndex];
			VariableType variableType = _dataGridBehavior.GetPreferVariableType();
			IRs485VariableInfo iRs485VariableInfo = iRs485DeviceInfo.CreateVariableModel(variableType);
			uint register;
			uint bit;
			if (!_presenter.GetFreeModbusAddress(tabStrip.SelectedIndex, GetStorageDescription(), variableType, out register, out bit))
			{
				MessageBoxEx.Show(Owen.ExternalInterfaces.Properties.Resources.AddressRangeExhaused, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
				return;
			}
			iRs485VariableInfo.Register = register;
			iRs485VariableInfo.Bit = bit;
			RemoteNetworkVariableInfo remoteNetworkVariableInfo = new RemoteNetworkVariableInfo(iRs485VariableInfo, iRs485DeviceInfo.GetGroupName(), ((NDocument)_presenter.Document).UniqueId);
			// The model's VariableId is set to the wrapper's UniqueId; GetVariableDevice and
			// InitSources match variables to devices by this equality.
			iRs485VariableInfo.VariableId = remoteNetworkVariableInfo.UniqueId;
			BindingSource bindingSource = (BindingSource)dataGrid.DataSource;
			RemoteVariableDecorator remoteVariableDecorator = CreateVariableDecorator(remoteNetworkVariableInfo);
			remoteNetworkVariableInfo.NameVariable = name;
			if (!string.IsNullOrWhiteSpace(name))
			{
				AddNewVariable(remoteNetworkVariableInfo);
			}
			// With no filter, a named variable goes in front of the last item: for Count 5 it is
			// inserted at 4, and for Count 0 or 1 at 0. If the last item is unnamed, it is then
			// given the next free register and bit as strings. With a filter active, or for an
			// unnamed variable, the decorator is appended.
			if (string.IsNullOrWhiteSpace(_filter) && !string.IsNullOrWhiteSpace(name))
			{
				bindingSource.Insert((bindingSource.Count - 1 > 0) ? (bindingSource.Count - 1) : 0, remoteVariableDecorator);
				RemoteVariableDecorator lastDecorator = (RemoteVariableDecorator)bindingSource[bindingSource.Count - 1];
				if (string.IsNullOrWhiteSpace(lastDecorator.NameVariable) && _presenter.GetFreeModbusAddress(tabStrip.SelectedIndex, GetStorageDescription(), variableType, out register, out bit))
				{
					lastDecorator.RegisterString = register.ToString();
					lastDecorator.BitString = bit.ToString();
				}
			}
			else
			{
				bindingSource.Add(remoteVariableDecorator);
			}
			// Scrolls to the bottom. Selection moves only when the decorator's name is not null,
			// so an unnamed row does not take the selection.
			dataGrid.FirstDisplayedScrollingRowIndex = dataGrid.RowCount - 1;
			if (remoteVariableDecorator.NameVariable != null)
			{
				bindingSource.Position = bindingSource.IndexOf(remoteVariableDecorator);
				Focus();
			}
		}

		/// <summary>
		/// Decorators made here get the same handler set as those built in InitSources, so created
		/// and loaded rows validate alike.
		/// </summary>
		private RemoteVariableDecorator CreateVariableDecorator(RemoteNetworkVariableInfo varInfo)
		{
			RemoteVariableDecorator remoteVariableDecorator = new RemoteVariableDecorator(varInfo, _variableReferenceService, this);
			// Changing events can veto a register or bit edit. Changed events re-check addresses,
			// and type or function changes also reset or mark the function cells.
			remoteVariableDecorator.RegisterChanging += OnRegisterChanging;
			remoteVariableDecorator.RegisterChanged += OnDecoratorParamsChanged;
			remoteVariableDecorator.BitChanging += OnBitChanging;
			remoteVariableDecorator.BitChanged += OnDecoratorParamsChanged;
			remoteVariableDecorator.TypeChanged += OnDecoratorTypeChanged;
			remoteVariableDecorator.TypeChanged += OnDecoratorParamsChanged;
			remoteVariableDecorator.ReadFuncChanged += OnDecoratorReadFuncChanged;
			remoteVariableDecorator.ReadFuncChanged += OnDecoratorParamsChanged;
			remoteVariableDecorator.WriteFuncChanged += OnDecoratorWriteFuncChanged;
			remoteVariableDecorator.WriteFuncChanged += OnDecoratorParamsChanged;
			remoteVariableDecorator.Modified += delegate
			{
				((NDocument)_presenter.Document).IsModified = true;
			};
			remoteVariableDecorator.NameVariableChanged += OnDecoratorNameVariableChanged;
			return remoteVariableDecorator;
		}

		/// <summary>
		/// Removing rows can resolve duplicate names and address conflicts, so both checks run
		/// again.
		/// </summary>
		private void DataGridRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			ValidateVariableNames();
			MarkInvalidAddress();
		}

		private void OnDataGridSorted(object o, EventArgs eventArgs)
		{
			ValidateVariableNames();
		}

		private void DataGridOnResize(object sender, EventArgs eventArgs)
		{
			dataGrid.Invalidate();
		}

		/// <summary>
		/// With no rows, draws the not-found text centred horizontally, and vertically at the
		/// midpoint of the grid height plus header height, placing it lower than the grid's own
		/// centre.
		/// </summary>
		private void DataGridOnPaint(object sender, PaintEventArgs e)
		{
			if (dataGrid.RowCount > 0)
			{
				return;
			}
			e.Graphics.DrawString(Properties.Resources.VariableSearchNotFound, Font, new SolidBrush(SystemColors.ActiveCaptionText), new PointF(dataGrid.Width / 2, (dataGrid.Height + dataGrid.ColumnHeadersHeight) / 2), new StringFormat
			{
				Alignment = StringAlignment.Center
			});
		}

		/// <summary>
		/// A single storage with one range starting at register 0 and holding 65536 registers, so
		/// free-address search and the range check cover registers 0 through 65535.
		/// </summary>
		private static IEnumerable<StorageDescription> GetStorageDescription()
		{
			return new StorageDescription[1]
			{
				new StorageDescription(new AddressOutside[1]
				{
					new AddressOutside
					{
						AddressRegister = "0",
						Count = 65536u
					}
				})
			};
		}

		/// <summary>
		/// Validators wrap each other in the order address, bit, register range, read function,
		/// write function; each call passes an Rs485Request naming which parameter is being
		/// validated.
		/// </summary>
		private static BaseValidator<IRs485VariableInfo> CreateValidatorChain(NetworkVariableFunctionManager functionManager)
		{
			return new NetworkVariableAddressValidator(new NetworkVariableBitValidator(new ModbusRegisterRangeValidator(GetStorageDescription().GetModbusRegisterRanges(), new NetworkVariableReadFunctionValidator(functionManager, new NetworkVariableWriteFunctionValidator(functionManager)))));
		}

		/// <summary>
		/// For each device, selects the document's RemoteNetworkVariableInfo entries whose model
		/// VariableId matches one of that device's variables, wraps them in decorators, wires their
		/// events, applies the behavior's filter, and stores a BindingSource keyed by the device.
		/// The BindingSource is owned by components.
		/// </summary>
		private void InitSources(VariablesRemoteDevicePresenter presenter)
		{
			using (IEnumerator<IRs485DeviceInfo> enumerator = presenter.DeviceInfos.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IRs485DeviceInfo device = enumerator.Current;
					SourceList<RemoteVariableDecorator> sourceList = new SourceList<RemoteVariableDecorator>(from item in new List<BaseVariableInfo>(presenter.ManagerVariables.GetVariables(delegate(BaseVariableInfo item)
						{
							RemoteNetworkVariableInfo remoteNetworkVariableInfo = item as RemoteNetworkVariableInfo;
							return remoteNetworkVariableInfo != null && device.GetDeviceVariables().Any((IRs485VariableInfo v) => v.VariableId == remoteNetworkVariableInfo.VariableModel.VariableId);
						}))
						select new RemoteVariableDecorator((RemoteNetworkVariableInfo)item, _variableReferenceService, this));
					foreach (RemoteVariableDecorator decorator in sourceList)
					{
						decorator.Modified += delegate
						{
							((NDocument)presenter.Document).IsModified = true;
						};
						decorator.RegisterChanging += OnRegisterChanging;
						decorator.RegisterChanged += OnDecoratorParamsChanged;
						decorator.BitChanging += OnBitChanging;
						decorator.BitChanged += OnDecoratorParamsChanged;
						decorator.TypeChanged += OnDecoratorTypeChanged;
						decorator.TypeChanged += OnDecoratorParamsChanged;
						decorator.ReadFuncChanged += OnDecoratorReadFuncChanged;
						decorator.ReadFuncChanged += OnDecoratorParamsChanged;
						decorator.WriteFuncChanged += OnDecoratorWriteFuncChanged;
						decorator.WriteFuncChanged += OnDecoratorParamsChanged;
						decorator.NameVariableChanged += OnDecoratorNameVariableChanged;
					}
					_dataGridBehavior.Filter(sourceList);
					BindingSource value = new BindingSource(components)
					{
						DataSource = sourceList
					};
					presenter.Sources[device] = value;
				}
			}
		}

		/// <summary>
		/// Name edits can create or clear duplicates anywhere in the grid, so all rows are
		/// re-checked.
		/// </summary>
		private void OnDecoratorNameVariableChanged(object o, EventArgs eventArgs)
		{
			ValidateVariableNames();
		}

		/// <summary>
		/// If both functions end up None, a default read function is set so the variable keeps at
		/// least one function; the write cell is then marked against the validator.
		/// </summary>
		private void OnDecoratorWriteFuncChanged(object sender, EventArgs e)
		{
			RemoteVariableDecorator remoteVariableDecorator = sender as RemoteVariableDecorator;
			if (remoteVariableDecorator == null)
			{
				return;
			}
			if (remoteVariableDecorator.ReadFunction == Rs485ReadFunction.None && remoteVariableDecorator.WriteFunction == Rs485WriteFunction.None)
			{
				SetDefaultReadFunction(remoteVariableDecorator);
			}
			MarkWriteFunction(remoteVariableDecorator, IsWriteFunctionValid(remoteVariableDecorator));
		}

		/// <summary>
		/// Mirror of the write handler: if both functions are None, a default write function is set
		/// before the read cell is marked.
		/// </summary>
		private void OnDecoratorReadFuncChanged(object sender, EventArgs e)
		{
			RemoteVariableDecorator remoteVariableDecorator = sender as RemoteVariableDecorator;
			if (remoteVariableDecorator == null)
			{
				return;
			}
			if (remoteVariableDecorator.ReadFunction == Rs485ReadFunction.None && remoteVariableDecorator.WriteFunction == Rs485WriteFunction.None)
			{
				SetDefaultWriteFunction(remoteVariableDecorator);
			}
			MarkReadFunction(remoteVariableDecorator, IsReadFunctionValid(remoteVariableDecorator));
		}

		/// <summary>
		/// A type change can make the chosen functions unsupported, and each invalid one is
		/// replaced by the type's default.
		/// </summary>
		private void OnDecoratorTypeChanged(object sender, EventArgs e)
		{
			RemoteVariableDecorator remoteVariableDecorator = sender as RemoteVariableDecorator;
			if (remoteVariableDecorator == null)
			{
				return;
			}
			if (!IsReadFunctionValid(remoteVariableDecorator))
			{
				SetDefaultReadFunction(remoteVariableDecorator);
			}
			if (!IsWriteFunctionValid(remoteVariableDecorator))
			{
				SetDefaultWriteFunction(remoteVariableDecorator);
			}
		}

		/// <summary>
		/// Rejects the new bit when the chain fails the Bit check. ShowErrorMessage is passed to
		/// the validator as its error callback. The result is stored for OnOk.
		/// </summary>
		private void OnBitChanging(object sender, CancelableEventArgs e)
		{
			IRs485VariableInfo variableModel = ((RemoteNetworkVariableInfo)((RemoteVariableDecorator)sender).InfoVariable).VariableModel;
			e.Cancel = !_variableValidatorChain.IsValid(e.NewValue, variableModel, new Rs485Request(Rs485ValidatingParameter.Bit), ShowErrorMessage);
			_incorrectInput = e.Cancel;
		}

		/// <summary>
		/// Same as OnBitChanging but for the Register parameter.
		/// </summary>
		private void OnRegisterChanging(object sender, CancelableEventArgs e)
		{
			IRs485VariableInfo variableModel = ((RemoteNetworkVariableInfo)((RemoteVariableDecorator)sender).InfoVariable).VariableModel;
			e.Cancel = !_variableValidatorChain.IsValid(e.NewValue, variableModel, new Rs485Request(Rs485ValidatingParameter.Register), ShowErrorMessage);
			_incorrectInput = e.Cancel;
		}

		private void OnDecoratorParamsChanged(object sender, EventArgs e)
		{
			MarkInvalidAddress();
		}

		/// <summary>
		/// Sets or clears the register cell's error text on every named row of the visible grid. A
		/// row fails if either the register-range check or the register check rejects its current
		/// register. Unnamed rows keep whatever error text they already have.
		/// </summary>
		private void MarkInvalidAddress()
		{
			foreach (DataGridViewRow item in dataGrid.Rows)
			{
				RemoteVariableDecorator remoteVariableDecorator = item.DataBoundItem as RemoteVariableDecorator;
				if (remoteVariableDecorator != null && !string.IsNullOrEmpty(remoteVariableDecorator.NameVariable))
				{
					IRs485VariableInfo variableModel = ((RemoteNetworkVariableInfo)remoteVariableDecorator.InfoVariable).VariableModel;
					string errorText = ((!_variableValidatorChain.IsValid(variableModel.Register, variableModel, new Rs485Request(Rs485ValidatingParameter.RegisterRange)) || !_variableValidatorChain.IsValid(variableModel.Register, variableModel, new Rs485Request(Rs485ValidatingParameter.Register))) ? Owen.ExternalInterfaces.Properties.Resources.VariableAddressError : string.Empty);
					item.Cells["RegisterString"].ErrorText = errorText;
				}
			}
		}

		/// <summary>
		/// Throws if the decorator does not wrap a RemoteNetworkVariableInfo; otherwise validates
		/// the model's current read function.
		/// </summary>
		private bool IsReadFunctionValid(VariableInfoBaseDecorator decorator)
		{
			RemoteNetworkVariableInfo remoteNetworkVariableInfo = decorator.InfoVariable as RemoteNetworkVariableInfo;
			if (remoteNetworkVariableInfo == null)
			{
				throw new InvalidOperationException();
			}
			return _variableValidatorChain.IsValid(remoteNetworkVariableInfo.VariableModel.ReadFunction, remoteNetworkVariableInfo.VariableModel, new Rs485Request(Rs485ValidatingParameter.ReadFunction));
		}

		/// <summary>
		/// Throws if the decorator is not bound to a row of the grid currently shown.
		/// </summary>
		private void MarkReadFunction(VariableInfoBaseDecorator decorator, bool isValid)
		{
			DataGridViewRow dataGridViewRow = dataGrid.Rows.Cast<DataGridViewRow>().FirstOrDefault((DataGridViewRow r) => r.DataBoundItem == decorator);
			if (dataGridViewRow == null)
			{
				throw new InvalidOperationException();
			}
			string errorText = (isValid ? string.Empty : Owen.ExternalInterfaces.Properties.Resources.ReadWriteFuncError);
			dataGridViewRow.Cells["ReadFunction"].ErrorText = errorText;
		}

		private bool IsWriteFunctionValid(VariableInfoBaseDecorator decorator)
		{
			RemoteNetworkVariableInfo remoteNetworkVariableInfo = decorator.InfoVariable as RemoteNetworkVariableInfo;
			if (remoteNetworkVariableInfo == null)
			{
				throw new InvalidOperationException();
			}
			return _variableValidatorChain.IsValid(remoteNetworkVariableInfo.VariableModel.WriteFunction, remoteNetworkVariableInfo.VariableModel, new Rs485Request(Rs485ValidatingParameter.WriteFunction));
		}

		private void MarkWriteFunction(VariableInfoBaseDecorator decorator, bool isValid)
		{
			DataGridViewRow dataGridViewRow = dataGrid.Rows.Cast<DataGridViewRow>().FirstOrDefault((DataGridViewRow r) => r.DataBoundItem == decorator);
			if (dataGridViewRow == null)
			{
				throw new InvalidOperationException();
			}
			string errorText = (isValid ? string.Empty : Owen.ExternalInterfaces.Properties.Resources.ReadWriteFuncError);
			dataGridViewRow.Cells["WriteFunction"].ErrorText = errorText;
		}

		/// <summary>
		/// Uses the second function offered for the variable's type; with zero or one functions
		/// offered, the decorator is left unchanged.
		/// </summary>
		private void SetDefaultReadFunction(RemoteVariableDecorator decorator)
		{
			List<Rs485ReadFunction> list = new List<Rs485ReadFunction>(_variableFunctionManager.GetReadFunctions(decorator.TypeVariable));
			if (list.Count > 1)
			{
				decorator.ReadFunction = list[1];
			}
		}

		private void SetDefaultWriteFunction(RemoteVariableDecorator decorator)
		{
			List<Rs485WriteFunction> list = new List<Rs485WriteFunction>(_variableFunctionManager.GetWriteFunctions(decorator.TypeVariable));
			if (list.Count > 1)
			{
				decorator.WriteFunction = list[1];
			}
		}

		private void ShowErrorMessage(string message)
		{
			MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
		}

		public void OnActivated()
		{
			ValidateVariableNames();
		}

		/// <summary>
		/// Scans the rows of the grid currently shown for error text in the register, read-function
		/// or write-function cells, under the name condition below. At the first hit it shows a
		/// message naming the selected tab's device and returns true.
		/// </summary>
		public bool IsErrorsExists()
		{
			int registerColumnIndex = dataGrid.Columns.IndexOf(dataGrid.Columns["RegisterString"]);
			int readFunctionColumnIndex = dataGrid.Columns.IndexOf(dataGrid.Columns["ReadFunction"]);
			int writeFunctionColumnIndex = dataGrid.Columns.IndexOf(dataGrid.Columns["WriteFunction"]);
			for (int i = 0; i < dataGrid.RowCount; i++)
			{
				DataGridViewRow dataGridViewRow = dataGrid.Rows[i];
				if (string.IsNullOrEmpty((dataGridViewRow.DataBoundItem as BaseVariableInfo)?.NameVariable) && (!string.IsNullOrEmpty(dataGridViewRow.Cells[registerColumnIndex].ErrorText) || !string.IsNullOrEmpty(dataGridViewRow.Cells[readFunctionColumnIndex].ErrorText) || !string.IsNullOrEmpty(dataGridViewRow.Cells[writeFunctionColumnIndex].ErrorText)))
				{
					MessageBoxEx.Show(string.Format(Owen.ExternalInterfaces.Properties.Resources.InvalidParams, _presenter.DeviceInfos[tabStrip.SelectedIndex].Name), Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
					return true;
				}
			}
			return false;
		}

		public DataGridView GetDataGrid()
		{
			return dataGrid;
		}

		/// <summary>
		/// Looks up the device by matching variableInfo.UniqueId against model VariableIds. If
		/// found, it shows that device's source, selects its tab and moves to the matching row.
		/// Null input or an unknown variable leaves the page unchanged.
		/// </summary>
		public void SetCurrentVariable(BaseVariableInfo variableInfo)
		{
			if (variableInfo == null)
			{
				return;
			}
			IRs485DeviceInfo variableDevice = GetVariableDevice(variableInfo.UniqueId);
			if (variableDevice == null)
			{
				return;
			}
			_presenter.CurrentDevice = variableDevice;
			BindingSource currentSource = _presenter.CurrentSource;
			dataGrid.DataSource = currentSource;
			List<VariableInfoBaseDecorator> list = currentSource.Cast<VariableInfoBaseDecorator>().ToList();
			int index = list.FindIndex((VariableInfoBaseDecorator item) => object.Equals(item.InfoVariable, variableInfo));
			if (index >= 0)
			{
				tabStrip.SelectedIndex = _presenter.DeviceInfos.IndexOf(variableDevice);
				currentSource.Position = ((index < 0) ? list.FindIndex((VariableInfoBaseDecorator item) => item.InfoVariable.NameVariable == null) : index);
			}
		}

		/// <summary>
		/// An empty Guid is rejected at once. Otherwise the variable must belong to a device and
		/// also be present as a decorator in one of the binding sources.
		/// </summary>
		public bool ContainsVariable(Guid variableInfoUId)
		{
			if (variableInfoUId == default(Guid))
			{
				return false;
			}
			if (GetVariableDevice(variableInfoUId) != null)
			{
				return _presenter.Sources.SelectMany((KeyValuePair<IRs485DeviceInfo, BindingSource> item) => item.Value.Cast<VariableInfoBaseDecorator>()).Any((VariableInfoBaseDecorator item) => object.Equals(item.InfoVariable.UniqueId, variableInfoUId));
			}
			return false;
		}

		/// <summary>
		/// Builds fresh commands on each call. In CreateOnly mode the references and delete
		/// commands are disabled. Duplicate depends on the container version and throws
		/// NotSupportedException for versions above 2.
		/// </summary>
		public NCommand[] GetContextMenuCommands()
		{
			bool isEnabled = _mode != VariablePageMode.CreateOnly;
			DocumentVariablesController variablesController = _presenter.VariablesController;
			NCommand variableReferencesCommand = ManagerVariablesCommandFactory.GetVariableReferencesCommand(SelectedVariableDecorator.InfoVariable, base.ParentForm, _variableReferenceService, isEnabled);
			NCommand duplicateCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
			duplicateCommand.Enabled = IsCanDuplicateVariableByContainerSystemVersion();
			NCommand deleteCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, variablesController, _variableReferenceService);
			deleteCommand.Enabled = isEnabled;
			return new NCommand[3] { variableReferencesCommand, duplicateCommand, deleteCommand };
		}

		/// <summary>
		/// Any mode other than Default uses the first title resource.
		/// </summary>
		public string GetTitleOwnerWindow()
		{
			if (_mode != VariablePageMode.Default)
			{
				return Properties.Resources.String211;
			}
			return Properties.Resources.String547;
		}

		/// <summary>
		/// Commits any pending edit first so its error text counts, then allows closing only when
		/// no errors are found.
		/// </summary>
		public bool OnClosing()
		{
			dataGrid.EndEdit();
			return !IsErrorsExists();
		}

		/// <summary>
		/// Returns false once after a rejected register or bit edit, ending the edit and clearing
		/// the flag so the next attempt is checked afresh.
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

		public VariablesPageConfig GetCurrentPageConfig()
		{
			// Key is the class name followed by the slot number, for example slot 3 gives
			// "VariablesRemoteDevicePage3".
			return _presenter.CreateCurrentPageConfig(dataGrid, $"{"VariablesRemoteDevicePage"}{_presenter.SlotNumber}");
		}

		/// <summary>
		/// Returns the first device owning a variable model whose VariableId equals the given id,
		/// or null.
		/// </summary>
		private IRs485DeviceInfo GetVariableDevice(Guid variableInfoUId)
		{
			return _presenter.DeviceInfos.SelectMany((IRs485DeviceInfo device) => device.GetDeviceVariables(), (IRs485DeviceInfo device, IRs485VariableInfo v) => new
			{
				device = device,
				v = v
			}).Where(a => variableInfoUId == a.v.VariableId)
				.Select(a => a.device)
				.FirstOrDefault();
		}

		/// <summary>
		/// Replaces the four designer columns with presenter-built ones at fixed positions, then
		/// runs both checks once the columns exist.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			dataGrid.Columns.Remove("NameVariable");
			dataGrid.Columns.Insert(VariableNameColumnIndex, _presenter.GetNameVariableColumn(_fontWaterMark));
			dataGrid.Columns.Remove("TypeVariable");
			dataGrid.Columns.Insert(VariableTypeColumnIndex, _presenter.GetTypeVariableColumn());
			dataGrid.Columns.Remove("ReadFunction");
			dataGrid.Columns.Insert(ReadFuncColumnIndex, _presenter.GetReadFunctionColumn());
			dataGrid.Columns.Remove("WriteFunction");
			dataGrid.Columns.Insert(WriteFuncColumnIndex, _presenter.GetWriteFunctionColumn());
			ValidateVariableNames();
			MarkInvalidAddress();
		}

		/// <summary>
		/// If the current tab has errors, reverts to the previous tab with the handler detached so
		/// the revert does not re-enter this method. Otherwise it records the new index and binds
		/// that device's source.
		/// </summary>
		private void OnSelectedTabChanged(object sender, EventArgs e)
		{
			if (IsErrorsExists())
			{
				tabStrip.SelectedTabChanged -= OnSelectedTabChanged;
				tabStrip.SelectedIndex = _currentStorageIndex;
				tabStrip.SelectedTabChanged += OnSelectedTabChanged;
				return;
			}
			_currentStorageIndex = ((NTabStrip)sender).SelectedIndex;
			_presenter.CurrentDevice = _presenter.DeviceInfos[_currentStorageIndex];
			dataGrid.DataSource = _presenter.CurrentSource;
			dataGrid.Invalidate();
		}

		/// <summary>
		/// The name column always uses the variable font; other columns use bold only while
		/// selected. The behavior then applies its own styling.
		/// </summary>
		private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewCell dataGridViewCell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if (e.ColumnIndex == VariableNameColumnIndex)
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

		/// <summary>
		/// Shows the innermost exception message from a grid binding or formatting failure.
		/// </summary>
		private void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			MessageBoxEx.Show(e.Exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
		}

		/// <summary>
		/// The behavior decides whether the cell may be edited; name cells get the variable font
		/// for the editor.
		/// </summary>
		private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			DataGridViewCell dataGridViewCell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
			e.Cancel = !_dataGridBehavior.OnCellBeginEdit(dataGridViewCell);
			if (e.ColumnIndex == VariableNameColumnIndex)
			{
				dataGridViewCell.Style.Font = _variableFont;
			}
		}

		/// <summary>
		/// Return on a named row that is not being edited raises EnterPressed and consumes the key.
		/// Space starts editing the current cell. Delete while editing disables the delete command
		/// during base handling, and re-enables it in finally, so the key edits cell text instead
		/// of removing a variable.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				// The cast assumes the current item is a RemoteVariableDecorator.
				RemoteVariableDecorator remoteVariableDecorator = (RemoteVariableDecorator)((BindingSource)dataGrid.DataSource).Current;
				if (dataGrid.CurrentRow != null && !string.IsNullOrEmpty(remoteVariableDecorator.NameVariable) && !dataGrid.IsCurrentCellInEditMode)
				{
					if (this.EnterPressed != null)
					{
						this.EnterPressed(this, new EventArgs());
					}
					return true;
				}
			}
			if (keyData == Keys.Space && dataGrid.CurrentCell != null && !dataGrid.CurrentCell.IsInEditMode)
			{
				return dataGrid.BeginEdit(selectAll: false);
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

		/// <summary>
		/// The presenter sets duplicate-name error text on the name cells of all current grid rows.
		/// </summary>
		private void ValidateVariableNames()
		{
			_presenter.SetVariableNameCellErrorText(dataGrid.Rows.Cast<DataGridViewRow>(), Properties.Resources.NameVariableIsAlreadyUsed, NameVariableUniquenessService.Instance);
		}

		/// <summary>
		/// For every device's source, clears each decorator's filtration state and re-applies the
		/// filter, so hidden tabs are filtered too. Selection is cleared only when at least one
		/// source exists.
		/// </summary>
		private void OnFilterTextChanged()
		{
			Dictionary<IRs485DeviceInfo, BindingSource>.ValueCollection values = _presenter.Sources.Values;
			foreach (SourceList<RemoteVariableDecorator> item in from s in values
				select s.DataSource into s
				where s is SourceList<RemoteVariableDecorator>
				select s as SourceList<RemoteVariableDecorator>)
			{
				foreach (RemoteVariableDecorator decorator in item)
				{
					decorator.ClearFiltrationProperties();
				}
				_presenter.FilteredVariablesByString(_dataGridBehavior, item, _filter);
			}
			if (values.Any())
			{
				dataGrid.ClearSelection();
			}
		}

		/// <summary>
		/// Clones the selected variable with a new id, gives it the next indexed name, and puts it
		/// at the first free address. It then registers the clone and inserts it right after the
		/// current position. If no address is free, a message is shown and nothing is added.
		/// </summary>
		private void DuplicateVariable()
		{
			RemoteNetworkVariableInfo remoteNetworkVariableInfo = (RemoteNetworkVariableInfo)SelectedVariableDecorator.InfoVariable.CloneWithNewId();
			remoteNetworkVariableInfo.NameVariable = _presenter.GetNextIndexedVariableName(remoteNetworkVariableInfo.NameVariable ?? "");
			uint register;
			uint bit;
			if (!_presenter.GetFreeModbusAddress(tabStrip.SelectedIndex, GetStorageDescription(), remoteNetworkVariableInfo.TypeVariable, out register, out bit))
			{
				MessageBoxEx.Show(Owen.ExternalInterfaces.Properties.Resources.AddressRangeExhaused, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
				return;
			}
			remoteNetworkVariableInfo.VariableModel.Register = register;
			remoteNetworkVariableInfo.VariableModel.Bit = bit;
			AddNewVariable(remoteNetworkVariableInfo);
			RemoteVariableDecorator remoteVariableDecorator = CreateVariableDecorator(remoteNetworkVariableInfo);
			BindingSource bindingSource = (BindingSource)dataGrid.DataSource;
			bindingSource.Insert(bindingSource.Position + 1, remoteVariableDecorator);
		}

		public string Filter
		{
			get
			{
				return _filter;
			}
		}

		/// <summary>
		/// Stores the text and re-filters all sources; names are not re-validated here, unlike
		/// ClearFilter.
		/// </summary>
		public void SetFilter(string filter)
		{
			_filter = filter;
			OnFilterTextChanged();
		}

		public void ClearFilter()
		{
			_filter = string.Empty;
			OnFilterTextChanged();
			ValidateVariableNames();
		}

		/// <summary>
		/// A new list on each call, holding this page's four long-lived commands.
		/// </summary>
		public IEnumerable<NCommand> VariablesCommands
		{
			get
			{
				return new List<NCommand>(4) { _addVariableCommand, _duplicateVariableCommand, _deleteVariableCommand, _saveToFileCommand };
			}
		}

		/// <summary>
		/// Delete needs a mode other than CreateOnly, a selected row and a non-empty selected
		/// variable. Duplicate needs VersionContainers below 2 plus the same selection. Save needs
		/// Default mode, no filter and at least one named variable in the current source.
		/// </summary>
		public void UpdateCommandsStatus(Managers.CommandCollection collection)
		{
			foreach (NCommand item in collection)
			{
				if (item.Equals(_deleteVariableCommand))
				{
					item.Enabled = _mode != VariablePageMode.CreateOnly && ((BaseCollection)dataGrid.SelectedRows).Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
				}
				else
				{
					if (item.Equals(_duplicateVariableCommand))
					{
						item.Enabled = IsBooleanModbusFunctionsSupported() && ((BaseCollection)dataGrid.SelectedRows).Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
					}
					if (item.Equals(_saveToFileCommand))
					{
						item.Enabled = _mode == VariablePageMode.Default && string.IsNullOrEmpty(Filter) && ((BindingSource)dataGrid.DataSource).List.OfType<VariableInfoBaseDecorator>().Where((VariableInfoBaseDecorator v) => v.InfoVariable.NameVariable != null)
							.Any();
					}
				}
			}
		}

		/// <summary>
		/// True for container versions 0 and 1, and for any negative value.
		/// </summary>
		private bool IsBooleanModbusFunctionsSupported()
		{
			return _presenter.Document.DeviceDescription.DeviceFamily.VersionContainers < 2;
		}

		/// <summary>
		/// Maps versions 0 and 1 to true and 2 to false; any other value throws
		/// NotSupportedException.
		/// </summary>
		private bool IsCanDuplicateVariableByContainerSystemVersion()
		{
			int versionContainers = _presenter.Document.DeviceDescription.DeviceFamily.VersionContainers;
			switch (versionContainers)
			{
				case 0:
				case 1:
					return true;
				case 2:
					return false;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Disposing components also disposes the BindingSources added to it in InitSources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: a fill panel holds a tab strip docked at the top and the grid filling
		/// the rest. The grid uses single full-row selection, with user row deletion and clipboard
		/// copy disabled. The cell begin-edit, painting and data-error handlers are attached here,
		/// before the constructor code runs.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			panel1 = new System.Windows.Forms.Panel();
			dataGrid = new Nevron.UI.WinForm.Controls.NDataGridView();
			tabStrip = new Nevron.UI.WinForm.Controls.NTabStrip();
			panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)dataGrid).BeginInit();
			SuspendLayout();
			panel1.Controls.Add(dataGrid);
			panel1.Controls.Add(tabStrip);
			panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			panel1.Location = new System.Drawing.Point(0, 0);
			panel1.Name = "panel1";
			panel1.Padding = new System.Windows.Forms.Padding(5, 10, 5, 0);
			panel1.Size = new System.Drawing.Size(562, 352);
			panel1.TabIndex = 0;
			dataGrid.AllowUserToDeleteRows = false;
			dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			dataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			dataGrid.BackgroundColor = System.Drawing.Color.FromArgb(225, 225, 225);
			dataGrid.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			dataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
			dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			dataGrid.GridColor = System.Drawing.Color.FromArgb(180, 180, 180);
			dataGrid.Location = new System.Drawing.Point(5, 30);
			dataGrid.MultiSelect = false;
			dataGrid.Name = "dataGrid";
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			dataGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
			dataGrid.RowHeadersVisible = false;
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGrid.RowsDefaultCellStyle = dataGridViewCellStyle3;
			dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			dataGrid.Size = new System.Drawing.Size(552, 322);
			dataGrid.TabIndex = 0;
			dataGrid.CellBeginEdit += OnCellBeginEdit;
			dataGrid.CellPainting += OnCellPainting;
			dataGrid.DataError += OnDataError;
			tabStrip.Cursor = System.Windows.Forms.Cursors.Default;
			tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			tabStrip.HasArrows = true;
			tabStrip.Location = new System.Drawing.Point(5, 10);
			tabStrip.Margin = new System.Windows.Forms.Padding(0);
			tabStrip.Name = "tabStrip";
			tabStrip.Selectable = true;
			tabStrip.SelectedIndex = -1;
			tabStrip.Size = new System.Drawing.Size(552, 20);
			tabStrip.TabIndex = 1;
			tabStrip.Text = "nTabStrip1";
			tabStrip.Transparent = true;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(panel1);
			base.Margin = new System.Windows.Forms.Padding(2);
			base.Name = "VariablesRemoteDevicePage";
			base.Size = new System.Drawing.Size(562, 352);
			panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)dataGrid).EndInit();
			ResumeLayout(false);
		}
	}
}
