/*
 * Connects the drawing editor to the simulation, copy/paste, macro generation and clipboard
 * services. Simulation calls pass straight to the simulation component. Copy builds a document
 * repository and hands it to the copy tool; SetDataToClipboard turns a repository into a
 * DrawingDataObject on the clipboard. Paste reads that object back, deserializes its document into
 * a fresh repository and passes it to the same tool. This presenter passes itself to the
 * copy/paste and macro services as an argument, alongside the view and repositories.
 */
using AQteck.MessageBox;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using IDrawingViewPresenter = ProgramRelayFBD.ApplicationLayer.Interfaces.IDrawingViewPresenter;
using IMessageAdapter = ProgramRelayFBD.ApplicationLayer.IMessageAdapter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	internal sealed class DrawingViewPresenter : IDrawingViewPresenter, ApplicationLayer.Interfaces.IDrawingViewPresenter
	{
		/// <summary>
		/// Receives NetworkVariableAddedEvent notifications, but only while PasteToDocument holds
		/// its registration open.
		/// </summary>
		private readonly IDomainEventHandler<NetworkVariableAddedEvent> _domainEventHandler;
		private readonly ISimulationComponent _simulationComponent;
		/// <summary>
		/// Receives this presenter as an argument on each copy and paste call, together with the
		/// repositories built for that call.
		/// </summary>
		private readonly CopyPasteTool _copyPasteService;
		private readonly IGenerateMacroFromSelectionService _generateMacroService;
		private readonly IDeviceTargetRepository _deviceTargetRepository;
		private readonly IClipboardTool _clipboardTool;
		private readonly IShowProgressForm _showProgressForm;
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

		internal DrawingViewPresenter(
			IDomainEventHandler<NetworkVariableAddedEvent> domainEventHandler,
			ISimulationComponent simulationComponent,
			[SuppressMessage("ReSharper", "global::JetBrains.Annotations.NotNullArgumentConstraint", Justification = "Компонент создается в Ninject.")]
			CopyPasteTool copyPasteTool,
			IGenerateMacroFromSelectionService generateMacroService,
			IDeviceTargetRepository deviceTargetRepository,
			IClipboardTool clipboardTool,
			IShowProgressForm showProgressForm,
			IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			_domainEventHandler = domainEventHandler;
			_simulationComponent = simulationComponent;
			_copyPasteService = copyPasteTool;
			_generateMacroService = generateMacroService;
			_deviceTargetRepository = deviceTargetRepository;
			_clipboardTool = clipboardTool;
			_showProgressForm = showProgressForm;
			_projectSettingsModelRepository = projectSettingsModelRepository;
		}

		#region Implementation of IDrawingViewPresenter

		/// <summary>
		/// Start, reset and disable are direct pass-throughs to the simulation component; this
		/// presenter keeps no simulation state of its own.
		/// </summary>
		public Task StartSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler,
			AddValueShapesService addValueShapesService)
		{
			return _simulationComponent.EnableModeSimulatorAsync(simulationService, drawingDocument, compiler, addValueShapesService);
		}

		public Task ResetSimulation(DrawingSimulationService simulationService, DrawingDocument drawingDocument, BaseCompiler compiler)
		{
			return _simulationComponent.ResetSimulation(simulationService, drawingDocument, compiler);
		}

		public void DisableSimulationMode(DrawingSimulationService simulationService, DrawingDocument drawingDocument)
		{
			_simulationComponent.DisableModeSimulator(simulationService, drawingDocument);
		}

		/// <summary>
		/// Builds a new document repository for each copy and passes it, with this presenter, to
		/// the copy tool.
		/// </summary>
		public Task CopyFromDocument(NSelection selection, NDrawingDocument document, IFormView viewForm)
		{
			var drawingDocumentRepository = new DrawingDocumentRepository(new DeviceTargetRepository(), _projectSettingsModelRepository);
			return _copyPasteService.CopyFromDocument(selection, document, viewForm, drawingDocumentRepository, this);
		}

		/// <summary>
		/// Runs as async void, so callers cannot await it; an InvalidOperationException is shown in
		/// the view's message box instead of propagating. The handler registration is disposed when
		/// the using block ends, so network-variable events are routed to the injected handler only
		/// while this paste runs.
		/// </summary>
		public async void PasteToDocument(NSelection selection, NDrawingDocument document, IFormView viewForm, ProgressViewModel progressViewModel, IEnumerable<HyperLinkCommand> hyperLinkCommands)
		{
			using (DomainEvents.RegisterHandler<NetworkVariableAddedEvent>(_domainEventHandler.Handle))
			{
				//! Попробуем, конечно, каждый раз новые зачитывать.
				var projectSettingsModelRepository = new ProjectSettingsModelRepository();
				// Mapping parameters and the document repository use the same settings repository
				// instance created for this paste.
				var mappingParameterRepo = new MappingParameterRepository(projectSettingsModelRepository);
				var drawingDocumentRepository = new DrawingDocumentRepository(_deviceTargetRepository, projectSettingsModelRepository);
				try
				{
					var dataFromClipboard = _clipboardTool.GetDataFromClipboard();
					// Fills the repository from the clipboard document before the paste call,
					// which receives that repository as an argument.
					drawingDocumentRepository.Deserialize(dataFromClipboard.Document);

					await _copyPasteService.PasteToDocument(dataFromClipboard, selection, document, viewForm, progressViewModel, this,
						drawingDocumentRepository, mappingParameterRepo, hyperLinkCommands);
				}
				catch (InvalidOperationException ex)
				{
					viewForm.Presenter.ShowMessage(ex.Message, MessageBoxButtons.OK, OwenSystemImages.Error);
				}
			}
		}

		/// <summary>
		/// The macro group and the name from GetUniqueMacroName are read before generation starts
		/// and passed to the macro service.
		/// </summary>
		public async Task CreateMacroFromSelection(NSelection selection, NDrawingDocument document, IFormView mainForm,
			ProgressViewModel progressViewModel, ISchemeView schemeView)
		{
			var libraryGroup = mainForm.LibraryPresenter.GetMacroGroup();
			var macroName = mainForm.LibraryPresenter.GetUniqueMacroName();
			try
			{
				// BeginInit is paired with EndInit in finally, so the scheme view is resumed even
				// when generation throws.
				schemeView.BeginInit();
				await _generateMacroService.GenerateMacroFromSelection(selection.Nodes.Cast<INNode>(), macroName, libraryGroup.Document,
					progressViewModel, this, "FunctionBlock", "ProgramRelayFBD.", schemeView).WithAggregatedExceptions();
			}
			catch (AggregateException ex)
			{
				// Flatten plus GetBaseException reduces nested aggregate failures to the innermost
				// cause, whose message is shown.
				var error = ex.Flatten().GetBaseException().Message;
				mainForm.Presenter.ShowMessage(error, MessageBoxButtons.OKCancel, OwenSystemImages.Error);
			}
			catch (Exception ex)
			{
				var error = ex.Message;
				mainForm.Presenter.ShowMessage(error, MessageBoxButtons.OKCancel, OwenSystemImages.Error);
			}
			finally
			{
				// The selection is cleared whether or not the macro was created.
				selection.DeselectAll();
				schemeView.EndInit();
			}
		}

		/// <summary>
		/// Deletes connectors attached to element nodes before those nodes are removed; a null
		/// document throws ArgumentException and an empty list returns without work.
		/// </summary>
		public void BeforeRemovingElements(IList nodes, NDrawingDocument document)
		{
			if (document == null)
			{
				throw new ArgumentException(Owen.ExternalInterfaces.Properties.Resources.DocumentReferenceNotFound);
			}
			if (nodes.Count <= 0)
				return;

			var drawingDocument = document as DrawingDocument;
			// Only nodes passing Element.FilterOfElement have their connectors deleted; other
			// nodes in the list are not touched here.
			var elements = new NNodeList(nodes).Filter(Element.FilterOfElement);
			drawingDocument.DeleteConnectors(elements);
		}

		public bool CanCopy()
		{
			return _copyPasteService.CanCopy();
		}

		public bool CanPaste()
		{
			return _copyPasteService.CanPaste();
		}

		public void ChangeCopyPasteToolEnabled(bool enabled)
		{
			if (enabled)
			{
				_copyPasteService.Enable();
			}
			else
			{
				_copyPasteService.Disable();
			}
		}

		public Task ShowProgressForm(ProgressViewModel progressViewModel, string title, Func<Task> func)
		{
			return _showProgressForm?.Show(progressViewModel, title, func);
		}

		public void AlignToGrid(NNodeList nodes, ISchemeView schemeView)
		{
			schemeView.AlignToGrid(nodes);
		}

		/// <summary>
		/// Packs the serialized repository, the copied element and variable ids, the application
		/// version, the source document id and the from- and to-connected element ids into one
		/// clipboard object. The repository argument must be a DrawingDocumentRepository, because
		/// the cast throws InvalidCastException for any other implementation.
		/// </summary>
		public void SetDataToClipboard(IDrawingDocumentRepository drawingDocumentRepository, IEnumerable<Guid> elementsGuid,
			IEnumerable<Guid> variablesGuids, Guid sourceDocumentUniqueId, IEnumerable<Guid> fromConnectedElementsGuids,
			IEnumerable<Guid> toConnectedElementsGuids)
		{
			var dataObject = new DrawingDataObject(((DrawingDocumentRepository) drawingDocumentRepository).Serialize(), elementsGuid, variablesGuids,
				NativeMethods.ApplicationVersion.ToString(), sourceDocumentUniqueId, fromConnectedElementsGuids, toConnectedElementsGuids);
			_clipboardTool.SetDataToClipboard(dataObject);
		}

		#endregion Implementation of IDrawingViewPresenter


	}
}
