/*
 * Part of FormPresenter that handles dock-manager tabs, the device settings dialog, the simulator
 * cycle time, downloading and running an installer, and commands that arrive through a named pipe.
 * ST function tabs are found by the function id held by their FunctionEditorAdapter, and scheme
 * tabs by the drawing document's UniqueId. Each pipe command gets a callback that receives a text
 * reply: the command name with its argument, or a Failure message. Asynchronous results return to
 * the UI through _syncContext or _currentTaskScheduler.
 */
using static ProgramRelayFBD.SettingSerialPort;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.IO.Pipes;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using AQteck.MessageBox;
	using CommandProcessor;
	using ProgramRelayFBD.MVP;
	using Nevron.Diagram;
	using Nevron.UI.WinForm.Controls;
	using Nevron.UI.WinForm.Docking;
	using Owen.ExternalInterfaces;
	using Owen.ExternalInterfaces.Interfaces;
	using Owen.General;
	using Owen.ProgrammableRelay;
	using ProgramRelayFBD.ApplicationLayer;
	using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
	using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
	using ProgramRelayFBD.ApplicationLayer.Interfaces;
	using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
	using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
	using ProgramRelayFBD.ApplicationLayer.Simulation;
	using ProgramRelayFBD.ApplicationLayer.ST;
	using ProgramRelayFBD.DomainLayer;
	using ProgramRelayFBD.DomainLayer.Compilers;
	using ProgramRelayFBD.DomainLayer.ContainersVer2;
	using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
	using ProgramRelayFBD.DomainLayer.Events;
	using ProgramRelayFBD.DomainLayer.Interfaces;
	using ProgramRelayFBD.DomainLayer.Macroes;
	using ProgramRelayFBD.DomainLayer.Project;
	using ProgramRelayFBD.DomainLayer.ST;
	using ProgramRelayFBD.Factories;
	using ProgramRelayFBD.Helper;
	using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
	using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
	using ProgramRelayFBD.Presenters;
	using ProgramRelayFBD.Properties;
	using ProgramRelayFBD.Views;
	using Convert = System.Convert;
	using IDocumentContainer = Owen.ExternalInterfaces.Interfaces.IDocumentContainer;
	using Task = System.Threading.Tasks.Task;

	public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands,
		INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo,
		IProjectModifier, IShowingMessage, IMacroesLoader, IMainPresenter, ISchemeDocumentCollection,
		ISimulationController, IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>,
		ILoadVisualizationModuleService
	{
		internal void ShowDeviceSettings(IDeviceSetingsView view, IFormView wnd,
			IShowProgressForm showProgressForm)
		{
			using (var deviceSettingsPresenter = _deviceSettingsPresenterFactory.Create(wnd, showProgressForm,
					   _eventAggregator))
			{
				var currentDocument = _view.GetProjectDocument();
				// Variable-change handlers and the presenter's handlers are collected into a list
				// so the finally block can dispose all of them, even when showing the dialog
				// fails.
				var eventHandlers =
					RegisterVariableChangeHandlers(currentDocument).Concat(deviceSettingsPresenter
						.RegisterEventHandlers()).ToList();
				try
				{
					deviceSettingsPresenter.ShowView(view, wnd.Window);
					// The document's modified flag is only ever set here, never cleared.
					if (deviceSettingsPresenter.IsRootContainersModified() ||
					    deviceSettingsPresenter.GetAllModelInfos().Any(item => item.IsModified))
					{
						currentDocument.IsModified = true;
					}
				}
				catch (Exception e)
				{
					// Errors are shown with details and are not rethrown.
					ShowErrorMessageWithDetails(e);
				}
				finally
				{
					eventHandlers.ForEach(item => item.Dispose());
				}
			}
		}

		public void ClearSchemeDocumentCollection()
		{
			_schemeDocuments.Clear();
		}

		public void AddDocumentToSchemeCollection(DrawingDocument document)
		{
			_schemeDocuments.Add(document);
		}

		public bool RemoveDocumentFromSchemeCollection(DrawingDocument document)
		{
			return _schemeDocuments.Remove(document);
		}

		internal IEnumerable<DrawingDocument> GetSchemeDocuments()
		{
			return _schemeDocuments;
		}

		public void UpdateTitleDocument(IDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}

			// Finds the tab whose main view shows doc; a document with no open tab is left alone.
			var document = _view.DockManager.DocumentManager.Documents
				.Select(item => new { item, mainView = GetMainView(item) })
				.Where(a => a.mainView != null && a.mainView.Document == doc)
				.Select(a => a.item)
				.FirstOrDefault();

			if (document == null)
			{
				return;
			}

			// Trailing asterisks are stripped and one is added back if the document is modified:
			// "Plan*" gives "Plan" when unmodified and "Plan*" when modified.
			var value = string.Format("{0}{1}", doc.Title.TrimEnd(new[] { '*' }), (doc.IsModified ? "*" : string.Empty));
			// Text and tooltip are assigned only when they differ, and an empty tooltip keeps the
			// old one.
			if (!string.Equals(document.Text, value, StringComparison.CurrentCulture))
			{
				document.Text = value;
			}

			var tooltip = doc.GetTooltipDocument();
			if (!string.IsNullOrEmpty(tooltip) && !string.Equals(document.TooltipText, tooltip, StringComparison.CurrentCulture))
			{
				document.TooltipText = tooltip;
			}
		}

		public void AddNewTabByStFunction(Guid functionId, object control, string title)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}

			// Each tab gets its own history service, built from the function id and the ST
			// processor.
			var tabFunction = new FunctionEditorAdapter(new Document(functionId, new HistoryService(functionId, _stContextProcessor)),
				_view) { Child = (System.Windows.UIElement)control, Dock = DockStyle.Fill };
			var document = new NUIDocument(title) { Client = tabFunction };
			_view.DockManager.DocumentManager.AddDocument(document);
		}

		public void RemoveTabByFunctionId(Guid functionId)
		{
			// SingleOrDefault throws InvalidOperationException if two tabs carry the same function
			// id.
			var tab = _view.DockManager.DocumentManager.Documents
				.SingleOrDefault(
					doc => (doc.Client as FunctionEditorAdapter)?.Document.FunctionId == functionId);

			if (tab == null)
			{
				return;
			}

			try
			{
				// Document-manager events are suspended during the removal and are always resumed
				// in the finally block.
				_view.DockManager.DocumentManager.SuspendEvents();
				_view.DockManager.DocumentManager.RemoveDocument(tab);
			}
			finally
			{
				_view.DockManager.DocumentManager.ResumeEvents();
			}
		}

		public void UpdateTitleDocumentByFunctionId(Guid functionId, string newTitle)
		{
			var tab = _view.DockManager.DocumentManager.Documents
				.SingleOrDefault(
					doc => (doc.Client as FunctionEditorAdapter)?.Document.FunctionId == functionId);

			if (tab == null)
			{
				return;
			}

			tab.Text = newTitle;
		}

		public NUIDocument GetTabByFunctionId(Guid functionId)
		{
			return _view.DockManager.DocumentManager.Documents
				.SingleOrDefault(
					doc => (doc.Client as FunctionEditorAdapter)?.Document.FunctionId == functionId);
		}

		public void ActivateTab(NUIDocument tab)
		{
			_view.DockManager.DocumentManager.ActiveDocument = tab;
		}

		public NUIDocument GetTabByDrawingDocumentId(Guid drawingDocumentId)
		{
			// An empty Guid is rejected with InvalidOperationException before any search.
			if (drawingDocumentId == default(Guid))
				throw new InvalidOperationException();

			return _view.DockManager.DocumentManager.Documents.SingleOrDefault(doc =>
				(doc.Client as IViewPanel)?.GetMainView()?.Document?.UniqueId == drawingDocumentId);
		}

		internal void SetTimeCycle(string newValue, DrawingSimulationService simulatorService,
			Action<string> showMessage)
		{
			// Non-numeric or negative text throws FormatException or OverflowException, and
			// neither is caught here.
			var valueTimeCycle = System.Convert.ToUInt32(newValue);

			// A value above the maximum only produces a warning naming the element with the
			// smallest cycle time; the value is still applied.
			if (simulatorService.MaxTimeCycleWithScale < valueTimeCycle)
			{
				var elementWithMinCycleTime = simulatorService.ElementWithMinCycleTime;
				showMessage(string.Format(Resources.String200,
					elementWithMinCycleTime.ToFullPathString(), elementWithMinCycleTime.GetSimulatorMinCycleTime(),
					valueTimeCycle));
			}

			// Zero is raised to 1 after a message.
			if (valueTimeCycle < 1)
			{
				showMessage(Resources.String174);
				valueTimeCycle = 1;
			}

			// The stored cycle is the value times ScaleTimeCycle: 5 with a scale of 10 gives 50.
			simulatorService.ValueCycleMs = valueTimeCycle * (uint)simulatorService.ScaleTimeCycle;

			FireSimulatorTimeCycleChanged(valueTimeCycle);
		}

		internal void DownloadAndSetup(Uri address, string fileName, Action<int> successCallback)
		{
			using (var client = new WebClient())
			{
				var progressForm = new ProgressForm { Text = Resources.DownloadAdobeReader };
				try
				{
					// Cancel asks the client to stop; completion then arrives with Cancelled set.
					progressForm.ButtonCancel.Click += (sender, args) => client.CancelAsync();

					client.DownloadProgressChanged += (sender, args) => OnDownloadProgressChanged(progressForm, args);

					client.DownloadFileCompleted +=
						(sender, args) => OnDownloadFileCompleted(progressForm, fileName, args, successCallback);

					progressForm.Show(_view.Window);
					client.DownloadFileAsync(address, fileName);
				}
				catch (WebException exception)
				{
					// A failure that is thrown while starting the download closes the form, shows
					// the error and deletes any partial file.
					ProcessFileDownloadError(progressForm, fileName, exception.Message);
				}
				catch (InvalidOperationException exception)
				{
					ProcessFileDownloadError(progressForm, fileName, exception.Message);
				}
			}
		}

		private void OnDownloadProgressChanged(ProgressForm progressForm,
			DownloadProgressChangedEventArgs args)
		{
			// Progress is reported off the UI thread, so it is posted to the UI context.
			_syncContext.Post(a =>
			{
				// Sizes are shown in KiB using integer division: 1536000 bytes shows as 1500.
				progressForm.DisplayMessage(string.Format(Resources.Downloaded, args.BytesReceived / 1024,
					args.TotalBytesToReceive / 1024));
				progressForm.ProgressBar.Properties.Value = args.ProgressPercentage;
				progressForm.ProgressBar.Properties.Text = $"{args.ProgressPercentage}%";
			}, null);
		}

		private void OnDownloadFileCompleted(Form progressForm, string fileName,
			AsyncCompletedEventArgs args,
			Action<int> successCallback)
		{
			progressForm.Close();
			progressForm.Dispose();

			if (args.Error != null)
			{
				// A cancelled download shows only the hint to use the disk; any other error shows
				// its text followed by the hint. The partial file is then deleted, ignoring access
				// and IO errors.
				MessageBoxEx.Show(
					(args.Cancelled
						? Resources.UseDisk
						: string.Format(Resources.DownloadError, args.Error.Message)
						  + Environment.NewLine + Resources.UseDisk),
					Brand.Current.AppTitle, MessageBoxButtons.OK,
					OwenSystemImages.Exclamation, _view.Window);

				try
				{
					if (File.Exists(fileName))
					{
						File.Delete(fileName);
					}
				}
				catch (UnauthorizedAccessException)
				{ }
				catch (IOException)
				{ }
				return;
			}

			// The downloaded file is started through the shell; EnableRaisingEvents is required
			// for Exited to fire.
			var proc = new Process
			{
				StartInfo = { UseShellExecute = true, FileName = fileName },
				EnableRaisingEvents = true
			};

			// On exit, the file is deleted and the exit code is posted to the UI context for the
			// callback.
			proc.Exited += (sender, eventArgs) =>
			{
				try
				{
					if (File.Exists(fileName))
					{
						File.Delete(fileName);
					}
				}
				catch (UnauthorizedAccessException)
				{ }
				catch (IOException)
				{ }

				// ExitCode is read before Dispose, so the dispose call has to stay last.
				int exitCode = proc.ExitCode;
				_syncContext.Post(a => successCallback(exitCode), null);

				proc.Dispose();
			};

			try
			{
				proc.Start();
			}
			catch (Exception exception)
			{
				// If starting fails, the message is shown and the callback is never called.
				MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
					OwenSystemImages.Exclamation, _view.Window);

				proc.Close();
			}
		}

		private void ProcessFileDownloadError(Form progressForm, string fileName, string exceptionMessage)
		{
			progressForm.Close();
			progressForm.Dispose();
			MessageBoxEx.Show(string.Format(Resources.DownloadError, exceptionMessage)
							  + Environment.NewLine + Resources.UseDisk,
				Brand.Current.AppTitle, MessageBoxButtons.OK,
				OwenSystemImages.Exclamation, _view.Window);

			try
			{
				if (File.Exists(fileName))
				{
					File.Delete(fileName);
				}
			}
			catch (UnauthorizedAccessException)
			{ }
			catch (IOException)
			{ }
		}

		internal Task CreateNamedPipeAsync(string pipeName)
		{
			return RunPipeServerAsync(pipeName);
		}

		private static void WriteAsync(NamedPipeServerStream pipeServer, string message)
		{
			// The message is sent as UTF-16 followed by two zero bytes from
			// BitConverter.GetBytes('\0'), which act as a terminator: "Exit" becomes 10 bytes.
			var buffer = Encoding.Unicode.GetBytes(message).Concat(BitConverter.GetBytes('\0')).ToArray();

			try
			{
				// The write task is not awaited; only an ObjectDisposedException thrown while
				// starting it is swallowed.
				Task.Factory.FromAsync(pipeServer.BeginWrite, pipeServer.EndWrite, buffer, 0, buffer.Length,
					null);
			}
			catch (ObjectDisposedException)
			{ }
		}

		private void OnExit(Action<string> callback)
		{
			// The reply is sent before the window closes.
			callback("Exit");
			_view.Window.Close();
		}

		/// <summary>
		/// This is async void, so every failure is caught here and sent to the callback as Failure
		/// text.
		/// </summary>
		private async void OnOpenProject(string fileName, Action<string> callback)
		{
			try
			{
				var streamOut = new PipeErrorStreamOut(message => callback(string.Format(Resources.Failure, message)));

				// A result that is not a DrawingDocument becomes null and fails below.
				var doc = await _serializationPresenter.OpenFileProjectAsync(fileName, streamOut).WithAggregatedExceptions() as DrawingDocument;

				if (doc == null)
				{
					throw new InvalidOperationException();
				}

				var view = (DrawingView)_view.GetActiveView();
				BaseCompiler compiler = doc.CreateCompiler(view, true);
				// The memory-usage and compilation-completed handlers are registered only for this
				// compile run, and the compiled output goes to a throwaway memory stream.
				using (DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(
					new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
					.Union(
						DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(
							HandleCompilationCompletedEvent)))
				using (var memory = new MemoryStream())
				{
					await compiler.RunAsync(memory, false);
				}

				// The success reply is sent only after compilation has finished.
				callback("OpenProject " + fileName);
			}
			catch (Exception e)
			{
				callback(string.Format(Resources.Failure, e.GetBaseException()));
			}
		}

		private void OnStoreProject(string fileName, Action<string> callback)
		{
			var streamOut = new PipeErrorStreamOut(message => callback(string.Format(Resources.Failure, message)));
			// Opens the project and then saves it, with both continuations on
			// _currentTaskScheduler. An open failure becomes a faulted task, so the callback gets
			// exactly one reply: Failure or StoreProject.
			_serializationPresenter
					.OpenFileProjectAsync(fileName, streamOut)
					.ContinueWith(task =>
					{
						Task serializing;
						try
						{
							// task.Result rethrows an open failure as an AggregateException, which
							// the catch below turns into a faulted task.
							if (task.Result == null)
								throw new InvalidOperationException();

							serializing = _serializationPresenter.SaveProject((DrawingDocument)task.Result, false);
						}
						catch (Exception e)
						{
							serializing = Task.FromException(e);
						}

						return serializing.ContinueWith(serializeTask =>
						{
							var errors = serializeTask.Exception;
							if (errors != null)
								callback(string.Format(Resources.Failure, errors.GetBaseException()));
							else
								callback("StoreProject " + fileName);
						},
						_currentTaskScheduler);
					}, _currentTaskScheduler);
		}

		private async void OnSettingPort(SettingPort settings, Action<string> callback)
		{
			// Polling is stopped before the port and baud rate change, then started again below.
			await _pollDeviceService.StopPollingDevices();

			var device = _view.Device;

			device.PortName = settings.Port;
			device.BaudRate = Convert.ToInt32(settings.bPS);

			// taskFinished guards the single reply: whichever of the 5-second timeout or the first
			// found device swaps it from 0 to 1 answers, and the other returns. For example, a
			// device found after 2 s replies ConnectToDevice, and the timeout later does nothing.
			var taskFinished = 0;
			if (callback != null)
			{
				TaskScheduler.Default.Delay(5000, () =>
				{
					if (Interlocked.CompareExchange(ref taskFinished, 1, 0) != 0)
					{
						return;
					}
					callback.Invoke(
						string.Format(Resources.Failure,
							Resources.DeviceNotFound));
				});
			}

			_pollDeviceService.StartPollingDevices(deviceDescription =>
			{
				if (callback == null || deviceDescription == null)
				{
					return;
				}
				if (Interlocked.CompareExchange(ref taskFinished, 1, 0) != 0)
				{
					return;
				}
				callback("ConnectToDevice " + deviceDescription.Name);
				// With the callback cleared, later poll results return at the null check.
				callback = null;
			});
		}

		public IPipeCommand GetExitCommand()
		{
			return new ExitCommand(OnExit);
		}

		public IPipeCommand GetConnectToDeviceCommand(SettingPort settings)
		{
			return new ConnectToDeviceCommand(settings, OnSettingPort);
		}

		public IPipeCommand GetStoreProjectCommand(string fileName)
		{
			return new StoreProjectCommand(fileName, OnStoreProject);
		}

		public IPipeCommand GetOpenProjectCommand(string fileName)
		{
			return new ProgramRelayFBD.Factories.OpenProjectCommand(fileName, OnOpenProject);
		}

		public IEnumerable<IParameter> GetConfigurationParameters()
		{
			// Collects the parameters of every model info across all project settings and casts
			// them to Parameter; an element of another IParameter type throws
			// InvalidCastException.
			var parametersFactory = new DeviceParameterFactory();
			return _projectSettingsModelRepo.GetAll()
					.GetAllModelInfos()
					.SelectMany(item => item.GetDeviceParameters(parametersFactory))
					.Cast<Parameter>();
		}

		public void ValidateParameters(IDeviceCommunication deviceCommunication)
		{
		}

		internal void CloseProject()
		{
			ResetDeviceSettings();

			_mappingParameterRepository.Clear();

			DisposeVisualizationModule();

			ResetManagersToVariablePanel();

			_stFunctionRepository.Clear();

			// Toolbar buttons added by other contexts are removed from the view before their list
			// is emptied.
			new RemoveToolbarButtonsService().RemoveFromMainView(_toolbarButtonsFromOtherContexts, _view);
			_toolbarButtonsFromOtherContexts.Clear();

			UnregisterUsagesPanel();

			_containerTemplateRepository.Clear();
		}

		internal bool AnySimulatorEnabled(IEnumerable<NUIDocument> nuiDocuments)
		{
			// True if any open tab's main view is a DrawingView with the simulator enabled and
			// shows a document that the serialization presenter can serialize.
			return nuiDocuments.Select(item => GetMainView(item))
				.Where(view => view != null)
				.Select(view => new { view, drawingView = view as DrawingView })
				.Select(a => new { a, schemeDocument = a.view.Document })
				.Where(a => a.a.drawingView != null && a.a.drawingView.IsEnabledSimulator &&
							_view.SerializationPresenter.CanSerialize(a.schemeDocument))
				.Select(a => a.schemeDocument)
				.Any();
		}

		internal IDictionary<string, string> GetHelpPages()
		{
			// The parsed map is cached. A missing file leaves the cache null, so this call returns
			// null and the next call tries to read the file again.
			if (_helpPages != null)
			{
				return _helpPages;
			}

			var serializer = new XmlSerializer(typeof(List<HelpPageCollectionItem>));
			Stream stream = null;

			try
			{
				stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "helpPages.xml"));
				// ToDictionary throws ArgumentException on duplicate Ids, and read errors other
				// than a missing file propagate to the caller.
				_helpPages = ((List<HelpPageCollectionItem>)serializer.Deserialize(stream))
						.ToDictionary(key => key.Id, element => element.FileName);
			}
			catch (FileNotFoundException)
			{
			}
			finally
			{
				if (stream != null)
				{
					stream.Dispose();
				}
			}

			return _helpPages;
		}
	}
}
