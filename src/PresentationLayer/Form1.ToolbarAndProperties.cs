/*
 * Keeps the main form's toolbars, menus and property panel in step with the active view, the
 * presenter's state and the device link, and handles a set of menu commands. UpdateToolbar pulls
 * (command, flag) pairs from the GetUpdating iterators and passes them to _updateToolbarService,
 * then sets the variable-panel check marks, clock visibility and simulator controls itself.
 * SelectElement replaces the property grid's object and moves the PropertyChanged and DataError
 * subscriptions from the old object to the new one; OnPropertyValueChanged then marks the active
 * document modified. Report turns numeric link codes into status-bar updates. CloseAllDocuments
 * closes scheme tabs modified-first, prompting for each through PreClosingDocumentAsync, and stops
 * at the first cancel.
 */
using AQteck.MessageBox;
using AQteck.SymbolScreen;
using Modbus.Device;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.Serialization;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using STContext;
using Svg;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Класс главной формы приложения.
    /// </summary>
    public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object>>, IDeviceDescriptor
    {
        #region Методы закрытого плана

        /// <summary>
        /// Обновить панель чекбоксов и переключателей.
        /// </summary>
        internal void UpdateToolbar()
        {
            // The iterators passed here are lazy, so their flags are worked out only when the
            // service enumerates them, against the view and presenter state active at that moment.
            _updateToolbarService.UpdateCommandContextEnabledStates(DoCheckProgramming());
            _updateToolbarService.UpdateCommandEnabledStates(GetUpdatingCommands());
            _updateToolbarService.UpdateCommandContextCheckStates(GetUpdatingCheckedCommandContexts());
            _updateToolbarService.UpdateCommandCheckStates(GetUpdatingCheckedCommands());

            // обновление состояния checked у команд панели переменных
            var selectedSchemeDocument = GetActiveView() as IDrawingView;
            // When the active view is not an IDrawingView, document stays null and, through
            // short-circuiting, every flag below is false without touching the view.
            var enabledDrawing = selectedSchemeDocument != null;
            var document = enabledDrawing ? selectedSchemeDocument.Document : null;
            var isLayerOrderExecution = enabledDrawing && DrawingDocument.GetLayerOrderExecution(document) != null;
            // True only for a scheme that is in neither execution-order mode nor simulation; the
            // clock toolbar below is hidden exactly when this is true.
            var disabledVariableTool = enabledDrawing && !isLayerOrderExecution && !selectedSchemeDocument.IsEnabledSimulator;

            // The feedback command is skipped because its check mark comes from menuFeedback in
            // GetUpdatingCheckedCommandContexts; setting it here from IsEnabledVariableTool would
            // overwrite that state.
            foreach (NCommand item in nDockingToolbar3.Commands)
            {
                if (item.Context == menuFeedback)
                {
                    continue;
                }

                var commandCheckedNow = enabledDrawing && selectedSchemeDocument.IsEnabledVariableTool(item);
                // The property is written only when it differs, so a refresh that changes nothing
                // leaves every command untouched.
                if (item.Checked != commandCheckedNow)
                {
                    item.Checked = commandCheckedNow;
                }
            }

            // Example: a scheme in edit mode with the simulator off gives disabledVariableTool
            // true, so the clock stays hidden even if IsEnabledClockSimulator is true; it shows
            // once the simulator runs or the order layer is active.
            var enabledClock = enabledDrawing && !disabledVariableTool && selectedSchemeDocument.IsEnabledClockSimulator;
            if (toolbarClock.Visible != enabledClock)
            {
                toolbarClock.Visible = enabledClock;
            }

            // Views that do not expose a DrawingSimulationService keep whatever values the
            // simulator controls last held.
            if (enabledDrawing && selectedSchemeDocument.GetServiceOfType(typeof(DrawingSimulationService)) is DrawingSimulationService simulator)
            {
                UpdateSimulatorControls(simulator);
            }
        }

        /// <summary>
        /// Синхронизирует элементы управления симулятора с данными из объекта симулятора.
        /// </summary>
        /// <param name="simulator">Объект симулятора, из которого берутся данные для обновления элементов управления.</param>
        private void UpdateSimulatorControls(DrawingSimulationService simulator)
        {
            // A focused combo is skipped so that a toolbar refresh never overwrites text the user
            // is still typing.
            if (!comboPeriod.Focused)
            {
                // Invariant culture keeps the text independent of the user's locale, and the
                // ordinal comparison below prevents rewriting the same text.
                var period = simulator.TimerInterval.ToString(CultureInfo.InvariantCulture);
                if (!string.Equals(period, comboPeriod.ControlText, StringComparison.InvariantCulture))
                {
                    comboPeriod.ControlText = period;
                }
            }

            if (!comboCycleMs.Focused)
            {
                var cycle = simulator.ValueCycleMsWithScale.ToString(CultureInfo.InvariantCulture);
                if (!string.Equals(cycle, comboCycleMs.ControlText, StringComparison.InvariantCulture))
                {
                    comboCycleMs.ControlText = cycle;
                }
            }

            // -1 marks a scale value the switch does not map; in that case the scale combo's
            // selection is left as it is.
            var scaleIndex = -1;
            switch (simulator.ScaleTimeCycle)
            {
                case ScaleTimeCycle.Ms:
                    scaleIndex = 0;
                    break;
                case ScaleTimeCycle.Sec:
                    scaleIndex = 1;
                    break;
                case ScaleTimeCycle.Min:
                    scaleIndex = 2;
                    break;
                case ScaleTimeCycle.Hour:
                    scaleIndex = 3;
                    break;
            }

            // The scale list indexes are assumed to run Ms, Sec, Min, Hour at positions 0 to 3,
            // matching the switch above.
            var cycleScaleComboBox = (NComboBox)comboCycleEd.HostedControl;
            if (scaleIndex >= 0 && cycleScaleComboBox.SelectedIndex != scaleIndex)
            {
                cycleScaleComboBox.SelectedIndex = scaleIndex;
            }

            //  дата
            if (!_commandDateTime.Focused)
            {
                // Same focus rule as the combos: the date picker is not updated while the user
                // edits it, and it is written only when the simulated time differs.
                var datePicker = _commandDateTime.HostedControl as DateTimePicker;
                var dateTimeNow = simulator.GetCurrentDateTime();
                if (dateTimeNow != datePicker.Value)
                {
                    datePicker.Value = dateTimeNow;
                }
            }
        }

        /// <summary>
        /// The elements selected in the active scheme view; none when the active view is not a scheme.
        /// </summary>
        private IEnumerable<Element> GetSelectedElements()
        {
            // OfType drops selected nodes that are not Element, and a null view turns into an
            // empty sequence instead of null.
            return (GetActiveView() as DrawingView)?.Selection.Nodes.OfType<Element>() ?? Enumerable.Empty<Element>();
        }

        /// <summary>
        /// Получить перечисление команд, для которых обновлять состояние.
        /// </summary>
        /// <returns>Перечисление команд, для которых обновлять состояние.</returns>
        private IEnumerable<(NCommandContext context, bool enabled)> GetUpdatingCommandContexts()
        {
            var selectedElements = GetSelectedElements();

            var selectedSchemeDocument = GetActiveView() as IDrawingView;
            var enabledView = selectedSchemeDocument != null;

            var document = enabledView ? selectedSchemeDocument.Document : null;
            // GetLayerOrderExecution returns non-null while the document shows its execution-order
            // layer; editor mode additionally requires the presenter's default state instance.
            var isNotLayerOrderExecution = enabledView && DrawingDocument.GetLayerOrderExecution(document) == null;
            var editorModeEnabled = isNotLayerOrderExecution && _presenter.MainFormState == DefaultMainFormState.Instance;
            var isMacro = enabledView && document is Macro;

            var onlineDebuggingState = _presenter.MainFormState is OnlineDebuggingMainFormState;
            var isSchemeDocument = document is DrawingDocument;
            var deviceIsConnected = _connectedDescription != null;
            var ordereOfExecutionEnabled = (isSchemeDocument && editorModeEnabled) || DrawingDocument.GetLayerOrderExecution(document) != null;

            var deviceDescription = _presenter.GetDeviceDescription();
            // Each pair is a menu context with its flag; feedback is on only for a scheme view
            // whose feedback tool is active.
            yield return (menuFeedback, enabledView && selectedSchemeDocument.IsEnabledFeedbacksTool);

            // Simulator mode is detected by comparing with the singleton state instance, not by
            // type.
            yield return (menuModeSimulator, _presenter.MainFormState == SimulateMainFormState.Instance);

            // True exactly while the active scheme shows its execution-order layer.
            yield return (menuOrderExecution, enabledView && !isNotLayerOrderExecution);

            // The null-conditional plus ?? false gives false for a null view as well as the
            // enabledView check.
            yield return (menuCreateText, enabledView && (selectedSchemeDocument?.IsTextTool ?? false));
        }

        /// <summary>
        /// Возвращает перечисление объектов, указывающих команды, выделенные у обновления их состояния.
        /// </summary>
        /// <returns>Перечисление объектов, указывающих команды, выделенные у обновления их состояния.</returns>
        private IEnumerable<(NCommand command, bool enabled)> GetUpdatingCommands()
        {
            var activeView = GetActiveView();

            var selectedSchemeDocument = activeView as IDrawingView;
            var enabledView = selectedSchemeDocument != null;

            var document = selectedSchemeDocument?.Document;
            // Same derivation as in GetUpdatingCommandContexts: no scheme view, or an active order
            // layer, keeps editorModeEnabled false.
            var isNotLayerOrderExecution = enabledView && DrawingDocument.GetLayerOrderExecution(document) == null;
            var editorModeEnabled = isNotLayerOrderExecution && _presenter.MainFormState == DefaultMainFormState.Instance;
            var isMacro = enabledView && document is Macro;
          
            var onlineDebuggingState = _presenter.MainFormState is OnlineDebuggingMainFormState;
            var isSchemeDocument = document is DrawingDocument;
            var deviceIsConnected = _connectedDescription != null;

            // Execution order can be enabled from edit mode on a scheme, and stays enabled while
            // its layer exists, when editorModeEnabled is false because of that layer.
            var ordereOfExecutionEnabled = (isSchemeDocument && editorModeEnabled) || DrawingDocument.GetLayerOrderExecution(document) != null;

            var deviceDescription = _presenter.GetDeviceDescription();
            // Online debugging needs a connected device, a scheme document, a device with an
            // online debug protocol, and either edit mode or the debugging state already being
            // active.
            yield return (onlineDebuggingCommand, deviceIsConnected && isSchemeDocument && (editorModeEnabled || onlineDebuggingState) && (deviceDescription.OnlineDebugProtocolDescription is not null));
            yield return (commandView, enabledView);
            // These editing commands are available only in the default state with no order layer
            // shown.
            yield return (commandDeviceSettings, editorModeEnabled);
            yield return (deviceSettingsToolbarCommand, editorModeEnabled);
            yield return (commandSort, editorModeEnabled);
            yield return (commandGroup, editorModeEnabled);
            // Save-as-macro additionally requires the active document to be a Macro.
            yield return (saveMacroAsCommand, editorModeEnabled && isMacro);
            yield return (commandOrderExecution, ordereOfExecutionEnabled);
            // Changing target needs a non-empty group name; the short-circuit keeps the presenter
            // from being asked about an empty group, and it must report more than one device in
            // that group.
            var enabledCommandChangeTarget = editorModeEnabled && !string.IsNullOrEmpty(deviceDescription?.GroupName) &&
                                             _presenter.DeviceGroupContainsMultipleDevices(deviceDescription.GroupName);
            yield return (changeTargetCommand, enabledCommandChangeTarget);

            // Start, pause and step are left out of this list, so their enabled state is not
            // driven by the plain is-scheme flag used for the rest of the simulator toolbar.
            foreach (var command in toolbarSimulator.GetCommands(true).Cast<NCommand>().Where(command => command.Context != menuStartSimulator && command.Context != menuPauseSimulator && command.Context != menuStepSimulator))
            {
                yield return (command, isSchemeDocument);
            }
        }

        /// <summary>
        /// Возвращает перечисление объектов, указывающих команды, выделенные у обновления их состояния.
        /// </summary>
        /// <returns>Перечисление объектов, указывающих команды, выделенные у обновления их состояния.</returns>
        private IEnumerable<(NCommandContext context, bool enabled)> GetUpdatingCheckedCommandContexts()
        {
            var idv = GetActiveView() as IDrawingView;
            var enabledView = idv != null;
            var document = enabledView ? idv.Document : null;
            // True when a scheme view is active and no execution-order layer is shown; the order
            // menu below is checked in the opposite case.
            var enabledNotOrderExecution = enabledView && DrawingDocument.GetLayerOrderExecution(document) == null;

            // The && keeps idv from being dereferenced when no scheme view is active.
            yield return (menuFeedback, enabledView && idv.IsEnabledFeedbacksTool);

            yield return (menuModeSimulator, _presenter.MainFormState == SimulateMainFormState.Instance);

            yield return (menuOrderExecution, enabledView && !enabledNotOrderExecution);

            // Checked while the active view's text tool is on, which OnCreateText toggles.
            yield return (menuCreateText, enabledView && idv.IsTextTool);
        }

        /// <summary>
        /// Возвращает перечисление объектов, указывающих команды, выделенные у обновления их состояния.
        /// </summary>
        /// <returns>Перечисление объектов, указывающих команды, выделенные у обновления их состояния.</returns>
        private IEnumerable<(NCommand command, bool enabled)> GetUpdatingCheckedCommands()
        {
            // Check marks follow presenter state: the watch panel's visibility and whether online
            // debugging is the current state.
            yield return (_watchPanelCommand, _presenter.WatchPanelVisible);

            yield return (onlineDebuggingCommand, _presenter.MainFormState is OnlineDebuggingMainFormState);
        }

        /// <summary>
        /// Обновить свойства на панели свойств.
        /// </summary>
        internal void RefreshPanelProperty()
        {
            // Re-reads the values of the object already shown without changing the selection or
            // its event subscriptions.
            propertyGrid.Refresh();
        }

        /// <summary>
        /// Выбрать элемент в панели свойств.
        /// </summary>
        /// <param name="selectableElement">Выбираемый элемент.</param>
        public void SelectElement(ISelectableElement selectableElement)
        {
            // A null element is rejected; the grid's Tag is compared with the argument right
            // after, so null would otherwise match an empty grid.
            if (selectableElement == null)
            {
                throw new ArgumentNullException(nameof(selectableElement));
            }


            // Reselecting the element already shown does nothing, which also avoids subscribing
            // the handlers twice.
            if (selectableElement == propertyGrid.Tag)
            {
                return;
            }

            // The previous object is unsubscribed first, otherwise it would keep refreshing the
            // grid and raising error boxes after another element is selected.
            if (propertyGrid.SelectedObject is INotifyPropertyChanged lastNotifyPropertyChanged)
            {
                lastNotifyPropertyChanged.PropertyChanged -= OnSelectableElementPropertyChanged;
            }

            if (propertyGrid.SelectedObject is IDataErrorPublisher lastDataErrorPublisher)
            {
                lastDataErrorPublisher.DataError -= OnPropertyGridDataError;
            }

            // The presenter maps the selectable element to the object that the grid actually
            // edits; subscriptions below attach to that object, not to the element.
            var elementObject = _presenter.SelectElement(selectableElement);

            // The current form state decides how the object and its title are placed into the
            // grid.
            _presenter.MainFormState.HandleSelectProperty(propertyGrid, selectableElement.Title, elementObject);

            // Tag holds the selectable element itself; the early return above and the title update
            // in OnSelectableElementPropertyChanged both read it.
            propertyGrid.Tag = selectableElement;

            propertyGrid.ExpandAllGridItems();

            // Subscriptions attach only if the new object implements the interfaces, matching the
            // conditional unsubscribe done before the swap.
            if (elementObject is INotifyPropertyChanged currentNotifyPropertyChanged)
            {
                currentNotifyPropertyChanged.PropertyChanged += OnSelectableElementPropertyChanged;
            }

            if (elementObject is IDataErrorPublisher currentDataErrorPublisher)
            {
                currentDataErrorPublisher.DataError += OnPropertyGridDataError;
            }
        }

        /// <summary>
        /// Событие изменения свойства выбранного в панели свойств элемента.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnSelectableElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Обновить PropertpGrid.
            propertyGrid.Refresh();
            // The title is rebuilt from the selected element, since a changed property can change
            // the text the state puts in the grid's title.
            var propertySelectableElement = propertyGrid.Tag as ISelectableElement;
            if (propertySelectableElement == null)
            {
                throw new NotImplementInterfaceException<ISelectableElement>();
            }

            propertyGrid.Text = _presenter.MainFormState.GetElementPropertyGridTitle(propertySelectableElement.Title);
        }

        /// <summary>
        /// Событие возникновения ошибки при вводе данных в PropertpGrid.
        /// </summary>
        /// <param name="o">Источник события.</param>
        /// <param name="message">Сообщение об ошибке.</param>
        private void OnPropertyGridDataError(object o, string message)
        {
            // Errors raised by the edited object are shown as a modal box owned by this form.
            MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }

        /// <summary>
        /// Происходит, когда пользователь изменяет свойство на панели свойств.
        /// </summary>
        /// <param name="s">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            var propertyGrid = s as PropertyGrid;
            // A data error for the changed property stops processing: the message is shown and the
            // document is not marked modified.
            var error = propertyGrid.GetDataError(e.ChangedItem.PropertyDescriptor);
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxEx.Show(error, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
                return;
            }
            // Objects deriving from PropertyBase are told about the change with this form as the
            // argument; other objects get no notification.
            var target = propertyGrid.SelectedObject as PropertyBase;
            if (target != null)
            {
                target.OnPropertyChanged(this);
            }
            // Mono's grid does not rebuild its rows for RefreshProperties.All: the rows that the new value shows or hides follow it now.
            if (RefreshPropertiesAttribute.All.Equals(e.ChangedItem.PropertyDescriptor?.Attributes[typeof(RefreshPropertiesAttribute)]))
                propertyGrid.Refresh();

            // Marking the active document modified is what later makes PreClosingDocumentAsync ask
            // whether to save.
            GetActiveDocument<IDocument>().IsModified = true;
        }

        /// <summary>
        /// Обработка команды программирования устройства.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private async void OnProgramming(object sender, CommandContextEventArgs e)
        {
            // A disabled command does nothing even if the event still arrives.
            if (!e.Context.GetEnabled())
            {
                return;
            }

            try
            {
                // The freeze is lifted in finally, so the command's state is restored even when
                // writing fails.
                _updateToolbarService.FreezeCommandContextState(e.Context, false);

                // Only NotSupportedException is shown to the user here; other exceptions are not
                // caught by this handler.
                await _presenter.WriteProgram(new DefaultErrorStreamOut(this));
            }
            catch (NotSupportedException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                _updateToolbarService.FreezeCommandContextState(e.Context, true);
            }
        }

        /// <summary>
        /// Обрабатывает сообщения о состоянии связи с устройством.
        /// </summary>
        /// <param name="value">Объект, содержащий результат выполнения.</param>
        public void Report(Tuple<int, object> value)
        {
            // Link reports are ignored entirely while the presenter is in offline mode.
            if (_presenter.IsOfflineMode)
            {
                return;
            }

            // Code 1 is a device answer, 0 is no device, 5 is a port status message; any other
            // code changes nothing.
            switch (value.Item1)
            {
                case 1:
                    {
                        // The device name is the first element of the object array, lower-cased
                        // with invariant culture before the target lookup.
                        var deviceName = ((object[])value.Item2)[0].ToString().ToLower(CultureInfo.InvariantCulture);
                        var device = _presenter.GetDeviceTarget(deviceName);
                        var deviceDescription = device?.GetDeviceDescription();
                        SetConnectedDescription(deviceDescription);
                        var message = deviceDescription == null ? Resources.String38 : deviceDescription.Name;
                        // With a known description, the device panel shows its name with the OK
                        // icon; an unknown name drops to the no-device handling of case 0.
                        if (deviceDescription != null)
                        {
                            SetStatusPanelData(statusNameDevice, message, Resources.TurnOffOnlineMode, Resources.OK_16);
                            return;
                        }
                        goto case 0;
                    }

                case 0:
                    // Turns communication off and shows the attention icon with the no-device
                    // message.
                    TurnOffCommunication(Resources.String39, Resources.TurnOffOnlineMode, Resources.StatusAttention_16);
                    break;

                case 5:
                    {
                        var message = value.Item2.ToString();
                        // An empty message means the port is fine and only the OK icon is set.
                        if (string.IsNullOrEmpty(message))
                        {
                            if (statusPanelPort.Image == null || !statusPanelPort.Image.IsEqual(Resources.OK_16))
                            {
                                statusPanelPort.Image = Resources.OK_16;
                            }
                        }
                        else
                        {
                            // The error branch runs only on a change into the attention state, so
                            // repeated errors clear the connection and show a message once, not on
                            // every report.
                            if (statusPanelPort.Image == null || !statusPanelPort.Image.IsEqual(Resources.StatusAttention_16))
                            {
                                SetConnectedDescription(null);

                                statusPanelPort.Image = Resources.StatusAttention_16;

                                messageTool.ShowMessageOnce(new MessageItem(Brand.Current.AppTitle, message, null), OwenSystemImages.Error);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Закрыть все документы.
        /// </summary>
        /// <returns>True - если документы закрыли, False - если нет.</returns>
        public Task<bool> CloseAllDocuments()
        {
            // With no open documents the result is an already completed true task.
            if (dockManager.DocumentManager.Documents.Length == 0)
            {
                return Owen.General.TaskExtensions.GetCompletedTask(new TaskCompletionSource<bool>(), true);
            }

            // A reversed copy is taken so removing documents during the loop does not alter the
            // sequence being iterated.
            var documents = Enumerable.Reverse(dockManager.DocumentManager.Documents).ToArray();

            return CloseDocumentsAsync(documents);
        }

        private async Task<bool> CloseDocumentsAsync(IEnumerable<NUIDocument> documents)
        {
            var manager = dockManager.DocumentManager;

            // Tabs whose client is not an IViewPanel or has no main view are filtered out and stay
            // open; orderby on !IsModified puts modified documents first because false sorts
            // before true.
            var tabs = from document in documents
                        select new { document, panelView = document.Client as IViewPanel }
                into a
                        where a.panelView != null
                        select new { a, drawingView = a.panelView.GetMainView() }
                into a
                        where a.drawingView != null
                        orderby !a.drawingView.Document.IsModified
                        select new { document = a.a.document, drawingView = a.drawingView };

            // orderby buffers the whole query at the first iteration, so the modified-first order
            // is fixed before any document is closed.
            foreach (var tab in tabs)
            {
                var currentDocument = tab.drawingView.Document;

                // A modified document is brought to the front so the save prompt refers to the tab
                // the user sees.
                if (currentDocument.IsModified && manager.ActiveDocument != tab.document)
                {
                    manager.ActiveDocument = tab.document;
                }

                // A cancel stops the whole operation and returns false; tabs already closed in
                // earlier iterations stay closed.
                if (!await PreClosingDocumentAsync(tab.drawingView, true))
                {
                    return false;
                }

                // Closing a project document moves the project state to closed and refreshes the
                // window title.
                if (ProjectDocumentTypeSpecification.Instance.IsSatisfied(tab.drawingView.Document.GetType()))
                {
                    if (_projectInState is OpenedOrCreatedProject openedOrCreatedProject)
                    {
                        _projectInState = openedOrCreatedProject.CloseProject();
                    }

                    UpdateTitleForm();
                }

                // A running compilation is cancelled before the document is removed.
                await _presenter.CancelCompilationTask();

                // The closing handler is detached around RemoveDocument so the document this loop
                // has already handled is not processed by DocumentManager_DocumentClosing again.
                manager.DocumentClosing -= DocumentManager_DocumentClosing;
                manager.RemoveDocument(tab.document);
                manager.DocumentClosing += DocumentManager_DocumentClosing;

                // Scheme documents are also removed from the presenter's scheme collection.
                if (currentDocument is DrawingDocument drawingDocument)
                {
                    _presenter.RemoveDocumentFromSchemeCollection(drawingDocument);
                }
            }
            return true;
        }

        /// <summary>
        /// Предзакрытие документа.
        /// </summary>
        /// <param name="nDrawingView">Активный вид.</param>
        /// <param name="canceled">True - если можно отменить закрытие приложения.</param>
        /// <returns><value>True</value> - если документ можно закрыть.</returns>
        private async Task<bool> PreClosingDocumentAsync(IDocumentContainer nDrawingView, bool canceled)
        {
            if (nDrawingView == null)
            {
                throw new ArgumentNullException(nameof(nDrawingView));
            }

            (nDrawingView as IDrawingView)?.StopSimulator();

            var document = nDrawingView.Document;
            // No prompt is needed for a missing document, one the serialization presenter cannot
            // save, or one without changes; closing is then allowed.
            if (document == null || !_serializationPresenter.CanSerialize(document) || !document.IsModified)
            {
                return true;
            }

            // When cancel is allowed the box offers Yes, No and Cancel, otherwise only Yes and No.
            var result = MessageBoxEx.Show(Resources.String41, Brand.Current.AppTitle, canceled ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, OwenSystemImages.Information, this);
            // Cancel blocks closing, No discards changes and allows it, and Yes falls through to
            // the save below.
            switch (result)
            {
                case DialogResult.Cancel:
                    return false;
                case DialogResult.No:
                    return true;
            }

            // Closing is allowed after the save call whatever it reports.
            await _serializationPresenter.CheckIsModifiedAndSave(canceled, nDrawingView);

            return true;
        }

        /// <summary>
        /// Доступ к подменю "Устройство" и подменю " Помощь". Обработка команды "Информация".
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private async void OnInformationDevice(object sender, CommandContextEventArgs e)
        {
            try
            {
                // The presenter gets the connected description, the device and a callback that
                // shows the information dialog modally over this form.
                await _presenter.ShowDeviceInformation(_connectedDescription,
                    _device,
                    presenter =>
                    {
                        new Information(presenter).ShowDialog(this);
                    }).WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                // Flatten and GetBaseException reduce nested aggregate errors to the innermost
                // cause before it is shown with details.
                _presenter.ShowErrorMessageWithDetails(ex.Flatten().GetBaseException(), this);
            }
        }

        /// <summary>
        /// Обработка команды "О программе".
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnAbout(object sender, CommandContextEventArgs e)
        {
            // The about box is disposed as soon as its modal dialog closes.
            using (AboutBox1 about = new AboutBox1())
            {
                about.ShowDialog(this);
            }
        }

        /// <summary>
        /// Opens the device port before showing the date-time dialog; the finally block disposes
        /// the dialog and closes the port even if the dialog throws.
        /// </summary>
        private void OnReadWriteTime(object sender, CommandContextEventArgs e)
        {
            _device.TryOpenPort();

            DateTimeForm dateTimeForm = new DateTimeForm(this);
            try
            {
                dateTimeForm.ShowDialog(this);
            }
            finally
            {
                dateTimeForm.Dispose();
                _device.TryClosePort();
            }
        }

        public void UpdateTitleForm()
        {
            // The title comes from the current project state and is assigned only when it differs
            // from the current caption.
            var title = _projectInState.GetTitle();
            if (!string.Equals(title, Text, StringComparison.CurrentCulture))
            {
                Text = title;
            }
        }

        /// <summary>
        /// Обработка вставки текст бокса.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnCreateText(object sender, CommandEventArgs e)
        {
            // When the command belongs to a MenuGroup, the group resets its commands before this
            // one is toggled; the reset happens even when no scheme view is active.
            if (e.Command.Context.Properties.Tag is MenuGroup menuGroup)
            {
                menuGroup.ResetCommandsWithClick();
            }

            var currentView = GetActiveView() as DrawingView;
            if (currentView == null)
            {
                return;
            }

            // Each click flips the check mark, and the text tool's enabled state follows it.
            var enable = !e.Command.Checked;

            currentView.TextTool.Enabled = enable;

            e.Command.Checked = enable;
        }

        /// <summary>
        /// Обработка вставки выходной переменной.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnCreateVariableOut(object sender, CommandEventArgs e)
        {
            Element element = null;
            // An unchecked command is being turned on: the group is reset and a writing variable
            // with an empty name is created as the tool's element.
            if (!e.Command.Checked)
            {
                if (e.Command.Context.Properties.Tag is MenuGroup menuGroup)
                {
                    menuGroup.ResetCommandsWithClick();
                }

                element = VariableElementFactory.Instance.CreateWritingElement(string.Empty);
            }

            // Turning the command off passes a null element together with false.
            EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Обработка вставки входной переменной.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnCreateVariableIn(object sender, CommandEventArgs e)
        {
            Element element = null;
            // Same toggle as the output variable, but the created element is a reading variable.
            if (!e.Command.Checked)
            {
                if (e.Command.Context.Properties.Tag is MenuGroup menuGroup)
                {
                    menuGroup.ResetCommandsWithClick();
                }

                element = VariableElementFactory.Instance.CreateReadingElement(string.Empty);
            }

            EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Обработка вставки константы.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnCreateConstant(object sender, CommandEventArgs e)
        {
            Element element = null;
            if (!e.Command.Checked)
            {
                if (e.Command.Context.Properties.Tag is MenuGroup menuGroup)
                {
                    menuGroup.ResetCommandsWithClick();
                }

                // The constant's text is int.MaxValue in "#.#E+00" format, for example 2147483647
                // becomes "2.1E+09", with the current culture's decimal separator.
                element = new ElementConstant(int.MaxValue.ToString("#.#E+00", CultureInfo.CurrentCulture), 0);
                // The constant is initialized before it is handed to the variable tool; the other
                // two handlers pass their factory-made elements straight on.
                element.Initialize(null);
            }

            EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        #endregion Методы закрытого плана
    }
}
