/*
 * Gives the visualization subsystem its host contract by routing its requests to the main
 * presenter, its view and the project document. The constructor builds, once, the rules used when
 * visualization adds variables: validators chosen from the device description, a comparer that
 * finds duplicates, and adapters that reshape variables. AddVariable applies them in that order:
 * validate, then reuse an equal existing variable, then adapt and store. Document tabs are managed
 * through the view's dock manager. Variables are copied to and from strings by serializing a
 * temporary drawing document through a throwaway DrawingDocumentRepository.
 */
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using Nevron.UI.WinForm.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.Serialization;
using Owen.ProgrammableRelay;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Managers;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	/// <summary>
	/// Класс, выступающий адаптером между стандартной реализацией и текущей реализацией IHostContract.
	/// Необходим для реализации визуализации
	/// </summary>
	internal sealed class VisualizationHostAdapter : BaseHostAdapter, IHostContract
	{
        /// <summary>
        /// Every variable passed to AddVariable must pass all of these. Most are chosen from the
        /// device description read in the constructor, so they reflect the device at that time.
        /// </summary>
        private readonly IEnumerable<CanSupportVariableValidator> _variablesValidators;
        /// <summary>
        /// Applied in list order by AdaptVariable, each receiving the previous adapter's output.
        /// </summary>
        private readonly IEnumerable<VariableToProjectAdapter> _variableAdapters;

        /// <summary>
        /// Lets AddVariable return a matching project variable instead of adding a duplicate.
        /// </summary>
        private readonly PasteVariableComparer _addVariableComparer;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISimulationVariableRepository _simulationVariableRepository;
        private readonly IToolbarCommandCollection _toolbarCommandCollection;
        private readonly IDeviceTargetRepository _deviceTargetRepository;

        /// <summary>
        /// Создает новый экземпляр класса <see cref="VisualizationHostAdapter"/>.
        /// </summary>
        /// <param name="host">Окно программы визуализации ПЛК.</param>
		public VisualizationHostAdapter(FormPresenter host, IEventAggregator eventAggregator, ISimulationVariableRepository simulationVariableRepository,
                                        IToolbarCommandCollection toolbarCommandCollection, IProjectSettingsModelRepository projectSettingsModelRepo, 
                                        IDeviceTargetRepository deviceTargetRepository) : base(host, projectSettingsModelRepo)
		{
			// A missing event aggregator fails construction at once; GetVariableEventHandler
			// passes it on later.
			_eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _simulationVariableRepository = simulationVariableRepository;
            _toolbarCommandCollection = toolbarCommandCollection;
            _deviceTargetRepository = deviceTargetRepository;

            // Capability-based validators below use this snapshot of the device description.
            var deviceDescription = _host.GetDeviceDescription();
            var variablesValidators = new List<CanSupportVariableValidator>();

            // Devices without floating point reject float variables.
            if (!deviceDescription.CanFloat)
            {
                variablesValidators.Add(new CanSupportVariableValidator(PasteValidationFunctions.DisallowFloat,
                                                                        Properties.Resources.PasteFloatNotSupported));
            }

            // Retain variables are refused when the device has no architecture, or when none of
            // its storage descriptions is of Retain type.
            if (deviceDescription.Architecture is null ||
                !deviceDescription.Architecture.StorageDescriptions.Any(item => item.StorageType == StorageType.Retain))     
            {
                variablesValidators.Add        (new CanSupportVariableValidator(PasteValidationFunctions.DisallowRetain,
                                                                                 Properties.Resources.PasteRetainNotSupported));
            }

            // Added for every device, whatever its capabilities.
            variablesValidators.Add(new CanSupportVariableValidator(PasteValidationFunctions.DisallowRemoteNetworkVariables, 
                                                                    Properties.Resources.PasteErrorCannotCreateNewMasterVariables));

            // The lambda reads _host at validation time, so the slot check sees the host state
            // when the variable is added. Formatting with an empty argument leaves the message
            // placeholder blank.
            var masterOnDifferentSlotValidator = new CanSupportVariableValidator(info => PasteValidationFunctions.DisallowNetworkVariablesOnDifferentSlot(info,
                                                                                                                                                         _host), 
                                                                                 string.Format(Properties.Resources.PasteErrorSameSlotSlaveRequired, "")); 

            variablesValidators.Add(masterOnDifferentSlotValidator);

            // Unlike the slot check, this validator uses the constructor's deviceDescription
            // snapshot.
            var serviceVariablesValidator = new CanSupportVariableValidator(info => PasteValidationFunctions.DisallowServiceVariablesIfNotSupportedInNewDocument(info, deviceDescription),
                                                                            string.Format(Properties.Resources.PasteServiceVariablesNotSupported, ""));

            variablesValidators.Add(serviceVariablesValidator);

            _variablesValidators = variablesValidators;

            // The comparer gets a single equality rule, for network variables.
            var networkEqualityRule = new List<IVariablesEqualityRule>
            {
	            new NetworkVariablesEqualityRule()
            };

            _addVariableComparer = new PasteVariableComparer(networkEqualityRule);

            // Order matters: the clone-on-same-id adapter runs first, so the network adapter sees
            // the possibly cloned variable.
            var variableToProjectAdapters = new List<VariableToProjectAdapter>
            {
		            new CloneVariableOnSameIdAndDifferentType(),
                    new NetworkVariableAdapter(_host)
            };

            _variableAdapters = variableToProjectAdapters;

        }

        /// <summary>
        /// The same instance is returned by GetVariableDescriptor when a lookup finds nothing.
        /// </summary>
        public IVariableDescriptor EmptyVariableDescriptor => EmptyVariableInfo.Instance;

        /// <inheritdoc/>
        public CommandProcessor.BaseCommandProcessor CreateLogicCommandProcessor(ICommandProcessor externalVisualizationProcessor)
        {
            // With no open project document, ?. passes a null variable manager here instead of
            // throwing.
            var variablesService = new SelectVariableFromContainersService(_host, _host.CreateVariablePageFactoryByProject(), _host.View.GetProjectDocument()?.ManagerInfoVariables, _host, _projectSettingsModelRepo,
                                                                           GetDeviceDescription());
            var simulationService = new UpdateSimulationVariableService(_simulationVariableRepository);

            var commandService = new AddCommandToToolbarService(externalVisualizationProcessor, _toolbarCommandCollection);

            // GetVariableSource throws InvalidOperationException without an open project document,
            // so building the processor needs one. Logic input commands are handled first, and
            // simulation commands fall to the nested SimulationCommandProcessor.
            var processor = new LogicInputCommandProcessor(new ExternalVisualizationHost(GetVariableSource(), variablesService), _host,
                                                           new SimulationCommandProcessor(simulationService, commandService, _host.View, null));

            return processor;
        }
        public CommandManager GetCommandManager()
        {
            // Returns the application-wide command manager, shared by all callers.
            return Program.CommandsManager;
		}

        /// <summary>
        /// Событие о переименовании документа
        /// Вызывают событие в формах
        /// </summary>
        /// <param name="name"></param>
        public void OnNameScreenChanged(string name, NUIDocument documentTab)
		{
			// The property grid title is updated before the tab check, so it changes even when
			// documentTab is null.
			Program.MainForm.propertyGrid.Text = string.Format(Owen.ExternalInterfaces.Properties.Resources.String5, name);

            // The pattern match also serves as the null check: a null tab returns here.
            if (documentTab is not NUIDocument document)
                return;

			if (document.Client is IViewPanel viewPanel)
            { 
                // This is a direct cast, so a main view that is not IVisualizationItemView throws
                // InvalidCastException; the null check below handles only a null view.
                var view = (IVisualizationItemView)viewPanel.GetMainView();
                if (view != null)
                {
                    // The tab text comes from the document's title, not from the name argument.
                    document.Text = view.Document.Title;
                }
            }

		}
		/// <summary>
		/// Удаляет документ
		/// </summary>
		/// <param name="tab"></param>
		public void RemoveContainer(NUIDocument tab)
        {
			(_host.View as IDockManagerContainer).DockManager.DocumentManager.RemoveDocument(tab);
        }
		/// <summary>
		/// Активирует документ
		/// </summary>
		/// <param name="tab"></param>
		public void ActivateContainer(NUIDocument tab)
        {
			(_host.View as IDockManagerContainer).DockManager.DocumentManager.ActiveDocument = tab;
        }
		/// <summary>
		/// Добавляет документ
		/// </summary>
		/// <param name="container"></param>
		/// <param name="title"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public void AddContainer(Control container, string title)
        {
            // A null container is rejected before any painting is suspended.
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

			// The view is expected to implement IDockManagerContainer. Otherwise the as-cast
			// yields null and this line throws NullReferenceException.
			var dockManager = (_host.View as IDockManagerContainer).DockManager;

            try
            {
                // Painting stays suspended while the tab is built and added. The finally block
                // resumes it even if creating or adding the document throws.
                dockManager.SuspendPainting();
                var container_tab = new NUIDocument(title); 
                var cmds = new CommandCollection(false);

                // When the container is disposed, this callback removes cmds from the global
                // command manager, tying the collection's lifetime to the container.
                DisposedComponent.Register(container, () => Program.CommandsManager.RemoveCollection(cmds));

                container_tab.Client = container;
                dockManager.DocumentManager.AddDocument(container_tab);
			}
			finally
			{
                dockManager.ResumePainting(true);
			}
        }

		public IEnumerable<NUIDocument> GetDocumentTabs()
		{
			return (_host.View as IDockManagerContainer).DockManager.DocumentManager.Documents;
		}

        public void OnGridEnabled(object drawingView)
        {
	        // Only Nevron drawing views are handled; other objects are ignored. The grid is
	        // toggled by passing the opposite of its current visibility.
	        if (drawingView is NDrawingView view)
	        {
		        DrawingView.ChangeGridView(!view.Grid.Visible, view);
	        }
        }

		public void SelectPropertyElement(ISelectableElement selectableElement)
		{
			((IObjectPropertyView)_host.View).SelectElement(selectableElement);
		}
		public void SetTooltipElement(NDrawingView view, string title = null, string content = null)
		{
			_host.View.SetControlTooltip(view, title, content);
		}

		public void ResetTooltipElement()
		{
			_host.View.ResetControlTooltip();
		}
		public void ReinitializeLibrary(IViewPanel panel)
		{
			_host.View.LibraryPresenter.ReinitializeLibrary(panel);
		}

		public string DevicePackageLocation => OwenLogicFolderPath.OwenLogicBinDevicePath;

        public NLibraryBrowser LibraryBrowser
        {
            get
            {
				return _host.View.LibraryPresenter.LibraryBrowser;
            } 
		}
        public void SetModifiedProject()
        {
	        _host.SetModifiedProject();
        }

        public ISourceData GetSourceData()
		{
			return Brand.Current.GetTargetsSource();
		}
		public IModifiedEventHandler GetModifiedEventHandler()
		{
			return _host.View;
		}

		public void UpdateTitleDocument(IDocument doc)
		{
			_host.UpdateTitleDocument(doc);
		}

		public IVariableSource GetVariableSource()
		{
			// Throws InvalidOperationException when no project document is open.
			var doc = _host.View.GetProjectDocument() ?? throw new InvalidOperationException();
			return doc.GetVariablesSource();
		}

        public IVariableDescriptor GetVariableDescriptor(Guid idVariableDescriptor)
        {
			// Searches only the first scheme document; First throws if the host has none. An
			// unknown id yields EmptyVariableInfo.Instance, never null.
			var result = _host.GetSchemeDocuments().First().GetVariableDescriptor(idVariableDescriptor);
			if (result is null)
				return EmptyVariableInfo.Instance;

			return result;
        }
        public void UpdateUserProgram()
        {
            // The view must implement IUpdateUserProgramService, or the cast throws.
            var updateService = (IUpdateUserProgramService)_host.View;
            updateService.SetNeedUpdateProgram();
        }

        public IVariableDescriptor AddVariable(IVariableDescriptor variable)
        {
            // Only BaseVariableInfo instances can be stored in the project; other descriptor types
            // are rejected.
            if (variable is not BaseVariableInfo baseVariable)
				throw new InvalidOperationException();

            var log = new List<string>();
            // All stops at the first validator that fails, so the log holds messages only from
            // validators run up to that point. The messages become the exception text, one per
            // line.
            if (!_variablesValidators.All(v => v.Validate(baseVariable, log)))
            {
                var builder = new System.Text.StringBuilder();
                foreach (var s in log)
                {
                    builder.AppendLine(s);
                }
                throw new ArgumentException(builder.ToString());
            }

            var doc = _host.View.GetProjectDocument() ?? throw new InvalidOperationException();
            var vim = doc.ManagerInfoVariables;
            var vars = vim.GetVariables().ToList();

            // If a project variable matches under the comparer, it is returned and nothing is
            // added. Adding the same matching variable twice therefore yields the existing
            // instance both times.
            var sameInfo = vars.FirstOrDefault(v => _addVariableComparer.Equals(v, baseVariable));
            if (sameInfo != null) return sameInfo;

            // Adapters see the variable list as it was before this addition.
            var info = AdaptVariable(baseVariable, vars, doc.UniqueId);
			vim.Add(info);

			return info;
        }

		public void ShowWarningToUser(string message) 
        {
			_host.View.PopupNotifyService.ShowMessage(new MessageItem(Brand.Current.AppTitle, message), true, OwenSystemImages.Exclamation);
        }

		private BaseVariableInfo AdaptVariable(BaseVariableInfo info, IEnumerable<BaseVariableInfo> currentVariables, Guid ownerId)
		{
			// Materialized once so every adapter sees the same list.
			var currentVariablesList = currentVariables.ToList();
			var res = info;
			// Each adapter may return a different object; with adapters A then B the result is
			// B(A(info)).
			foreach (var adapter in _variableAdapters)
			{
				res = adapter.AdaptVariable(res, currentVariablesList);
			}

			// Ownership is set after all adapters run, so it applies to the object the last
			// adapter returned.
			res.OwnerUniqueId = ownerId;
			return res;
		}

		public IEventHandler GetVariableEventHandler()
		{
			// Uses the first scheme document, which must exist or First throws.
			var doc = _host.GetSchemeDocuments().First();
			var vim = doc.ManagerInfoVariables;
            var settings = _host.GetDeviceDescription();

			// A missing description, or a family other than ContainersVer2System, throws; only
			// that family supplies the visualization container name.
			if (settings?.DeviceFamily is not ContainersVer2System system)
            {
				throw new InvalidOperationException();
            }

			return new VariableEventHandler(new ChangeVariableReferenceFromVisualization(vim, _eventAggregator, doc), system.VisualizationContainerName);
		}

		public string PackVariablesToString(IEnumerable<IVariableDescriptor> variables)
		{

			var list = variables.ToList();
			// A throwaway repository serializes a temporary document that holds only the given
			// variables.
			var drawingDocumentRepository = new DrawingDocumentRepository(_deviceTargetRepository, _projectSettingsModelRepo);

			var document = new DrawingDocument.Builder<DrawingDocument>(_host.GetDeviceDescription()).GetResult();

            // Descriptors that are not BaseVariableInfo are not added to the document, although
            // their ids still go into the variable specification below.
            document.ManagerInfoVariables.AddRange(list.OfType<BaseVariableInfo>());

            // An empty element specification copies no scheme elements; the variable specification
            // selects exactly the listed ids.
            drawingDocumentRepository.StoreProject(document, 
                                                   new CopingElementSpecification(Enumerable.Empty<Guid>()),
                                                   new CopingVariableSpecification(list.Select(item => item.UniqueId)));

            return drawingDocumentRepository.Serialize();
		}
		public async Task<IEnumerable<IVariableDescriptor>> UnpackVariablesFromString(string variables)
		{
			// Deserialization uses new project settings instead of the injected repository.
			var drawingDocumentRepository = new DrawingDocumentRepository(_deviceTargetRepository, new ProjectSettingsModelRepository());

            drawingDocumentRepository.Deserialize(variables);

            // Variable references are not resolved while loading, and the document is built for
            // the current view's device.
            var document = await drawingDocumentRepository.LoadProjectDocumentWithoutVariableReferences(new DynamicInOutProxy(), _host.View.Device);

            return document.ManagerInfoVariables.GetVariables();
		}
		public ISurrogateSelector CreateVariableSurrogateSelector()
		{
			// One surrogate, bound to the project variable source captured now, serves all four
			// descriptor types. GetVariableSource throws here if no project document is open.
			var context = new StreamingContext(StreamingContextStates.All);
			var surrogateSelector = new SurrogateSelector();
			var surrogate = new VariableDescriptorSurrogate(GetVariableSource());
			surrogateSelector.AddSurrogate(typeof(VariableInfo), context, surrogate);
			surrogateSelector.AddSurrogate(typeof(NetworkVariableInfo), context, surrogate);
			surrogateSelector.AddSurrogate(typeof(RemoteNetworkVariableInfo), context, surrogate);
			surrogateSelector.AddSurrogate(typeof(ServiceVariableInfo), context, surrogate);
			return surrogateSelector;
		}
	}
}
