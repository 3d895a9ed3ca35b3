/*
 * Compiles a function-block scheme for a device that uses version 2 containers, and exposes which
 * program variables sit at which container parameter locations. CompilingAsync runs the scheme
 * analyzer and stores each element's non-virtual variables in the compiling-variable repository.
 * It then runs the part analyzers and the base Compiling step on a pool thread, raising started
 * and completed domain events around that work. The demultiplexer and multiplexer collections are
 * handed to the generation services, and the two entry iterators look bit-mask variables up in
 * those same collections, throwing CompilerException when an entry is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram.WinForm;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Компилятор для работы с контейнерами v2.
    /// </summary>
    public sealed class ContainersVer2Compiler : BaseCompiler
    {
        #region Fields

        /// <summary>
        /// Part analyzers run against the builder facade during CompilingAsync; while this list is
        /// empty, no part analysis happens.
        /// </summary>
        private List<BaseAnalyzer> _analyzers = new();

        private readonly IComponentsBuilderProvider _componentsBuilderProvider;

        /// <summary>
        /// Multiplexer elements keyed by output parameter location; the same instance is passed to
        /// the output multiplexer service and queried by
        /// GetDiscreteOutputVariableByParameterLocation.
        /// </summary>
        private readonly Dictionary<ParameterLocation, MultiplexerElement> _multiplexerElements;

        /// <summary>
        /// The input-side counterpart: passed to the demultiplexer service in
        /// GenerateDemultiplexerCode and queried by GetDiscreteInputVariableByParameterLocation.
        /// </summary>
        private readonly DemultiplexerCollection _demultiplexerCollection;

        private readonly FindContainerParameterLocationService _parameterLocationService;

        private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepository;

        private readonly IAnalizeVariableService _analizeVariableService;

        private readonly GenerateDemultiplexerOfInputService _generateDemultiplexerOfInputService;

        private readonly GenerateMultiplexerOfOutputsService _generateMultiplexerOfOutputsService;

        private readonly ICompilingVariableInfoRepository _compilingVariableInfoRepository;

        private readonly DomainLayer.ST.IFunctionRepository _stFunctionRepository;

        private readonly DomainLayer.IProjectSettingsModelRepository _projectSettingsModelRepo;

        private readonly DomainLayer.IDrawingDocumentRepository _drawingDocumentRepo;

        #endregion

        /// <exception cref="ArgumentNullException">
        /// Если <paramref name="componentsBuilderProvider"/> is null.
        /// </exception>
        public ContainersVer2Compiler(
            NDrawingView view,
            DeviceDescription deviceDescription,
            IComponentsBuilderProvider componentsBuilderProvider,
            IFormView mainForm,
            FindContainerParameterLocationService parameterLocationService,
            ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
            IAnalizeVariableService analizeVariableService,
            GenerateDemultiplexerOfInputService generateDemultiplexerOfInputService,
            GenerateMultiplexerOfOutputsService generateMultiplexerOfOutputsService,
            ICompilingVariableInfoRepository compilingVariableInfoRepository,
            DomainLayer.ST.IFunctionRepository stFunctionRepository,
            DomainLayer.IProjectSettingsModelRepository projectSettingsModelRepo,
            DomainLayer.IDrawingDocumentRepository drawingDocumentRepo)
            : base(view, deviceDescription, mainForm)
        {
            // Only this dependency is null-checked; the other services are stored as given.
            _componentsBuilderProvider
                = componentsBuilderProvider ?? throw new ArgumentNullException(nameof(componentsBuilderProvider));

            _multiplexerElements = new Dictionary<ParameterLocation, MultiplexerElement>();
            _demultiplexerCollection = new DemultiplexerCollection();

            // Hands output bit-mask generation to the builder as its AddCodeToEndProgramCommand,
            // so output multiplexers are produced through that callback rather than directly in
            // CompilingAsync.
            _builder.AddCodeToEndProgramCommand = GenerateOutputsAsBitMaskCommand;

            _parameterLocationService = parameterLocationService;
            _linkerDescriptionItemRepository = linkerDescriptionItemRepository;
            _analizeVariableService = analizeVariableService;
            _generateDemultiplexerOfInputService = generateDemultiplexerOfInputService;
            _generateMultiplexerOfOutputsService = generateMultiplexerOfOutputsService;
            _compilingVariableInfoRepository = compilingVariableInfoRepository;
            _stFunctionRepository = stFunctionRepository;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        /// <summary>
        /// One-shot setter that returns this for chaining: once a non-empty set is stored, any
        /// further call throws InvalidOperationException, while storing an empty set leaves the
        /// guard open.
        /// </summary>
        internal ContainersVer2Compiler SetAnalyzers(IEnumerable<BaseAnalyzer> analyzers)
        {
            if (_analyzers.Count > 0)
            {
                throw new InvalidOperationException();
            }

            _analyzers = analyzers.ToList();

            return this;
        }

        /// <summary>
        /// Получить сущности переменных с их местоположением в контейнере 
        /// для логической переменной-дискретного входа.
        /// </summary>
        /// <param name="program"> Программа, в данный момент компилируемая. </param>
        public IEnumerable<ParameterToVariableEntry> GetInputVariableWithContainerParameterEntries(ProgramCode program)
        {
            // Сначала закачиваем переменные, которые входят в дискретную битовую маску.
            foreach (var bitMaskVariable in _compilingVariableInfoRepository.LoadInputVariablesForBitMask(program))
            {
                // Both lookups use the variable's global index: the location comes from the
                // location service, and the variable from the demultiplexer registered for that
                // index. Because the method is an iterator, these lookups and any
                // CompilerException happen during enumeration, not when the method is called.
                var location = _parameterLocationService.FindByInputVariableIndex(bitMaskVariable.GetGlobalVariableIndex());

                // A demultiplexer that exists but yields no variable also aborts the enumeration
                // with CompilerException.
                var variable = GetDiscreteInputVariableByParameterLocation(bitMaskVariable.GetGlobalVariableIndex(), program)
                    ?? throw new CompilerException();

                yield return new ParameterToVariableEntry(location, variable);
            }

            // Здесь находится условие, что переменная должна быть дискретным входом.
            foreach (var discreteVariable in _compilingVariableInfoRepository.LoadInputVariablesButBitMask(program))
            {
                // Variables outside the bit mask are resolved directly against the program; a null
                // result aborts the enumeration with CompilerException.
                var variable = discreteVariable.GetRealVariable(program)
                    ?? throw new CompilerException();

                var location = _parameterLocationService.FindByInputVariableIndex(discreteVariable.GetGlobalVariableIndex());

                yield return new ParameterToVariableEntry(location, variable);
            }
        }

        /// <summary>
        /// Получить сущности переменных с их местоположением в контейнере 
        /// для логической переменной-дискретного выхода.
        /// </summary>
        /// <param name="program"> Программа, в данный момент компилируемая. </param>
        public IEnumerable<ParameterToVariableEntry> GetOutputVariableWithContainerParameterEntries(ProgramCode program)
        {
            // Сначала закачиваем переменные, которые входят в дискретную битовую маску.
            foreach (var bitMaskVariable in _compilingVariableInfoRepository.LoadOutputVariablesForBitMask(program))
            {
                // Unlike the input side, the output variable is looked up by the found location,
                // so that location must match a key in _multiplexerElements.
                var containerParameterLocation = _parameterLocationService.FindByOutputVariableIndex(bitMaskVariable.GetGlobalVariableIndex());

                var variable = GetDiscreteOutputVariableByParameterLocation(containerParameterLocation, program)
                    ?? throw new CompilerException();

                yield return new ParameterToVariableEntry(containerParameterLocation, variable);
            }

            // Здесь находится условие, что переменная должна быть дискретным выходом.
            foreach (var discreteVariable in _compilingVariableInfoRepository.LoadOutputVariablesButBitMask(program))
            {
                // Same direct resolution as for inputs outside the bit mask.
                var variable = discreteVariable.GetRealVariable(program)
                    ?? throw new CompilerException();

                var location = _parameterLocationService.FindByOutputVariableIndex(discreteVariable.GetGlobalVariableIndex());

                yield return new ParameterToVariableEntry(location, variable);
            }
        }

        /// <inheritdoc cref="ICompiler.CompilingAsync(Stream, bool, CancellationToken, Action{Element})"/>
        public override async Task<ProgramItem> CompilingAsync(
            Stream stream,
            bool isWritingProgram,
            CancellationToken cancellationToken,
            Action<Element> getElement)
        {
            // Both casts require a DrawingDocument and a ContainersGeneratorVer2; any other type
            // throws InvalidCastException before any work starts.
            var project = (DrawingDocument)_document;
            var generator = (ContainersGeneratorVer2)_componentsBuilderProvider.CreateGenerator(_deviceDescription);
            var generatorLogic = generator.GeneratorLogic;

            // The main form's presenter is registered first; the analyzer's own config parameters
            // are appended only after analysis finishes.
            _configParameters.Add(_mainForm.Presenter);

            // The rule chain from CreateRules decides which scheme checks the analyzer applies,
            // and the token lets analysis be cancelled.
            var analizer = new DefaultSchemeAnalyzer(project, generatorLogic, _drawingDocumentRepo, cancellationToken, CreateRules(project));
            var extractService = new SchemeEditor.ExtractFromElementService();

            var programItemTask
                = analizer.CreateProgramAsync(_analizeVariableService, el =>
                    {
                        // For each analyzed element, every non-virtual variable is stored together
                        // with the element, filling the repository that the entry iterators and
                        // the completed event read from; the caller's callback then gets the
                        // element if it is not null.
                        foreach (var item in extractService.GetNonVirtualVariables(el as IVariableDescriptorContainer))
                        {
                            _compilingVariableInfoRepository.Store(item, el);
                        }

                        getElement?.Invoke(el);
                    })
                    .WithAggregatedExceptions();

            var programItem = await programItemTask;

            var program = programItem.Program;

            _configParameters.AddRange(analizer.GetConfigParameters());

            // The event is created through the factory and awaited, so raising it completes before
            // the builder facade is created.
            await DomainEvents.RaiseWithDeferredCreationAsync(() => new CompilationStartedEvent(generatorLogic)).WithAggregatedExceptions();

            var builderFacade = _componentsBuilderProvider.CreateBuilderFacade(program, _mainForm.Device);

            // Выполняем сборку программы и параметров контейнера.
            var builderTask = Task.Factory.StartNew(() =>
                {
                    // Part analyzers run first, in the given order, against this program's facade.
                    // Cancellation is checked only between them and Compiling, and StartNew skips
                    // the delegate entirely if the token is already cancelled.
                    AnalyzeParts(_analyzers, builderFacade);

                    cancellationToken.ThrowIfCancellationRequested();

                    Compiling(generator, programItem, stream, cancellationToken);
                }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default)
                .WithAggregatedExceptions();

            await builderTask;

            // The completed event carries every stored variable info, the linker repository, the
            // program, an array copy of the generator's logic container data, the facade and the
            // location service.
            await DomainEvents
                .RaiseWithDeferredCreationAsync(
                    () => new CompilationCompletedEvent(
                        _compilingVariableInfoRepository.LoadAll(),
                        _linkerDescriptionItemRepository,
                        program,
                        generator.GetLogicContainerData().ToArray(),
                        builderFacade,
                        _parameterLocationService))
                .WithAggregatedExceptions();

            // Reached only after building and both events succeed; an earlier exception skips it.
            FireCompletedAnalysis(programItem);

            return programItem;
        }

        public override void GenerateDemultiplexerCode(int variableId, GlobalVariableIndex inputVariableIndex, ProgramCode program, ISynchronizationContext? synchronization)
        {
            // Delegates to the input demultiplexer service, passing this compiler and the shared
            // _demultiplexerCollection; variableId and the global index pass through unchanged.
            _generateDemultiplexerOfInputService.ByInputIndex(inputVariableIndex, variableId, program, this, _demultiplexerCollection, synchronization);
        }

        /// <inheritdoc cref="BaseCompiler.ResetListErrorElements"/>
        protected override void ResetListErrorElements()
        {
            ((DrawingDocument)_document).ResetListErrorElements();
        }

        /// <summary>
        /// Builds a decorator chain. With network descriptions, ExclusiveElementRule wraps
        /// RegisterNetworkVariableRule, which wraps SingleNetStorageVariableCheckRule, which wraps
        /// the ST library check. Without them, ExclusiveElementRule wraps the ST check directly.
        /// </summary>
        private BaseRule CreateRules(DrawingDocument project)
        {
            var rule = new StFunctionElementExistInLibraryRule(_stFunctionRepository);

            // Materialized once so the same list can be both tested and passed to
            // SingleNetStorageVariableCheckRule.
            var networkDescriptions = project.DeviceDescription.Architecture.GetNetworkDescriptions().ToList();

            if (networkDescriptions.Any())
            {
                return new ExclusiveElementRule(_mainForm,
                    new RegisterNetworkVariableRule(_projectSettingsModelRepo,
                        new SingleNetStorageVariableCheckRule(networkDescriptions, rule)));
            }

            return new ExclusiveElementRule(_mainForm, rule);
        }

        private static void AnalyzeParts(IEnumerable<BaseAnalyzer> analyzers, IBuilderFacade buildingFacade)
        {
            foreach (var analizer in analyzers)
            {
                analizer.Analyze(buildingFacade);
            }
        }

        /// <summary>
        /// Throws CompilerException with the input bit-mask message when no demultiplexer is
        /// registered for the address; otherwise returns the element's variable, which may be null.
        /// </summary>
        private BaseVariable? GetDiscreteInputVariableByParameterLocation(GlobalVariableIndex address, ProgramCode program)
        {
            var discreteInput = _demultiplexerCollection.GetDemultiplexerElement(address)
                ?? throw new CompilerException(Properties.Resources.InputBitMaskVariableNotFound);

            return discreteInput.GetInputVariable(program);
        }

        /// <summary>
        /// Throws CompilerException with the output bit-mask message when no multiplexer is keyed
        /// by this location; otherwise returns the element's variable, which may be null.
        /// </summary>
        private BaseVariable? GetDiscreteOutputVariableByParameterLocation(ParameterLocation parameterLocation, ProgramCode program)
        {
            if (!_multiplexerElements.TryGetValue(parameterLocation, out var element))
            {
                throw new CompilerException(Properties.Resources.OutputBitMaskVariableNotFound);
            }

            return element.GetOutputVariable(program);
        }

        /// <summary>
        /// Collects output dynamic elements on the active layer that satisfy the bit-mask
        /// specification for this program and gathers their descriptors. It passes these to the
        /// multiplexer service along with the shared _multiplexerElements. The compiler argument is
        /// ignored.
        /// </summary>
        private void GenerateOutputsAsBitMaskCommand(ProgramCode programCode, ICompiler _)
        {
            var specification = new OutputElementAsBitMaskSpecification(programCode);

            var outputDescriptions = _document.ActiveLayer.Nodes
                .OfType<ProgramRelayFBD.Elements.DynamicElements.BaseOutputDynamicElement>()
                .Where(specification.IsSatisfied)
                .SelectMany(item => item.GetVariableDescriptors())
                .ToList();

            // With no matching outputs, the service is not called and _multiplexerElements stays
            // as it was.
            if (outputDescriptions.Count == 0)
            {
                return;
            }

            // Descriptors of other types are dropped after the count check, so the service can
            // still receive an empty sequence; the rest go in ascending global index order.
            var elements = outputDescriptions
                .OfType<BaseOutputVariableInfo>()
                .OrderBy(item => item.GetGlobalVariableIndex());

            // The builder state becomes the synchronization context only if it implements
            // ISynchronizationContext; otherwise null is passed.
            _generateMultiplexerOfOutputsService.ByOutputVariables(elements, programCode, this, _multiplexerElements, _builder.State as ISynchronizationContext);
        }
    }
}
