/*
 * Manages the main form's documents: creating, opening, saving and closing the project drawing and
 * its macro documents, reacting to their Modified events, and keeping the status-bar panels in a
 * fixed column order. Changes to an opened or created project go through SetNeedUpdateProgram,
 * which hands UpdateUserProgramAsync to the presenter to run after a delay. That callback builds
 * the program from the first scheme document and writes it to the device through a firmware-update
 * presenter. Closing is staged: closing the project tab also closes every other tab, each closed
 * tab disposes its drawing and view, and removing the last tab triggers OnClosedAllDocuments. Form
 * closing is cancelled first and repeated only after all documents have closed successfully.
 */
using AQteck.InterfaceRs485;
using AQteck.MessageBox;
using AQteck.SymbolScreen;
using AQteck.TransportLevel;
using CommandProcessor;
using MasterModbus.Messages;
using Ninject;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Serialization;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.General;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.Macros;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using Owen.DeviceContainersVer2;
using Simulator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ProgramRelayFBD.PresentationLayer
{
    public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object>>, IDeviceDescriptor
    {



        /// <summary>
        /// Works only on the UI thread and only while the project state is an
        /// OpenedOrCreatedProject; otherwise it throws or returns. The presenter receives
        /// UpdateUserProgramAsync plus the delay in timeout. Any failure is flattened to its base
        /// inner exception and written with SetErrorMessage, so nothing escapes this async void
        /// method.
        /// </summary>
        private async void SetNeedUpdateProgram(int timeout)
        {
            // A call from any other thread is rejected outright instead of being marshalled to the
            // UI thread.
            if (InvokeRequired == true)
                throw new InvalidOperationException();

            if (!(_projectInState is OpenedOrCreatedProject))
                return;
            // Clears the previous status text so an old message is not left next to the new update
            // attempt.
            ResetStatusMessage();
            try
            {
                await _presenter.UpdateProgramWithDelayAsync(UpdateUserProgramAsync, timeout).WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                // Flatten unrolls nested aggregates, so the innermost cause reaches the status
                // line instead of a wrapper exception.
                SetErrorMessage(ex.Flatten().GetBaseInnerException().ToString());
                
            }



        }


        /// <summary>
        /// Runs as the presenter's delayed callback. It wraps the project in a write request and
        /// sends it through a new PresenterFirmwareUpdate that uses the shared _messageSender. The
        /// form acts both as the request's descriptor proxy and as the second argument to
        /// UpdateProgramAsync. Cancellation is swallowed, so an aborted update ends silently. Other
        /// exceptions leave this method.
        /// </summary>
        private async Task UpdateUserProgramAsync(CancellationToken cancellationToken)
        {
            try
            {
                var presenter = new PresenterFirmwareUpdate(_messageSender);
                var reqProject = new RequestWriteProjectToDevice
                {
                    DescriptorProxy = this,
                    Project = CreateProgramFileMemoryAdapter()
                };

                // ConfigureAwait(true) keeps the continuation on the UI thread so SetStatusMessage
                // can touch controls. The status is set only when the update returns true.
                if (await presenter.UpdateProgramAsync(reqProject, this, cancellationToken).ConfigureAwait(true))
                    SetStatusMessage(Resources.String578);
            }
            catch (OperationCanceledException)
            {
            }

        }

        /// <summary>The project's program, to be built into memory.</summary>
        private ProgramFileMemoryAdapter CreateProgramFileMemoryAdapter()
        {
            // Pairs the project document with the presenter. If no scheme document is open, a null
            // document is passed.
            return new ProgramFileMemoryAdapter(GetProjectDocument(), _presenter);
        }

        public DomainLayer.Interfaces.IDateTimeProvider GetSimulatorDateTimeProvider()
        {
            return _simulatorDateTimeProvider;
        }

        public NDockingToolbar GetToolbarByName(string toolbarName)
        {
            // Searches only docking toolbars and ignores case. Returns null when no toolbar has
            // that name.
            return nCommandBarsManager1.Toolbars.OfType<NDockingToolbar>().FirstOrDefault(item => String.Equals(item.Name, toolbarName, System.StringComparison.OrdinalIgnoreCase));
        }

        public void AddCommandContext(NCommandContext commandContext)
        {
            nCommandBarsManager1.Contexts.Add(commandContext);
        }

        public IEnumerable<NUIDocument> GetAllOpenDocuments()
        {
            return dockManager.DocumentManager.Documents;
        }

        public T GetActiveDocument<T>() where T : class
        {
            // Returns null when there is no active view or when its document is not of type T.
            return GetActiveView()?.Document as T;
        }



        public DrawingDocument GetProjectDocument()
        {
            // The project is taken to be the first scheme document the presenter returns. Returns
            // null when none is open.
            return _presenter.GetSchemeDocuments().FirstOrDefault();
        }

        public IDocumentContainer GetActiveView()
        {
            // The presenter maps the active dock document to its main content view.
            return FormPresenter.GetMainView(dockManager.DocumentManager.ActiveDocument);
        }

        public DrawingView GetDuplicateView(NUIDocument document)
        {
            // A duplicate view exists only as a named child control of the document's client, so
            // without a client there is nothing to search.
            if (document == null || document.Client == null)
                return null;
            // Searches recursively by the name held in Resources.DuplicateView. The first match
            // wins, and a match that is not a DrawingView yields null.
            var controlsArray = document.Client.Controls.Find(Resources.DuplicateView, true);
            if (controlsArray.Length == 0)
                return null;
            return controlsArray[0] as DrawingView;
        }

        public void PauseHelloWindow()
        {
            // Pairs with ResumeHelloWindow; both forward to the hello-form presenter.
            _helloFormPresenter.BreakHelloWindow();
        }

        public void ResumeHelloWindow()
        {
            _helloFormPresenter.ResumeHelloWindow();
        }

        public void AttachToModifiedEvent(NDrawingDocument doc)
        {
            // Must be balanced by DetachFromModifiedEvent. Subscribing the same document twice
            // would run PerformModifiedHandler twice for each change.
            doc.Modified += document_Modified;
        }

        public void DetachFromModifiedEvent(NDrawingDocument doc)
        {
            doc.Modified -= document_Modified;
        }


        /// <summary>
        /// A change in any document that is not the project document also marks the project as
        /// modified, so the project counts as changed whenever one of its other documents does.
        /// Then, if the changed document is an IDocument that the serialization presenter can save,
        /// its tab title is refreshed.
        /// </summary>
        public void PerformModifiedHandler(NDrawingDocument document)
        {
            if (!ProjectDocumentTypeSpecification.Instance.IsSatisfied(document.GetType()))
            {
                var pDoc = GetProjectDocument();
                // Sets the flag only when it is clear, so repeated edits do not set it again.
                if (pDoc != null && !pDoc.IsModified)
                    pDoc.IsModified = true;
            }

            var docIsModified = document as IDocument;
            if (docIsModified != null && _serializationPresenter.CanSerialize(docIsModified))
            {
                _presenter.UpdateTitleDocument(docIsModified);
            }
        }

        internal void document_Modified(NDocumentEventArgs args)
        {
            var document = args.Document;
            // The cast throws if a non-drawing document raises this event. AttachToModifiedEvent
            // subscribes only NDrawingDocument instances.
            PerformModifiedHandler((NDrawingDocument)document);
        }



        /// <summary>
        /// Closing is always cancelled first and then retried. After the main-form state is reset,
        /// CloseAllDocuments runs. Only if it reports true does the continuation save panel
        /// visibility and layout, unsubscribe this handler and call Close again. Unsubscribing
        /// before that Close keeps the second close from returning here. The continuation runs on
        /// _currentTaskScheduler and is skipped if CloseAllDocuments failed, which leaves the form
        /// open.
        /// </summary>
        private async void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Set before the first await, while the closing event is still being raised; only this
            // synchronous part is seen by the caller.
            e.Cancel = true;
            await _presenter.MainFormState.ResetState(this).WithAggregatedExceptions();
            CloseAllDocuments().ContinueWith(t =>
            {
                if (t.Result)
                {
                    // Visibility is recorded before the panel is hidden; otherwise it would always
                    // be stored as hidden.
                    ConfigApplication.Instance.VariablesPanelVisible = _variablesPanel.Visible;
                    _presenter.MainFrameFacade.HideDockPanel(_variablesPanel);
                    ConfigPanels.SaveConfig(this);
                    FormClosing -= OnFormClosing;
                    Close();
                }
            }, CancellationToken.None, TaskContinuationOptions.NotOnFaulted, _currentTaskScheduler);

            e.Cancel = true;
        }

        /// <summary>
        /// Runs once the form is gone: it releases the message tool, ends device discovery and
        /// disposes the event manager.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            messageTool?.Dispose();
            _presenter.EndDiscoveringDevices();
            eventManager.Dispose();
        }

        public void ShowStatusPanel(Control toolStripItem)
        {
            ShowStatusPanel(toolStripItem, true);
        }

        /// <summary>
        /// Puts a status panel into the single-row table at the column given by its position in a
        /// fixed list, so panels keep the same left-to-right order whatever order they are shown
        /// in. A panel that is already shown is ignored. Passing performLayout as false lets a
        /// caller batch several changes under its own layout suspension.
        /// </summary>
        private void ShowStatusPanel(Control toolStripItem, bool performLayout)
        {
            if (stripTableLayoutPanel.Controls.IndexOf(toolStripItem) >= 0)
                return;

            if (performLayout)
                stripTableLayoutPanel.SuspendLayout();

            // Fixed column order. For example, statusPanelFB is fifth in the list, so it goes to
            // column 4, and statusPanelRAM, eleventh, goes to column 10.
            var orderIndex = new List<Control>
                {
                    statusPanelMessage,
                    panelTimeSimulator,
                    statusPanelVisualizationRam,
                    statusPanelSystemRam,
                    statusPanelFB,
                    statusPanelVariable,
                    statusPanelStack,
                    statusPanelSystemRetain,
                    statusPanelRetain,
                    statusPanelROM,
                    statusPanelRAM
                }.IndexOf(toolStripItem);
            stripTableLayoutPanel.Controls.Add(toolStripItem, orderIndex, 0);

            if (performLayout)
            {
                // ResumeLayout(true) performs the pending layout at once, and Invalidate repaints
                // the strip.
                stripTableLayoutPanel.ResumeLayout(true);
                stripTableLayoutPanel.Invalidate();
            }
        }

        public void HideStatusPanel(Control toolStripItem)
        {
            HideStatusPanel(toolStripItem, true);
        }

        /// <summary>
        /// Mirror of ShowStatusPanel: it removes the panel only if present. The control is only
        /// removed, not disposed, so it can be shown again later at its fixed column.
        /// </summary>
        public void HideStatusPanel(Control toolStripItem, bool performLayout)
        {
            if (stripTableLayoutPanel.Controls.IndexOf(toolStripItem) < 0)
                return;
            if (performLayout)
                stripTableLayoutPanel.SuspendLayout();

            stripTableLayoutPanel.Controls.Remove(toolStripItem);

            if (performLayout)
            {
                stripTableLayoutPanel.ResumeLayout(true);
                stripTableLayoutPanel.Invalidate();
            }
        }

        /// <summary>
        /// The command's Tag carries the StatusPanelState that links it to a panel; commands
        /// without one are ignored. The new state is the inverse of the current check mark. It is
        /// applied to the panel, to the check mark and to stateStatusPanels under the panel's type.
        /// </summary>
        private void OnStatusPanelClick(object sender, CommandEventArgs e)
        {
            var state = e.Command.Properties.Tag as StatusPanelState;
            if (state == null)
                return;

            bool currentState = !e.Command.Checked;
            if (currentState)
                ShowStatusPanel(state.Panel);
            else
                HideStatusPanel(state.Panel);

            e.Command.Checked = currentState;

            StatusPanelState.SetVisibled(ref stateStatusPanels, state.TypePanel, currentState);
        }

        /// <summary>
        /// Before the menu opens, each check mark is reset from whether its panel currently has a
        /// parent, that is, whether it sits in the status strip. This keeps the marks right even if
        /// panels were shown or hidden elsewhere.
        /// </summary>
        private void CommandStatusPanels_Popup(object sender, CommandEventArgs e)
        {
            foreach (NCommand item in commandStatusPanels.Commands)
            {
                var state = item.Properties.Tag as StatusPanelState;
                if (state != null)
                {
                    item.Checked = state.Panel.Parent != null;
                }
            }
        }

        /// <summary>
        /// The view panel may veto the close by setting Cancel in OnClosing; the user is then
        /// informed and the tab stays. Otherwise the dock manager's own close is cancelled and
        /// CloseDocumentsAsync does the work. Closing the project tab also closes every non-project
        /// tab.
        /// </summary>
        private async void DocumentManager_DocumentClosing(object sender, DocumentCancelEventArgs e)
        {
            (e.Document.Client as IViewPanel)?.OnClosing(e);
            if (e.Cancel == true)
            {
                MessageBoxEx.Show(Resources.ShouldDisableSimulatorBeforeCloseTab, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Information, this);
                return;
            }
            var documents = new List<NUIDocument> { e.Document };
            if (IsProjectDocument(e.Document))
            {
                // Inserted at index 0 so the other tabs close before the project. For example,
                // tabs [Project, MacroA, MacroB] with Project closing give [MacroA, MacroB,
                // Project].
                documents.InsertRange(0, dockManager.DocumentManager.Documents.Where(item => IsProjectDocument(item) == false));
            }

            try
            {
                // Cancelled before the await so the docking manager does not remove the tab
                // itself; CloseDocumentsAsync decides what closes.
                e.Cancel = true;
                await CloseDocumentsAsync(documents);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, this);
            }

        }

        /// <summary>
        /// Tears down a closed tab. It clears the tab's events, then, when the main view is a
        /// DrawingView, disposes its drawing document and the view. It ends work on the project
        /// only for the project tab. The client control is disposed last. When no tabs remain,
        /// ClosedAllDocumentsKey is fired and the form-wide reset runs.
        /// </summary>
        private void DocumentManager_DocumentClosed(object sender, DocumentEventArgs e)
        {
            e.Document.ClearEvents();
            if (FormPresenter.GetMainView(e.Document) is DrawingView drawView)
            {
                var dd = drawView.GetDrawingDocument();
                if (dd != null)
                {
                    // Only the project tab ends the project; closing a macro tab leaves the
                    // project open.
                    if (IsProjectDocument(e.Document))
                        _presenter.FinishWorkOnProject();

                    dd.Dispose();
                }

                drawView.Dispose();
            }

            e.Document.Client?.Dispose();

            if (dockManager.DocumentManager.Documents.Length == 0)
            {
                eventManager.Fire(ClosedAllDocumentsKey, this, EventArgs.Empty);
                OnClosedAllDocuments();
            }
        }

        /// <summary>
        /// Returns the form to its no-project state. It resets the main state and the property grid
        /// selection, calls Reset on the nine usage status panels (the message and simulator-time
        /// panels are left alone), removes all event aggregator handlers, and resets
        /// _stContextProcessorProxy. It then clears the drawing repository, closes the project in
        /// the presenter and rebuilds the panel commands.
        /// </summary>
        private async void OnClosedAllDocuments()
        {
            await _presenter.MainFormState.ResetState(this);
            _presenter.MainFormState.HandleSelectProperty(propertyGrid, String.Empty, null);
            statusPanelRAM.Reset();
            statusPanelROM.Reset();
            statusPanelRetain.Reset();
            statusPanelSystemRetain.Reset();
            statusPanelStack.Reset();
            statusPanelVariable.Reset();
            statusPanelFB.Reset();
            statusPanelSystemRam.Reset();
            statusPanelVisualizationRam.Reset();

            // Drops every subscription, including those of documents that no longer exist.
            _eventAggregator.RemoveAllHandlers();
            _stContextProcessorProxy.Reset();

            ResetStatusMessage();
            _curActiveView = null;
            _drawingDocumentRepo.Clear();
            _presenter.CloseProject();
            _panelCommandsController.ReplaceCommands(viewCommand.Commands, CreatePanelCommands());
        }

        /// <summary>
        /// Only tabs whose client is an IViewPanel take part. For them, the presenter switches the
        /// active document context, together with the library presenter, and points the variables
        /// watch panel at the new tab.
        /// </summary>
        private void DocumentManager_ActiveDocumentChanged(object sender, DocumentEventArgs e)
        {
            var document = e.Document.Client as IViewPanel;
            if (document == null)
                return;
            _presenter.OnActiveDocumentChanged(document, _presenterLibrary);
            _presenter.ChangeCurrentVariablesWatch(_watchPanel);
        }

        /// <summary>
        /// Freezes the command context's state while the project is created and unfreezes it in
        /// finally, even after an error. An ApplicationException is shown as a plain message; any
        /// other exception goes to the detailed error dialog.
        /// </summary>
        private async void OnNewDocument(object sender, CommandContextEventArgs e)
        {
            var commandContext = e.Context;
            if (commandContext.GetEnabled() == false)
                return;
            _updateToolbarService.FreezeCommandContextState(commandContext, false);
            try
            {
                await CreateNewProjectAsync().WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                var exBase = ex.Flatten().GetBaseException();
                if (exBase is ApplicationException)
                    MessageBoxEx.Show(exBase.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                        OwenSystemImages.Exclamation, this);
                else
                    _presenter.ShowErrorMessageWithDetails(exBase);
            }
            finally
            {
                _updateToolbarService.UnfreezeCommandContextState(commandContext);
            }
        }

        /// <summary>
        /// Order matters. All open documents must close first, and a refusal aborts. Device
        /// discovery is ended before the user picks a device and restarted at the end whether or
        /// not one was picked. If device selection returns null, no project is built, but
        /// SetNeedUpdateProgram is still called.
        /// </summary>
        private async Task CreateNewProjectAsync()
        {
            if (await CloseAllDocuments().WithAggregatedExceptions() == false)
                return;
            await _presenter.EndDiscoveringDevices().WithAggregatedExceptions();
            var device = _presenter.SelectDevice();
            if (device != null)
            {
                // Clears module descriptions left from a previous project before the new one is
                // built.
                listModuleDescriptions.Clear();
                using (new WaitCursor(this))
                {
                    var project = _presenter.CreateNewProject(device);
                    // Becomes the current state that SetNeedUpdateProgram checks before scheduling
                    // an update.
                    _projectInState = project;
                    _presenter.UpdateTitleDocument(project.Document);
                    // The panel took the sheet's size when its tab opened, before the sheet was fitted to its pins.
                    RefreshPanelProperty();
                    UpdateTitleForm();
                    _panelCommandsController.ReplaceCommands(viewCommand.Commands, CreatePanelCommands());
                }
            }
            SetNeedUpdateProgram();
            _presenter.BeginDiscoveringDevices(null);
        }

        /// <summary>
        /// Creates a macro for the device of the presenter's macro target; without a target,
        /// nothing happens. The dialog only confirms: only a Cancel result is checked, and the
        /// dialog is disposed before creation starts. The new macro gets a paste service with
        /// macro-specific variable validators and adapters plus the shared import service. It opens
        /// in its own tab and is linked to this form for program updates.
        /// </summary>
        private void OnNewMacro(object sender, CommandContextEventArgs e)
        {
            var device = _presenter.GetMacroTarget()?.GetDeviceDescription();
            if (device == null)
                return;
            using (var dialog = new FormCreateMacro(device))
            {
                if (dialog.ShowDialog(this) == DialogResult.Cancel)
                    return;
            }

            using (new WaitCursor(this))
            {
                var macro = MacroFactory.Instance.CreateMacro(device);
                macro.ServiceManager.AddService(new DocumentPasteService(DomainLayer.Services.PasteToDiagram.CanSupportVariableValidator.GetVariableValidatorsForMacro(device),
                                                                    DomainLayer.Services.PasteToDiagram.VariableToProjectAdapter.GetVariableAdaptersForMacro(), _importComponentToProjectService));
                _presenter.AddTabOfMacroDocument(macro, macro.Title, true);
                _presenter.UpdateTitleDocument(macro);
                macro.SetUpdateProgramService(this);
            }
        }

        /// <summary>
        /// Returns the serialization presenter's save task for the view's document, leaving error
        /// handling to the caller.
        /// </summary>
        public Task SaveView(IDocumentContainer view)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            return _serializationPresenter.SaveDocumentAsync(view.Document);
        }

        /// <summary>
        /// The context is disabled and its state frozen around the save call. SaveView's task is
        /// not awaited, so finally runs once the save has been started. Errors from that task are
        /// shown through the HandleException callback.
        /// </summary>
        private void OnSaveDocument(object sender, CommandContextEventArgs e)
        {
            if (e.Context.GetEnabled() == false)
                return;
            _updateToolbarService.FreezeCommandContextState(e.Context, false);
            e.Context.SetEnabled(false);
            Focus();
            try
            {
                SaveView(GetActiveView()).HandleException(ex =>
                {
                    MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                        OwenSystemImages.Exclamation, this);
                });
            }
            finally
            {
                e.Context.SetEnabled(true);
                _updateToolbarService.UnfreezeCommandContextState(e.Context);
            }
        }

        /// <summary>
        /// Refuses silently when the context is disabled. It also refuses while any open document
        /// has a simulator enabled; in that case the user is told and false is returned.
        /// </summary>
        private bool CanSaveProject(NCommandContext commandContext)
        {
            if (commandContext.GetEnabled() == false)
                return false;
            if (_presenter.AnySimulatorEnabled(GetAllOpenDocuments()) == false)
                return true;
            MessageBoxEx.Show(Resources.String652, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, this);
            return false;
        }

        /// <summary>
        /// Saves the project document, passing its IsNewDocument flag where OnSaveAsProject passes
        /// true. An InvalidOperationException or NotSupportedException thrown while starting the
        /// save is shown as a message. Errors from the returned task go through HandleException
        /// with the full exception text.
        /// </summary>
        private void OnSaveProject(object sender, CommandContextEventArgs e)
        {
            if (CanSaveProject(e.Context) == false)
                return;
            _updateToolbarService.FreezeCommandContextState(e.Context, false);
            e.Context.SetEnabled(false);
            Focus();
            var dd = GetProjectDocument();
            try
            {
                _serializationPresenter.SaveProject(dd, dd.IsNewDocument).HandleException(ex =>
                {
                    MessageBoxEx.Show(ex.ToString(),
                                      Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
                });
            }
            catch (InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            catch (NotSupportedException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                e.Context.SetEnabled(true);
                _updateToolbarService.UnfreezeCommandContextState(e.Context);
            }

        }

        /// <summary>
        /// Same guards as OnSaveProject, but it always passes true and awaits the save. A save
        /// whose base exception is OperationCanceledException is ignored. That filtered catch must
        /// stay ahead of the general one.
        /// </summary>
        private async void OnSaveAsProject(object sender, CommandContextEventArgs e)
        {
            if (CanSaveProject(e.Context) == false)
                return;
            _updateToolbarService.FreezeCommandContextState(e.Context, false);
            e.Context.SetEnabled(false);
            Focus();
            var dd = GetProjectDocument();
            try
            {
                await _serializationPresenter.SaveProject(dd, true).WithAggregatedExceptions();
            }
            catch (AggregateException ex) when (ex.Flatten().GetBaseException() is OperationCanceledException)
            {
            }
            catch (AggregateException ex)
            {
                MessageBoxEx.Show(ex.Flatten().GetBaseException().Message,
                                      Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                e.Context.SetEnabled(true);
                _updateToolbarService.UnfreezeCommandContextState(e.Context);
            }
        }

        /// <summary>
        /// The filter offers the .aql, .owl and .owle project extensions plus all files, with the
        /// first entry preselected. After a file is chosen, the main form state is reset before
        /// loading, and load errors are written to DefaultErrorStreamOut. A successful load
        /// requests a program update and rebuilds the panel commands; cancellation is swallowed.
        /// </summary>
        private async void OnOpenDocument(object sender, CommandContextEventArgs e)
        {
            using (var openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = Resources.String14 + " (*.aql;*.owl;*.owle)|*.aql;*.owl;*.owle|" + Resources.String15 + @" (*.*)|*.*";
                openFileDialog1.FilterIndex = 1;
                openFileDialog1.Title = Resources.String16;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    await _presenter.MainFormState.ResetState(this);
                    var streamOut = new DefaultErrorStreamOut(this);
                    try
                    {
                        await _serializationPresenter.OpenFileProjectAsync(openFileDialog1.FileName, streamOut)
                            .WithAggregatedExceptions();
                        SetNeedUpdateProgram();
                        _panelCommandsController.ReplaceCommands(viewCommand.Commands, CreatePanelCommands());
                    }
                    catch (AggregateException ex) when(ex.Flatten().GetBaseException() is OperationCanceledException)
                    {
                    }
                }
            }
        }

        private void OnExportMacro(object sender, CommandContextEventArgs e)
        {
            try
            {
                // One repository is shared by the serializer and the store-to-repository
                // processor. The chain runs save-to-file over serialize-template over
                // store-to-repository.
                var dRepoository = new DrawingDocumentRepository(new DeviceTargetRepository(), new ProjectSettingsModelRepository());
                _serializationPresenter.ExportMacroToFile(this.GetActiveDocument<Macro>(),
                    new SaveMacroTemplateToFileProcessor(new InfrastructureLayer.Adapters.Macros.SerializeMacroTemplateProcessor(dRepoository,
                        new ApplicationLayer.Macros.StoreMacroToRepositoryProcessor(dRepoository))));
                MessageBoxEx.Show(Resources.String19, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Information);
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                // Cancellation is silent; any other error is shown with its message appended to a
                // resource text.
                MessageBoxEx.Show(Resources.String20 + @"<br/><br/>" + ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Information, this);
            }
        }

        private async void OnImportMacro(object sender, CommandContextEventArgs e)
        {
            // The import service gets this form, a progress form, and helpers for indexing file
            // names and moving files. The serialization presenter runs it with the shared
            // import-component service.
            var serviceImportMacro = new ImportMacroFromFileService(this, new ShowProgressForm(this), new IndexFileNameIfNeededService(),
                                                                    new MoveFileService());
            await _serializationPresenter.ImportMacro(serviceImportMacro, _importComponentToProjectService);
        }

        private void OnExit(object sender, CommandContextEventArgs e)
        {
            // Goes through OnFormClosing, so the usual close-all-documents step applies.
            Close();
        }

        internal async void OnRecentFile(object sender, EventArgs e)
        {
            // A recent-file command keeps its path in Tag. If the file is missing, the user may
            // drop it from the recent list, and the method stops either way.
            if (sender is NCommand command && command.Properties.Tag != null)
            {
                var filePath = command.Properties.Tag.ToString();
                if (File.Exists(filePath) == false)
                {
                    if (MessageBoxEx.Show(String.Format(Resources.FileNotFound, filePath) + "<br/><br/>" + Resources.String615,
                        Brand.Current.AppTitle, MessageBoxButtons.YesNo, OwenSystemImages.Exclamation, this) == DialogResult.Yes)
                    {
                        ConfigApplication.Instance.RemoveRecentFile(this, filePath);
                    }
                    return;
                }
                var streamOut = new DefaultErrorStreamOut(this);
                await _presenter.MainFormState.ResetState(this).WithAggregatedExceptions();
                // The continuation has no options, so it requests a program update on the UI
                // context whether the open succeeded or not.
                await _serializationPresenter
                    .OpenFileProjectAsync(filePath, streamOut)
                    .ContinueWith(t => SetNeedUpdateProgram(), TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void OnReNumberElements(object sender, CommandContextEventArgs e)
        {
            // Renumbers element identifiers in the active drawing, then refreshes all its views so
            // the new numbers show. Nothing happens without an active drawing.
            var doc = this.GetActiveDocument<DrawingDocument>();
            if (doc == null)
                return;
            doc.SortIdentificatorElements();
            doc.SmartRefreshAllViews();
        }

        private void OnStatePanelLibrary(object sender, QueryCommandUIStateEventArgs e)
        {
            // Keeps the menu check mark in step with the library panel's visibility.
            e.Command.Checked = panelLibrary.Visible;
        }

        private void OnShowPanelLibrary(object sender, CommandEventArgs e)
        {
            if (sender is NCommand command == false)
                return;
            command.Checked = !command.Checked;
            if (command.Checked)
            {
                dockManager.StartBatchOperation();
                panelLibrary.PerformDock(dockManager.RootContainer.RootZone, DockStyle.Right);
                // Docks the panel, then floats it as a 240 by 380 window placed from the form's
                // size alone: x = Width/2 - 120, y = Height/2 - 190. For a 1000 by 800 form that
                // gives (380, 210). Both steps run inside one dock manager batch operation.
                panelLibrary.Float(new Rectangle(Bounds.Width / 2 - 120, Bounds.Height / 2 - 190, 240, 380));
                dockManager.EndBatchOperation();
            }
            else
                panelLibrary.Close();
        }

        private async void OnSettingPort(object sender, CommandContextEventArgs e)
        {
           // Awaited so that exceptions from ShowPortSettings surface in this handler.
           await ShowPortSettings();
        }
    }
}
