/*
 * Builds the link descriptions that connect device containers, network masters and storage
 * parameters to the logic container of a program, and writes them back through the linker
 * repository. The constructor loads the link description items once, keeps them in memory and
 * finds the single LINKS node. Every link-building method writes into that same LINKS node, and
 * the name generator built from the CONTAINERS section is used for each of those writes.
 * BuildLogicContainerDescriptor fills the logic container's own parameters, and the three
 * Build…Links methods add links. SaveLinkerDescriptionItems persists the list as it stands when
 * the task runs, so links added afterwards are not saved by that call.
 */
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class ContainersProgramBuilder : IProgramBuilder
    {
        /// <summary>
        /// These constants bound a span of 0x40000 (262144) unique parameter ids, from 0x4000_0000
        /// to 0x4004_0000.
        /// </summary>
        internal const int MinUniqueParameterId = 0x4000_0000;
        internal const int MaxUniqueParameterId = 0x4004_0000;

        /// <summary>
        /// This is the in-memory list of link description items, materialized once in the
        /// constructor. _linksNode is one of its nodes, so every link written there changes this
        /// list, and SaveLinkerDescriptionItems saves exactly this list.
        /// </summary>
        private readonly List<DescriptionItem> _linkDescriptors;
        private readonly ILinkerDescriptionItemRepository _linkerRepository;
        private readonly IFindNodeIndexService _findNodeIndexService;
        private readonly IFindNodeValueService _findNodeValueService;
        private readonly FindContainerParameterLocationService _parameterLocationService;
        /// <summary>
        /// The null! initializer is always replaced in the constructor, so the field is never null
        /// after construction.
        /// </summary>
        private readonly BuildInputOutputNodesService _buildInputOutputNodesService = null!;
        /// <summary>
        /// The constructor throws unless exactly one LINKS node exists. That is why the later
        /// `_linksNode!` uses carry no null checks.
        /// </summary>
        private readonly DescriptionItem? _linksNode;
        /// <summary>
        /// This is built from the CONTAINERS node, or from null if that node is absent. Like LINKS,
        /// more than one CONTAINERS node makes SingleOrDefault throw.
        /// </summary>
        private readonly GenerateVariableNameService? _generateVariableNameService;
        /// <summary>
        /// The same id manager is shared with the descriptor and catalog services created in
        /// BuildLogicContainerDescriptor, so ids handed out there come from one pool.
        /// </summary>
        private readonly UniqueIdManager _uniqueParameterIdManager;
        private readonly IContainerRepository _containerRepository;
        private readonly IUpdateNodeThatDescribeVariableService _parameterTypeRepository;
        private readonly ILinkLogicContainerService _linkContainerWithLogicService;
        /// <summary>
        /// This may be null. It is handed unchanged to the master container link calls.
        /// </summary>
        private readonly IMasterContainerNodeRepository? _masterContainerNodeRepository;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IVariableInfoRepository _compilingVariableRepo;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

        /// <summary>
        /// Создает построитель прграммы "Контруктора программ"
        /// </summary>
        /// <param name="uniqueParameterIdManager">Уникальные Id параметров контейнеров</param>
        /// <param name="linkerRepository"></param>
        /// <param name="findNodeIndexService"></param>
        /// <param name="parameterLocationService"></param>
        /// <param name="containerRepository"></param>
        /// <param name="parameterTypeRepository"></param>
        /// <param name="linkContainerWithLogicService"></param>
        /// <param name="masterContainerNodeRepository"></param>
        /// <param name="mappingParameterRepository"></param>
        /// <param name="stringIndexRepository"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public ContainersProgramBuilder(ILinkerDescriptionItemRepository linkerRepository,
            IFindNodeIndexService findNodeIndexService,
            FindContainerParameterLocationService parameterLocationService,
            IContainerRepository containerRepository,
            IUpdateNodeThatDescribeVariableService parameterTypeRepository,
            ILinkLogicContainerService linkContainerWithLogicService,
            UniqueIdManager uniqueParameterIdManager,
            IMasterContainerNodeRepository? masterContainerNodeRepository,
            IMappingParameterRepository mappingParameterRepository,
            IVariableInfoRepository compilingVariableRepo,
            IStringIndexRepository stringIndexRepository,
            IFindNodeValueService findNodeValueService,
            IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            // Only uniqueParameterIdManager and mappingParameterRepository are checked for null.
            // The other dependencies are stored as given, and linkerRepository is used at once to
            // load the items.
            _linkerRepository = linkerRepository;
            _parameterLocationService = parameterLocationService;
            _containerRepository = containerRepository;
            _parameterTypeRepository = parameterTypeRepository;
            _linkContainerWithLogicService = linkContainerWithLogicService;
            // ToList fixes the loaded items in one list. Later link writes and the save therefore
            // all work on the same objects.
            _linkDescriptors = _linkerRepository.LoadLinkDescriptionItems().ToList();
            _findNodeIndexService = findNodeIndexService;
            _findNodeValueService = findNodeValueService;
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _uniqueParameterIdManager = uniqueParameterIdManager ?? throw new ArgumentNullException(nameof(uniqueParameterIdManager));
            _masterContainerNodeRepository = masterContainerNodeRepository;
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
            _compilingVariableRepo = compilingVariableRepo;
            _buildInputOutputNodesService = new BuildInputOutputNodesService(stringIndexRepository);
            // SingleOrDefault throws InvalidOperationException for two or more LINKS nodes, and
            // the ?? throw covers zero. Construction therefore succeeds only with exactly one.
            _linksNode = _linkDescriptors.GetNodes("LINKS").SingleOrDefault() ?? throw new InvalidOperationException();
            _generateVariableNameService = new GenerateVariableNameService(new ContainersSection(_linkDescriptors
                .GetNodes("CONTAINERS")
                .SingleOrDefault()));
        }

        
        /// <summary>
        /// Собирает дескрипторы контейнера представаляющего собой логику "Конструктора программ"
        /// </summary>
        /// <param name="program">Программа</param>
        /// <param name="compiler">Компилятор конструктора программ</param>
        /// <param name="logicContainerDescriptor">Дескриптор контейнера логики</param>
        /// <param name="parameterDescriptorRepo"></param>
        public void BuildLogicContainerDescriptor(ProgramCode program, ContainersVer2Compiler compiler, 
            ContainerDescriptor? logicContainerDescriptor, IParameterDescriptorRepository parameterDescriptorRepo)
        {
            // Fresh services are created on each call, but they share the builder's id manager and
            // parameter type service.
            var buildLogicDescriptorsService = new BuildLogicParameterDescriptorsService(_uniqueParameterIdManager, _parameterTypeRepository);
            // The catalog value manager is keyed by the logic container's Id. A null
            // logicContainerDescriptor, despite its nullable type, fails here when Id is read.
            var generateCatalogsService = new GenerateNodeCatalogsService(_mappingParameterRepository, _compilingVariableRepo, 
                UniquePropertyNodeFullValueManager.FromContainerId(logicContainerDescriptor!.Id), _uniqueParameterIdManager);
            // All building is delegated to this call. It writes into the logic container
            // descriptor and the parameter descriptor repository passed in.
            _buildInputOutputNodesService.BuildFromContainerDescription(
                logicContainerDescriptor, 
                _compilingVariableRepo, 
                buildLogicDescriptorsService, 
                program, 
                compiler, 
                parameterDescriptorRepo, 
                _mappingParameterRepository, 
                generateCatalogsService);
        }

        
        /// <summary>
        /// Собирает все связи контейнера с логикой. В том числе стандартные и сетевые.
        /// Получает всех сетевых клиентов используемых, а также все слинкованные переменные из репозитория 
        ///     и создает связи с дескриптором контейнера логики
        /// </summary>
        public void BuildAllLogicContainerLinks(LogicContainerLinksRepository repository, 
            ContainerDescriptor logicContainerDescriptor)
        {
            // Получает всех сетевых клиентов используемых, а также все слинкованные переменные
            foreach (var (output, link, linkedContainer) in repository.GetAllLinks().Select(linkByVariable => CreateLink(linkByVariable, logicContainerDescriptor)))
            {
                // The output Guid of every link must be known to the variable repository,
                // otherwise the loop stops with InvalidOperationException.
                var variableInfo = (_compilingVariableRepo.GetByUniqueId(output) ?? throw new InvalidOperationException());
                
                // The specifications are rebuilt on every pass. Each one classifies the same
                // variableInfo independently.
                var isAdditionalOutputOfStandardVariable = new AdditionalOutputOfStandardVariableSpecification();
                // A variable counts as logged if it is an additional input of either a network or
                // a standard variable.
                var isLoggedVariable = new Owen.General.OrSpecification<BaseVariableInfo>(
                    new AdditionalInputOfNetworkVariableSpecification(_mappingParameterRepository),
                    new AdditionalInputOfStandardVariableSpecification());
                var isAdditionalOutputOfNetworkVariable = new AdditionalOutputOfNetworkVariableSpecification(_mappingParameterRepository);

                // The three checks are packed into a bitmask: bit 0 is a standard additional
                // output, bit 1 is logged, bit 2 is a network additional output. Example: only the
                // network output check holds, which gives 0 | 0 | (1 << 2) = 4 = 0b100. If two
                // checks hold, for instance giving 0b011, no case matches.
                var result = ((isAdditionalOutputOfStandardVariable.IsSatisfied(variableInfo) ? 1 : 0) << 0) |
                            ((isLoggedVariable.IsSatisfied(variableInfo) ? 1 : 0) << 1) |
                            ((isAdditionalOutputOfNetworkVariable.IsSatisfied(variableInfo) ? 1 : 0) << 2);

                // The source is the logic container node located in CreateLink. The destination is
                // the linked dynamic point taken unchanged from the repository.
                var srcLink = LinkPoint.AsContainerNodeWithIndex(link.ContainerName, link.NodeIndex);
                var dstLink = LinkPoint.AsContainerNodeWithIndex(linkedContainer.ContainerName, linkedContainer.NodeIndex);
                
                // 001 AdditionalOutputOfStandardVariable
                // 010 LoggedVariable
                // 100 AdditionalOutputOfNetworkVariable
                // 000 Ошибка
                switch (result)
                {
                    // Создаем обычную ссылку контейнре - логика
                    case 0b001:
                        // This writes one ordinary link from the logic node to the linked point.
                        _linksNode!.SetLinkValue(srcLink, dstLink, _generateVariableNameService!);
                        break;
                    
                    // Создаем тени контейнер - логика
                    case 0b010:
                        // Logged variables get a shadow-clone link instead of a plain link.
                        _linksNode!.SetLinkValueAsShadowClone(srcLink, dstLink, _generateVariableNameService!);
                        break;
                    
                    // Создаем копжию tau1,2 от контейнера к логике и в случае сетевой переменной и тени к сетевым переменным
                    case 0b100:
                        // Network additional outputs get two links from the same logic node: one
                        // to the linked point and one to the storage parameter.
                        _linksNode!.SetLinkValue(srcLink, dstLink, _generateVariableNameService!);
                        _linksNode!.SetLinkValue(srcLink, LinkPoint.AsStorageParameter(), _generateVariableNameService!);
                        break;
                    
                    // Ошибка 
                    default:
                        // This is reached when no check holds or when more than one holds. The
                        // first such link aborts the remaining links.
                        throw new InvalidOperationException();
                }
            }
        }
        
        /// <summary>
        /// Собирает все входы выходы используемые как стандартные входы и выходы логики. Все клоны переменных устройства (контейнера логики)
        /// Все постоянные величины устройства контейнера логики
        /// Все параметры контейнера логики
        /// </summary>
        public void BuildLogicContainerLinksByInputOutput(ContainerDescriptor logicContainerDescriptor)
        {
            // Ссылки входов = распекорв логики
            LinkInputsWithLogic(_linksNode!, logicContainerDescriptor);

            // Ссылки выходов распекорв логиоки
            LinkOutputsWithLogic(_linksNode!, logicContainerDescriptor);
        }
        
        /// <summary>
        /// Построить связи дескрипторов контейнеров устройства с дескриптором контейнера логки по платым АЛС
        /// Сборка происходит из параметров получнных устройством.
        /// Отдельный случай это параметры создаваемые контейнером логики и соединяющие устройство с ним. Получаются
        /// при помощи анализа так модально её назвать
        /// </summary>
        /// <param name="program">Программа</param>
        public void BuildLogicContainerLinksByVariables(ProgramCode program)
        {
            // Grouping uses the exact runtime type name. A subclass with any other name forms its
            // own group and is picked up by none of the three filters below.
            var additionalVariables = _compilingVariableRepo.GetAdditionalVariables().GroupBy(item => item.GetType().Name).ToList();

            var additionalInputVariables = additionalVariables.Where(item => item.Key == nameof(AdditionalInputVariable))
                .SelectMany(item => item).Cast<AdditionalInputVariable>().ToList();

            var additionalNetworkInputVariables = additionalVariables.Where(item => item.Key == nameof(AdditionalNetworkInputVariable))
                .SelectMany(item => item).Cast<AdditionalNetworkInputVariable>().ToList();

            var additionalOutputVariables = additionalVariables.Where(item => item.Key == nameof(AdditionalOutputVariable))
                .SelectMany(item => item).Cast<AdditionalOutputVariable>().ToList();
            
            // Inputs are linked first, then network inputs, then outputs, all into the same LINKS
            // node.
            BuildByAdditionalInputVariables(additionalInputVariables, _compilingVariableRepo, program);
            BuildByAdditionalNetworkInputVariables(additionalNetworkInputVariables, _compilingVariableRepo, program);
            BuildByAdditionalOutputVariables(additionalOutputVariables, _compilingVariableRepo, program);
        }

        /// <summary>
        /// Сохранить в файл ссылки котнтейнеров на логику
        /// </summary>
        /// <returns></returns>
        public Task SaveLinkerDescriptionItems()
        {
            // The save runs on a thread-pool thread, so any exception surfaces only when the
            // returned task is awaited.
            return Task.Run(() =>
            {
                try
                {
                    _linkerRepository.SaveLinkDescriptionItems(_linkDescriptors);
                }
                catch (FileTemplateNotCreatedException e)
                {
                    // Only a missing file template is translated into InvalidOperationException
                    // with the resource message. Other exceptions propagate unchanged.
                    throw new InvalidOperationException(Resources.LinkFileTemplateNotCreated, e);
                }
            });
        }

        
        /// <summary>
        /// Обновляет описание описание ссылок. Устанавливает индексы нужных контейнеров
        /// </summary>
        /// <param name="updateLinkNodesService"></param>
        /// <param name="deviceFamilies"></param>
        public void UpdateLinksNode(IUpdateLinkNodesService updateLinkNodesService, IEnumerable<ContainersVer2System> deviceFamilies)
        {
            // The update is delegated with the in-memory descriptors and the container repository.
            // Changes it makes are persisted by the next save.
            updateLinkNodesService.Update(_linkDescriptors, _containerRepository);
        }

        #region Linker

        /// <summary>
        /// Every input parameter location that names a container gets a storage-parameter link. It
        /// also gets a link to the logic container when a node there carries a matching DESCRIPTOR.
        /// </summary>
        private void LinkInputsWithLogic(DescriptionItem links, ContainerDescriptor logicContainerDescriptor)
        {
            var generateName = new GenerateLogicParameterNameService();

            foreach (var parameterLocation in _parameterLocationService
                .FindAllInputParameterLocations()
                .Where(item => !string.IsNullOrEmpty(item.ContainerName)))
            {
                // The container is loaded by its template name, but the link point keeps the
                // location's own container name.
                var containerDescriptor = _containerRepository
                    .LoadContainerByName(DescriptionItem.GetTemplateContainerName(parameterLocation.ContainerName));
                // The parameter id is matched as a string against the container's nodes.
                var nodeIndex = _findNodeIndexService.FindByParameterId(parameterLocation.ParameterId.ToString(),
                    containerDescriptor);
                var value = _findNodeValueService.FindByNodeIndex(nodeIndex, containerDescriptor);
                var parameterProvider = LinkPoint.AsContainerNodeWithValueAndIndex(parameterLocation.ContainerName,
                    nodeIndex, value);
                    
                // The name generated for the input is matched as a DESCRIPTOR prefix in the logic
                // container.
                var linkParameterNodeIndex = FindNodeIndexByDescriptorNodeValue(generateName.GetInputParameterDescriptiorName(parameterLocation), logicContainerDescriptor);
                
                // A negative index means no logic node matched.
                var isLinkedWithLogic = linkParameterNodeIndex >= 0;
                
                if (isLinkedWithLogic)
                {
                    var linkValue = _findNodeValueService.FindByNodeIndex(linkParameterNodeIndex, logicContainerDescriptor);
                    var parameterReceiver = LinkPoint.AsContainerNodeWithValueAndIndex(logicContainerDescriptor.Name,
                        linkParameterNodeIndex, linkValue);
                    // This links the device container parameter to the logic node, in
                    // provider-to-receiver order.
                    links.SetLinkValue(parameterProvider, parameterReceiver, _generateVariableNameService!);
                }
                
                // This runs whether or not a logic match was found, so an unmatched input still
                // gets its storage link.
                links.SetLinkValue(parameterProvider, LinkPoint.AsStorageParameter(), _generateVariableNameService!);
            }
        }
        
        /// <summary>
        /// Outputs mirror the inputs with the direction reversed: the logic node is the source and
        /// the device container parameter is the target. Unlike inputs, an output without a
        /// matching logic node gets no links at all, not even a storage link.
        /// </summary>
        private void LinkOutputsWithLogic(DescriptionItem links, ContainerDescriptor logicContainerDescriptor)
        {
            var generateName = new GenerateLogicParameterNameService();
            foreach (var parameterLocation in _parameterLocationService
                .FindAllOutputParameterLocations()
                .Where(item => !string.IsNullOrEmpty(item.ContainerName)))
            {
                var parameterNodeIndexInLogic = FindNodeIndexByDescriptorNodeValue(generateName.GetOutputParameterDescriptiorName(parameterLocation), logicContainerDescriptor);
                // Only the current pass is skipped. An output parameter with no matching descriptor
                // in the logic container is left unlinked, and later outputs are still linked
                // if their descriptors exist.
                if (parameterNodeIndexInLogic < 0)
                {
                    continue;
                }
                
                var logicNodeValue = _findNodeValueService.FindByNodeIndex(parameterNodeIndexInLogic, logicContainerDescriptor);
                var logicReceiver = LinkPoint.AsContainerNodeWithValueAndIndex(logicContainerDescriptor.Name,
                    parameterNodeIndexInLogic, logicNodeValue);
                
                // The device container is loaded only after a logic match exists, so unmatched
                // outputs cost no container lookup.
                var containerDescriptor = _containerRepository.LoadContainerByName(DescriptionItem.GetTemplateContainerName(parameterLocation.ContainerName));
                var nodeIndex = _findNodeIndexService.FindByParameterId(parameterLocation.ParameterId.ToString(), containerDescriptor);
                var value = _findNodeValueService.FindByNodeIndex(nodeIndex, containerDescriptor);
                var containerProvider = LinkPoint.AsContainerNodeWithValueAndIndex(parameterLocation.ContainerName, nodeIndex, value);
                
                // The logic node writes into the container parameter and also into the storage
                // parameter.
                links.SetLinkValue(logicReceiver, containerProvider, _generateVariableNameService!);
                links.SetLinkValue(logicReceiver, LinkPoint.AsStorageParameter(), _generateVariableNameService!);
            }
        }

        /// <summary>
        /// This is a prefix match on the DESCRIPTOR property, so a descriptor that merely begins
        /// with the generated name also matches. Nodes without a DESCRIPTOR never match, because
        /// null falls back to false.
        /// </summary>
        private static int FindNodeIndexByDescriptorNodeValue(string descriptorNodeValue, ContainerDescriptor containerDescriptor)
        {
            return containerDescriptor.GetNodeCatalogs().GetItemWithChildren().FindNodeWithValueIndex
                (item => item.GetPropertyValue("DESCRIPTOR")?.StartsWith(descriptorNodeValue) ?? false);
        }

        #endregion
        
        #region Creating links

        /// <summary>
        /// This turns a repository entry into a link tuple. The output Guid and the linked point
        /// pass through unchanged, and the source becomes the logic container node found for the
        /// variable.
        /// </summary>
        private (Guid Output, LinkPoint Source, LinkPoint Target) CreateLink(
            (Guid OutputUid, BaseVariable Source, LinkPoint LinkedDynamicPoint) linkByVariable, 
            ContainerDescriptor logicContainerDescriptor)
        {
            // An address of -1 is rejected before any node lookup, with ArgumentException.
            if (linkByVariable.Source.Address == -1)
            {
                throw new ArgumentException(nameof(linkByVariable));
            }

            return (
                linkByVariable.OutputUid,
                LinkPoint.AsContainerNodeWithIndex(logicContainerDescriptor.Name,
                    _findNodeIndexService.FindByVariable(linkByVariable.Source, logicContainerDescriptor)),
                linkByVariable.LinkedDynamicPoint
            );
        }

        #endregion

        #region ByAdditionalInputVariables
        /// <summary>
        /// For each additional input, the real variable must resolve, otherwise
        /// InvalidOperationException is thrown. A missing linked variable skips the entry, and the
        /// linked variable's type then picks a container link or a master link. Any other linked
        /// type throws NotSupportedException.
        /// </summary>
        private void BuildByAdditionalInputVariables(IEnumerable<AdditionalInputVariable> additionalVariables, IVariableInfoRepository linkedVariables, ProgramCode program) 
        {
            foreach (var additionalLogicVariable in additionalVariables)
            {
                var source = additionalLogicVariable.GetRealVariable(program) ?? throw new InvalidOperationException();
                var linkedVariable = linkedVariables.GetByUniqueId(additionalLogicVariable.LinkedVariableUId);
                
                // Необычная ситуация. поэтому надо выкинуть исключение?
                if (linkedVariable is null)
                {
                    continue;
                }
                    
                // Линкуется I/O устройства
                if (linkedVariable is VariableInfo)
                {
                    // Only references that come from containers are passed, so the other reference
                    // kinds of the same variable are ignored here.
                    _linkContainerWithLogicService.LinkWithSimpleContainerByStandardVariable(source,
                        linkedVariable.GetReferences().OfType<VariableReferenceFromContainer>(),
                        _generateVariableNameService!, _linksNode!);
                }
                // Линкуется параметры связей мастера и устройства
                else if (linkedVariable is RemoteNetworkVariableInfo)
                {
                    // This links to the master container's output side. The nullable master node
                    // repository is passed unchanged.
                    _linkContainerWithLogicService.LinkWithOutputMasterContainer(
                        source,
                        linkedVariable.GetRealVariable(program),
                        _generateVariableNameService!,
                        _linksNode!,
                        _masterContainerNodeRepository);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }
        #endregion
        
        #region ByAdditionalNetworkInputVariables
        
        /// <summary>
        /// Network inputs follow the same resolve-or-throw, skip-if-unlinked pattern, but all go
        /// through a single network link call.
        /// </summary>
        private void BuildByAdditionalNetworkInputVariables(IEnumerable<AdditionalNetworkInputVariable> additionalVariables, IVariableInfoRepository linkedVariables, ProgramCode program)
        {
            foreach (var additionalLogicVariable in additionalVariables)
            {
                var source = additionalLogicVariable.GetRealVariable(program) ?? throw new InvalidOperationException();
                var linkedVariable = linkedVariables.GetByUniqueId(additionalLogicVariable.LinkedVariableUId);
                if (linkedVariable is null)
                {
                    continue;
                }
                
                // Visualization references are excluded. Every other reference of the linked
                // variable takes part in the network link.
                _linkContainerWithLogicService.LinkByNetworkVariable(source, 
                    linkedVariable.GetReferences().Where(item => !(item is VariableReferenceFromVisualization)),
                    _generateVariableNameService!, _linksNode!);
            }
        }
        
        #endregion
        
        #region ByAdditionalOutputVariables

        /// <summary>
        /// Additional outputs link to the master container's input side, which is the counterpart
        /// of the remote network branch for inputs.
        /// </summary>
        private void BuildByAdditionalOutputVariables(IEnumerable<AdditionalOutputVariable> additionalVariables,
            IVariableInfoRepository linkedVariables, ProgramCode program)
        {
            // The sequence is copied to a list before looping, so it is enumerated only once.
            foreach (var additionalVariable in additionalVariables.ToList())
            {
                var source = additionalVariable.GetRealVariable(program) ?? throw new InvalidOperationException();
                var linkedVariable = linkedVariables.GetByUniqueId(additionalVariable.LinkedVariableUId);
                if (linkedVariable is null)
                {
                    continue;
                }

                // The linked variable's real variable is passed as resolved, with no null check
                // here, unlike the source above.
                _linkContainerWithLogicService.LinkWithInputMasterContainer(source, linkedVariable.GetRealVariable(
                    program), _generateVariableNameService!, _linksNode!, _masterContainerNodeRepository);
            }
        }
        #endregion
    }
}
