/*
 * Main-form handlers for writing firmware, the status bar, showing and choosing the execution
 * order of function blocks, tooltips, device settings, online debugging and user settings kept in
 * the registry. Most handlers check the active document or command state and then hand the work to
 * `_presenter`. Long-running commands are frozen through `_updateToolbarService` while they run
 * and unfrozen in a `finally` block. Document changes that are only for display run while
 * `ModifiedService` is paused, so they don't mark the project as modified. `TurnOffCommunication`
 * clears the connected description, which sends `WriteFirmwareToDevice` down its dead-device path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using AQteck.InterfaceRs485.Models;
using AQteck.MessageBox;
using AQteck.SymbolScreen;
using Microsoft.Win32;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Ninject;
using Ninject.Syntax;
using Owen.ControlLibrary;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFbd.Messages;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Properties;
using STContext.Messages;
using Svg;
using AQteck.TransportLevel;
using FormPresenter = ProgramRelayFBD.InfrastructureLayer.Adapters.FormPresenter;

namespace ProgramRelayFBD.PresentationLayer
{
	/// <summary>
	/// Главное окно приложения.
	/// </summary>
	public partial class Form1 : NForm, ILibraryView, IFormView, IWindow,
		IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView,
		IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object>>, IDeviceDescriptor {

		#region Form Designer

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit dispose, not when called from a
			// finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Form Code

		/// <summary>
		/// Запись содержимого текущего проекта в устройство.
		/// </summary>
		async Task<bool> WriteFirmwareToDevice() {
			// The Cancel default satisfies definite assignment. When no device is connected the
			// dialog is skipped and the first branch returns, so this default is never read.
			var writeFirmwareResult = DialogResult.Cancel;
			// With no connected description there is no choice to offer, so the dead-device write
			// runs directly. Otherwise the dialog asks, and answering No picks that same
			// dead-device path.
			if (_connectedDescription == null || (writeFirmwareResult = MessageBoxEx.Show(string.Format(Resources.FirmwareUpdateAutoOrManualChoice, _connectedDescription.Name, Resources.No), Brand.Current.AppTitle, MessageBoxButtons.YesNoCancel, OwenSystemImages.Information, this)) == DialogResult.No) {
				return await _presenter.WriteFirmwareToDeadDevice(_device, _connectedDescription).WithAggregatedExceptions();
			}
			// Cancel ends the operation with false and writes nothing.
			if (writeFirmwareResult == DialogResult.Cancel) {
				return false;
			}
			// Only the Yes answer reaches here: the firmware is written to the device that is
			// currently connected.
			return await _presenter.WriteFirmwareToConnectedDeviceAsync(_device, _connectedDescription).WithAggregatedExceptions();
		}

		/// <summary>
		/// Обновить панель времени симуляции.
		/// </summary>
		public void UpdatePanelTimeSimulator(TimeSpan time) {
			// The arguments go to the resource format string in the order days, hours, minutes,
			// seconds, milliseconds. The invariant culture keeps the number formatting the same in
			// every UI language.
			panelTimeSimulator.Text = string.Format(CultureInfo.InvariantCulture, Resources.String202, time.Days, time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
		}

		/// <summary>
		/// Shows the date and time being set by dragging the time panel on the panel's tooltip.
		/// </summary>
		private void UpdateTimePanel() {
			// The helper builds the tooltip text from the date and time chosen while dragging the
			// panel.
			panelTimeSimulator.ToolTipText = _panelTimeSimulatorHelper.ToolText;
		}

		/// <summary>
		/// Сделать видимым чтение по сети.
		/// </summary>
		public void SetVisibleNetReading(bool visibled) {
			// The visibility flag is applied to every command in the context. The two methods
			// below do the same for their own menus.
			Array.ForEach(menuCreateNetReading.GetCommands(), item => { item.Properties.Visible = visibled; });
		}

		/// <summary>
		/// Сделать видимой запись по сети.
		/// </summary>
		public void SetVisibleNetWriting(bool visibled) {
			Array.ForEach(menuCreateNetWriting.GetCommands(), item => { item.Properties.Visible = visibled; });
		}

		/// <summary>
		/// Сделать видимым приведение числа к типу float.
		/// </summary>
		public void SetVisibleToFloat(bool visibled) {
			Array.ForEach(menuToFloat.GetCommands(), item => { item.Properties.Visible = visibled; });
		}

		/// <summary>
		/// Событие изменения типа списка свойств.
		/// </summary>
		void OnPropertySortChanged(object sender, EventArgs e) {
			// The cast assumes this handler is attached only to PropertyGrid instances.
			var propertyGrid = (PropertyGrid)sender;
			propertyGrid.SuspendLayout();
			// CategorizedAlphabetical is mapped down to Categorized, which keeps the category
			// grouping but drops the alphabetical sort inside it. Setting the property raises this
			// event again, but the value is then Categorized, so there is no second change.
			if (propertyGrid.PropertySort == PropertySort.CategorizedAlphabetical) {
				propertyGrid.PropertySort = PropertySort.Categorized;
			}
			propertyGrid.ResumeLayout();
		}

		/// <summary>
		/// Получить выбранную панель статусной строки.
		/// </summary>
		public ProgressBarColor GetStatusPanel(TypeStatusPanel typeStatusPanel) {
			ProgressBarColor result;
			// Each known panel kind maps to one status-bar field. Any other enum value throws
			// NotSupportedException.
			switch(typeStatusPanel) {
			case TypeStatusPanel.Ram:
				result = statusPanelRAM;
				break;
			case TypeStatusPanel.Rom:
				result = statusPanelROM;
				break;
			case TypeStatusPanel.Retain:
				result = statusPanelRetain;
				break;
			case TypeStatusPanel.SystemRetain:
				result = statusPanelSystemRetain;
				break;
			case TypeStatusPanel.SystemRam:
				result = statusPanelSystemRam;
				break;
			case TypeStatusPanel.VisualizationRam:
				result = statusPanelVisualizationRam;
				break;
			case TypeStatusPanel.Stack:
				result = statusPanelStack;
				break;
			case TypeStatusPanel.Variable:
				result = statusPanelVariable;
				break;
			case TypeStatusPanel.FunctionalBlock:
				result = statusPanelFB;
				break;
			default:
				throw new NotSupportedException(Resources.StatusPanelTypeNotSupported);
			}
			return result;
		}

		/// <summary>
		/// Событие при калибровке устройства.
		/// </summary>
		void OnCalibratingDevice(object sender, CommandContextEventArgs e) {
			try {
				// Event handlers called by the manager can surface as TargetInvocationException.
				// Only that type is caught here; any other exception propagates.
				eventManager.Fire(CalibratingDeviceKey, this, EventArgs.Empty);
			} catch(TargetInvocationException ex) {
				// The loop walks down to the innermost exception, so the dialog shows the root
				// message instead of the invocation wrapper.
				Exception innerEx = ex;
				while(innerEx.InnerException != null) {
					innerEx = innerEx.InnerException;
				}
				MessageBoxEx.Show(innerEx.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Error, this);
			}
		}

		/// <summary>
		/// Показать/скрыть очередь выполнения функциональных блоков.
		/// </summary>
		private void OnShowOrderExecution(object sender, CommandContextEventArgs e) {
			var visibleState = e.Context.GetChecked();
			// When the context is unchecked, its menu group, if there is one, resets its commands
			// before the document is handled.
			if (visibleState == false) {
				MenuGroup menuGroup = MenuGroup.GetGroup(e.Context);
				if (menuGroup != null) {
					menuGroup.ResetCommandsWithClick();
				}
			}
			var document = GetActiveDocument<DrawingDocument>();
			if(document == null) {
				return;
			}
			bool state = visibleState;
			// The first command of the context holds the order variants. The ID of each
			// sub-command converts to a GroupOrder value.
			var commandContext = e.Context.GetCommands()[0];
			var modifService = (ModifiedService)document.GetServiceOfType(typeof(ModifiedService));
			// Whether the order layer exists decides the direction. No layer means the order is
			// shown; an existing layer means it is hidden.
			NLayer layer = DrawingDocument.GetLayerOrderExecution(document);
			if(layer == null) {
				GroupOrder groupOrder = GroupOrder.None;
				try {
					// If several sub-commands are checked, the last one in the collection wins.
					foreach(NCommand command in commandContext.Commands) {
						if(command.Checked) {
							groupOrder = (GroupOrder)Enum.ToObject(typeof(GroupOrder), command.Properties.ID);
						}
					}
					// Throwing here sends a missing selection to the ArgumentException handler
					// below. This happens before Pause, so tracking of modifications is untouched.
					if(groupOrder == GroupOrder.None) {
						throw new ArgumentException(string.Empty);
					}
					// Tracking stays paused for as long as the order is shown and is resumed in
					// the hide branch. IsModified is saved and restored around the call so that
					// adding the layer does not mark the project as changed.
					modifService.Pause();
					bool isModified = document.IsModified;
					document.ShowOrderExecution(groupOrder);
					document.IsModified = isModified;
					(document.GetMainView() as DrawingView)?.DisableCopyPasteTool();
					state = true;
				} catch(ArgumentException) {
					MessageBoxEx.Show(Resources.String328, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Error, this);
				} catch(InvalidOperationException ex) {
					// If the layer was never created, the hide branch will not run later, so
					// tracking is resumed here. If the layer exists, tracking stays paused just as
					// after a successful show.
					if(DrawingDocument.GetLayerOrderExecution(document) == null) {
						modifService.Resume();
					}
					MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
				}
			} else {
				document.HideOrderExecution(layer);
				modifService.Resume();
				// Hiding the order ends the paused state, so the program is flagged for an update
				// and the document title is refreshed.
				SetNeedUpdateProgram();
				_presenter.UpdateTitleDocument(document);
				(document.GetMainView() as DrawingView)?.EnableCopyPasteTool();
				state = false;
			}
			// The library bands are disabled while the order is shown. If showing failed, `state`
			// keeps the value read from the context.
			foreach(NNavigationPaneBand band in libraryBrowser.Bands) {
				((NLibraryGroup)band).View.Enabled = !state;
			}
		}


		/// <summary>
		/// Выбрать очередь выполнения функциональных блоков.
		/// </summary>
		void OnSelectOrderExecution(object sender, CommandEventArgs e) {
			var document = GetActiveDocument<DrawingDocument>();
			if(document == null) {
				return;
			}
			// The ID of the clicked command is taken as the GroupOrder value, the same mapping
			// used when the order is toggled.
			GroupOrder groupOrder = (GroupOrder)Enum.ToObject(typeof(GroupOrder), e.Command.Properties.ID);
			NLayer layer = DrawingDocument.GetLayerOrderExecution(document);
			var modifService = (ModifiedService)document.GetServiceOfType(typeof(ModifiedService));
			// Unlike the toggle handler, this handler pauses tracking only for this change, and
			// the finally block resumes it even if an error occurs.
			modifService.Pause();
			try {
				if(layer == null) {
					document.ShowOrderExecution(groupOrder);
				} else {
					document.ReorderExecution(layer, groupOrder);
				}
				// Clearing every sibling and then checking the clicked command works like a radio
				// group. The parent's icon copies the chosen one, so the toolbar shows the current
				// order.
				foreach(NCommand command in e.Command.ParentCommand.Commands) {
					if(command.Checked) {
						command.Checked = false;
					}
				}
				e.Command.Checked = true;
				e.Command.ParentCommand.Properties.ImageInfo.Image = e.Command.Properties.ImageInfo.Image;
			} catch(InvalidOperationException ex) {
				MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
			} finally {
				modifService.Resume();
			}
		}

		/// <summary>
		/// Отображен ли проект в документе.
		/// </summary>
		internal static bool IsProjectDocument(NUIDocument document) {
			// A document counts as a project document only if it has a main view whose document
			// type meets the project type specification.
			var mainView = FormPresenter.GetMainView(document);
			return mainView != null && ProjectDocumentTypeSpecification.Instance.IsSatisfied(mainView.Document.GetType());
		}

		private void OnQueryStateAutoUpdates(object sender, QueryCommandUIStateEventArgs e) {
			// A missing value, or a null result, falls back to "True", so automatic update checks
			// default to on. The value is written by OnAutoCheckUpdatesClick.
			e.Command.Checked = bool.Parse((string)Registry.GetValue(NativeMethods.KeyUserData, "IsUpdates", bool.TrueString) ?? bool.TrueString);
		}

		private async void OnShowComponentManager(object sender, CommandContextEventArgs e) {
			var logPresenter = new HidingOuputLogPresenter(Resources.OperationResults, Resources.Errors, Resources.Successfull);
			var indexFileName = new IndexFileNameIfNeededService();
			var presenter = new ComponentManagerPresenter(_importComponentToProjectService, logPresenter, _readFromFileService, indexFileName);
			var deviceMetaDataReader = new DeviceMetaDataReader();
			// Device templates have to be loaded before the library is filled and the manager
			// window is shown.
			await _importComponentToProjectService.InitializeDeviceTemplates(logPresenter, _readFromFileService, deviceMetaDataReader);
			presenter.LoadLibrary();
			_showComponentManager.Show(_presenter, presenter, logPresenter, this);
		}

		/// <summary>
		/// Экспорт элементов в бинарный файл.
		/// </summary>
		void OnExportElements(object sender, CommandContextEventArgs e) {
			if(exportElements == null) {
				throw new ArgumentNullException(nameof(exportElements), Resources.String536);
			}
			var args = new ActionEventArgs<string>();
			// On success, args.Value holds a path that is opened with its associated program if
			// the user answers Yes. On failure, it holds an optional message that is shown only
			// when it is not empty.
			if(exportElements(this, args)) {
				if(MessageBoxEx.Show(Resources.String359, Brand.Current.AppTitle, MessageBoxButtons.YesNo, OwenSystemImages.Information, this) == DialogResult.Yes) {
					Process.Start(args.Value);
				}
			} else {
				if(!string.IsNullOrEmpty(args.Value)) {
					MessageBoxEx.Show(args.Value, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
				}
			}
		}

		/// <summary>
		/// Событие установки конфигуратора редактора проектов.
		/// </summary>
		void OnSetupEditorProjects(object sender, CommandContextEventArgs e) {
			if(!e.Context.GetEnabled()) {
				return;
			}
			try {
				// The installer path is relative to the application base directory. Failure to
				// start it, such as a missing file, arrives as Win32Exception and is shown to the
				// user.
				Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Setup\EditorProjectsLogic.exe"));
			} catch(System.ComponentModel.Win32Exception ex) {
				MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
			}
		}

		/// <summary>
		/// Нажатие кнопки "Справка".
		/// </summary>
		void OnHelp(object sender, CommandEventArgs e) {
			Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, Brand.Current.GetHelpHomePage());
		}

		/// <summary>
		/// Установить описание tooltip'а.
		/// </summary>
		public void SetControlTooltip(Control view, string title = null, string content = null) {
			if(view == null) {
				throw new ArgumentNullException(nameof(view));
			}
			// The title is wrapped in bold tags. Two line breaks separate the content from the
			// fixed resource text only when content is not empty. For example, null content gives
			// just the resource text.
			nTooltip1.Heading.Text = "<b>" + title + "</b>";
			nTooltip1.Content.Text = content + (string.IsNullOrEmpty(content) ? string.Empty : "<br/><br/>") + Resources.String489;
			nTooltip1.SetTooltip(view);
		}

		/// <summary>
		/// Сбросить описание tooltip'а.
		/// </summary>
		public void ResetControlTooltip() {
			nTooltip1.RemoveTooltip(true);
		}

		void OnTableVariables(object sender, CommandContextEventArgs e) {
			// Disabled contexts are ignored, because the handler can still be called through
			// shortcuts.
			if(!e.Context.GetEnabled()) {
				return;
			}
			var document = GetActiveDocument<DrawingDocument>();
			if(document == null) {
				return;
			}
			_presenter.ShowVariablesTable(document, Resources.String419);
			RefreshPanelProperty();
			SetNeedUpdateProgram();
		}

		private async void OnDeviceSettingsClick(object sender, CommandEventArgs e) {
			// The command is frozen so it cannot be started twice. Device discovery is stopped
			// while the dialog is open and restarted at the end.
			_updateToolbarService.FreezeCommandState(e.Command, false);

			await _presenter.EndDiscoveringDevices();

			string error = null;
			var deviceSettingsView = new DeviceSettingsView();
			try {
				_presenter.ShowDeviceSettings(
					view: deviceSettingsView,
					wnd: this,
					showProgressForm: new ShowProgressForm(this, deviceSettingsView)
				);

				propertyGrid.Refresh();
				SetNeedUpdateProgram();
			} catch(IOException ex) {
				// For IO and argument errors the base exception message is shown. For a type-load
				// error the exception's own message is shown.
				error = ex.GetBaseException().Message;
			} catch(ArgumentException ex) {
				error = ex.GetBaseException().Message;
			} catch(TypeLoadException ex) {
				error = ex.Message;
			} finally {
				// The command is unfrozen and the view disposed whatever the outcome. The error
				// dialog is shown only after this cleanup.
				_updateToolbarService.UnfreezeCommandState(e.Command);

				deviceSettingsView.Dispose();
			}

			if(!string.IsNullOrEmpty(error)) {
				MessageBoxEx.Show(error, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Error, this);
			}

			await _presenter.BeginDiscoveringDevices(null);
		}

		/// <summary>
		/// Сброс настроек свойств.
		/// </summary>
		void OnResetProperty(object sender, EventArgs e) {
			var target = propertyGrid.SelectedObject;
			// When no grid item is selected, nothing is reset.
			var propertyDescriptor = propertyGrid.SelectedGridItem?.PropertyDescriptor;
			if(propertyDescriptor != null) {
				propertyDescriptor.ResetValue(target);
				propertyGrid.Refresh();
			}
		}

		/// <summary>
		/// Нажатие кнопки "Сохранить макрос как".
		/// </summary>
		private async void OnSaveMacroAs(object sender, CommandEventArgs e) {
			try {
				// NotSupportedException is shown as information with only its message. Any other
				// failure is shown with its full exception text.
				await _serializationPresenter.SaveMacroAs(this, _presenter, new EnterNewMacroNameService());
				RefreshPanelProperty();
			} catch(NotSupportedException ex) {
				MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, this);
			} catch(Exception ex) {
				MessageBoxEx.Show(ex.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
			}
		}

		/// <summary>
		/// Нажатие кнопки "Свойства элемента".
		/// </summary>
		void OnMenuProperties(object sender, CommandContextEventArgs e) {
			// An auto-hidden panel only flashes the grid, a docked panel is activated, and any
			// other state docks and shows the panel.
			switch(panelProperty.DockState) {
			case DockState.AutoHideLeft:
			case DockState.AutoHideRight:
				_presenter.FlashControl(propertyGrid, (Control)GetActiveView());
				break;
			case DockState.Docked:
				panelProperty.Activate();
				break;
			default:
				_presenter.ShowDockingPanel(panelProperty);
				break;
			}
		}

		/// <summary>
		/// Событие при нажатии кнопки "Автоматическая проверка обновлений".
		/// </summary>
		void OnAutoCheckUpdatesClick(object sender, CommandEventArgs e) {
			// The new checked state is stored under "IsUpdates", the same value that
			// OnQueryStateAutoUpdates reads back and parses.
			var state = !e.Command.Checked;
			e.Command.Checked = state;
			Registry.SetValue(NativeMethods.KeyUserData, "IsUpdates", state);
		}

		/// <summary>
		/// Извлечь текущую выбранную культуру.
		/// </summary>
		internal static CultureInfo GetSelectedCulture() {
			var defaultData = Resources.Rus;
			CultureInfo cultureInfo = null;
			try {
				// If the stored name is invalid or unsupported, or reading it raises IOException,
				// cultureInfo stays null and the resource default is used.
				cultureInfo = new CultureInfo((string)Registry.GetValue(NativeMethods.KeyUserData, "language", defaultData));
			} catch(ArgumentException) {
			} catch(NotSupportedException) {
			} catch(IOException) {
			}
			return cultureInfo ?? new CultureInfo(defaultData);
		}

		private void OnChangeTargetPlatform(object sender, CommandEventArgs e) {
			// Yes saves the project first, No continues without saving, and Cancel leaves the
			// platform unchanged.
			switch(MessageBoxEx.Show(Resources.ChangePlatformSaveMessage, Brand.Current.AppTitle, MessageBoxButtons.YesNoCancel, OwenSystemImages.Information, this)) {
			case DialogResult.Cancel:
				return;
			case DialogResult.Yes:
				menuSave.Execute();
				break;
			}
			try {
				_presenter.ChangeTargetPlatform(new ChangeProjectPlatformService());
			} catch(ApplicationException ex) {
				MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
			}
		}

		private void TurnOffCommunication(string text, string tooltip, Image image) {
			// Clearing the connected description makes the next firmware write take the
			// dead-device path.
			SetConnectedDescription(null);
			SetStatusPanelData(statusNameDevice, text, tooltip, image);
		}
		
		private void TurnOnCommunication() {
			SetStatusPanelData(statusNameDevice, Resources.DiscoveringDevice, Resources.TurnOffOnlineMode, Resources.StatusON_16);
		}

		private void SetStatusPanelData(NButton panelButton, string text, string tooltip, Image image) {
			// If the text is unchanged, the update is skipped entirely, so a new tooltip or image
			// that comes with the same text is not applied.
			if(string.Equals(panelButton.Text, text, StringComparison.CurrentCulture)) {
				return;
			}
			panelButton.Text = text;
			panelButton.ButtonProperties.TooltipInfo.ContentText = tooltip;
			panelButton.Image = image;
		}

		private void OnOfflineModeQueryUIState(object sender, QueryCommandUIStateEventArgs e) {
			e.Command.Checked = _presenter.IsOfflineMode;
		}

		private void OnOfflineModeClick(object sender, CommandEventArgs e) {
			// The click is forwarded to the clickable panel registered for the device-name panel.
			// If none is registered, nothing happens.
			if(!_clickableStatusPanels.TryGetValue(statusNameDevice, out var clickableStatusPanel)) {
				return;
			}
			clickableStatusPanel.Execute();
		}

		private void OnCreateKeyFileClick(object sender, CommandEventArgs e) {
			_presenter.CreateKeyFile(this);
		}

		internal void EnableSimulateModeMenu() {
			_updateToolbarService.UnfreezeCommandContextState(menuModeSimulator);
		}

		internal void DisableSimulateModeMenu() {
			_updateToolbarService.FreezeCommandContextState(menuModeSimulator, false);
		}

		void OnProjectPropertiesClick(object sender, CommandContextEventArgs e) {
			_presenter.ShowProjectProperties();
		}

		/// <inheritdoc />
		public DeviceDescription GetDeviceDescription() => _presenter.GetDeviceDescription();

		private async void OnSwitchOnlineDebugging(object sender, CommandEventArgs e) {
			if(!e.Command.Enabled) {
				return;
			}
			// This check runs before the command is frozen, so a missing project document or main
			// view throws without leaving the command frozen.
			var drawingView = (DrawingView?)GetProjectDocument()?.GetMainView() ?? throw new InvalidOperationException();
			_updateToolbarService.FreezeCommandState(e.Command, false);
			try {
				// The current form state decides the direction: online debugging is turned off if
				// it is active and turned on otherwise.
				if(_presenter.MainFormState is OnlineDebuggingMainFormState) {
					_presenter.DisableOnlineDebugMode(drawingView);
				} else {
					await _presenter.EnableOnlineDebugMode(drawingView).WithAggregatedExceptions();
				}
			} catch(AggregateException ex) {
				// Cancellation is swallowed silently. Any other root exception is shown with its
				// full text.
				var innerException = ex.Flatten().GetBaseException();
				if(!(innerException is OperationCanceledException) && innerException != null) {
					MessageBoxEx.Show(innerException.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Error, this);
				}
			} finally {
				_updateToolbarService.UnfreezeCommandState(e.Command);
			}
		}

		/// <summary>
		/// Создать пользовательский набор инструментов.
		/// </summary>
		NDockingToolbar CreateUserFunctionsToolbar() {
			// The toolbar is placed in row 1 with 24×24 images. The macro command gets its
			// 24-pixel icon to match before the experimental commands are added.
			var result = new NDockingToolbar {
				PrefferedRowIndex = 1,
				RowIndex = 1
			};
			result.ImageSize = new Size(24, 24);
			menuNewMacro.Properties.ImageInfo.Image = Resources.MacrosCreate_24;
			result.Commands.AddRange(GetExperimentalCommands().ToArray());
			return result;
		}
		#endregion
	}
}
