/*
 * Writes link entries into a links description node, joining nodes of the logic container to
 * container references, the storage parameter or nodes of a Modbus master container. Each public
 * method checks the storage types of its variables, loads the logic container and resolves the
 * variable's node index in it through the find-node-index service. It then calls SetLinkValue or
 * SetLinkValueAsShadowClone on linksNode. The two master-container methods mirror each other,
 * using output or input offsets and swapping the order of the two link points. Calls share no
 * state apart from the injected services and one shadow-clone specification.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    sealed class LinkLogicContainerService : ILinkLogicContainerService
    {
        private readonly IFindNodeIndexService _findNodeIndexService;
        private readonly IContainerRepository _containerRepository;
        /// <summary>
        /// Created once in the constructor and reused by LinkByNetworkVariable to choose between a
        /// shadow-clone link and a pair of plain links for each external reference.
        /// </summary>
        private readonly UseShadowCloneSpecification _useShadowCloneSpecification;

        public LinkLogicContainerService(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository)
        {
            _findNodeIndexService = findNodeIndexService ?? throw new ArgumentNullException(nameof(findNodeIndexService));
            _containerRepository = containerRepository;

            _useShadowCloneSpecification = new UseShadowCloneSpecification();
        }
        /// <summary>
        /// Links a Std variable of the logic container with every reference. A Write reference gets
        /// two plain links from its link point, one to the variable's logic container node and one
        /// to the storage parameter, while a Read reference gets one shadow-clone link to that
        /// node. Any other action throws NotSupportedException inside the loop, after earlier
        /// references have already been passed to linksNode.
        /// </summary>
        public void LinkWithSimpleContainerByStandardVariable(BaseVariable variable,
            IEnumerable<VariableReferenceFromContainer> references,
            GenerateVariableNameService generateVariableNameService,
            Owen.DeviceContainersVer2.DescriptionItem linksNode)
        {
            if (variable.Template.StorageType != StorageType.Std)
                throw new NotSupportedException();

            ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();

            string logicContainerName = logicContainer.Name;
            // Resolved once before the loop, since every reference links to the same node of the
            // logic container.
            int logicContainerNodeIndex = _findNodeIndexService.FindByVariable(variable, logicContainer);

            foreach (var reference in references)
            {
                LinkPoint link;

                switch (reference.ReferenceAction)
                {

                    case ReferenceAction.Write:
                        link = reference.GetLinkPoint(_findNodeIndexService, _containerRepository);

                        linksNode.SetLinkValue(link, LinkPoint.AsContainerNodeWithIndex(logicContainerName,
                                logicContainerNodeIndex),
                            generateVariableNameService);

                        linksNode.SetLinkValue(link, LinkPoint.AsStorageParameter(),
                            generateVariableNameService);
                        break;
                    case ReferenceAction.Read:
                        link = reference.GetLinkPoint(_findNodeIndexService, _containerRepository);

                        linksNode.SetLinkValueAsShadowClone(link,
                            LinkPoint.AsContainerNodeWithIndex(logicContainerName, logicContainerNodeIndex),
                            generateVariableNameService);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Links a remote variable, located in the Modbus master container by an output offset, to
        /// a Std input variable of the logic container, with the master node passed first to
        /// SetLinkValue. Returns without linking when no master container exists.
        /// </summary>
        public void LinkWithOutputMasterContainer(BaseVariable logicContainerInputVariable,
            BaseVariable remoteVariable,
            GenerateVariableNameService generateVariableNameService,
            Owen.DeviceContainersVer2.DescriptionItem linksNode,
            IMasterContainerNodeRepository masterContainerNodeRepository)
        {
            if (logicContainerInputVariable.Template.StorageType != StorageType.Std)
                throw new NotSupportedException();
            if (remoteVariable == null)
                throw new ArgumentNullException(nameof(remoteVariable));
            if (remoteVariable.Template.StorageType != StorageType.Remote)
                throw new NotSupportedException();

            // SingleOrDefault yields null when no container satisfies the master Modbus
            // specification, which ends the method quietly, and throws InvalidOperationException
            // when more than one does.
            var existingModbusMasterContainer = _containerRepository
                .LoadContainersBySpecification(MasterModbusContainerSpecification.Instance)
                .SingleOrDefault();

            if (existingModbusMasterContainer == null)
                return;

            ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();
            int logicContainerInputNodeIndex = _findNodeIndexService.FindByVariable(logicContainerInputVariable, logicContainer);

            // The descriptor supplies the address that is turned into an output offset to find the
            // node index inside the master container; a remote variable with no descriptor throws
            // InvalidOperationException.
            var networkVariableDescriptor = masterContainerNodeRepository
                                                .GetByVariableLocation(VariableLocation.FromVariable(remoteVariable))
                                            ?? throw new InvalidOperationException();

            var networkVariableLinkPoint = LinkPoint.AsContainerNodeWithIndex(existingModbusMasterContainer.Name,
                _findNodeIndexService.FindByVariableLocation(
                    VariableLocation.FromOutputOffset(networkVariableDescriptor.VariableAddress),
                    existingModbusMasterContainer));

            linksNode.SetLinkValue(networkVariableLinkPoint,
                LinkPoint.AsContainerNodeWithIndex(logicContainer.Name, logicContainerInputNodeIndex),
                generateVariableNameService);
        }

        /// <summary>
        /// Mirror of LinkWithOutputMasterContainer for an Out variable of the logic container: the
        /// master node is located by an input offset, and the logic container node is passed first
        /// to SetLinkValue with the master node second.
        /// </summary>
        public void LinkWithInputMasterContainer(BaseVariable logicContainerOutputVariable,
            BaseVariable remoteVariable,
            GenerateVariableNameService generateVariableNameService,
            Owen.DeviceContainersVer2.DescriptionItem linksNode,
            IMasterContainerNodeRepository masterContainerNodeRepository)
        {
            if (logicContainerOutputVariable.Template.StorageType != StorageType.Out)
                throw new NotSupportedException();
            if (remoteVariable == null)
                throw new ArgumentNullException(nameof(remoteVariable));
            if (remoteVariable.Template.StorageType != StorageType.Remote)
                throw new NotSupportedException();

            var existingModbusMasterContainer = _containerRepository
                .LoadContainersBySpecification(MasterModbusContainerSpecification.Instance)
                .SingleOrDefault();

            // As in the output method, a project without a Modbus master container gets no link
            // and no error.
            if (existingModbusMasterContainer == null)
                return;

            ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();
            int logicContainerOutputNodeIndex = _findNodeIndexService.FindByVariable(logicContainerOutputVariable, logicContainer);

            var networkVariableDescriptor = masterContainerNodeRepository
                                                .GetByVariableLocation(VariableLocation.FromVariable(remoteVariable))
                                            ?? throw new InvalidOperationException();

            var networkVariableLinkPoint = LinkPoint.AsContainerNodeWithIndex(existingModbusMasterContainer.Name,
                _findNodeIndexService.FindByVariableLocation(
                    VariableLocation.FromInputOffset(networkVariableDescriptor.VariableAddress),
                    existingModbusMasterContainer));

            linksNode.SetLinkValue(LinkPoint.AsContainerNodeWithIndex(logicContainer.Name, logicContainerOutputNodeIndex),
                networkVariableLinkPoint,
                generateVariableNameService);
        }

        /// <summary>
        /// Links a variable to its external references after checking the write rules over all
        /// references. More than one external Write throws
        /// WritingExternalReferencesMoreOneException, and an external Write alongside any internal
        /// Write throws InvalidOperationException. For example, one external Write with one
        /// internal Read passes, while one external Write with one internal Write fails.
        /// </summary>
        public void LinkByNetworkVariable(BaseVariable variable,
            IEnumerable<BaseReferenceToVariableDescriptor> references,
            GenerateVariableNameService generateVariableNameService,
            Owen.DeviceContainersVer2.DescriptionItem linksNode)
        {
            // Materialised once because the references are enumerated several times below.
            var referenceList = references.ToList();
            var externalRef = referenceList.Where(item => item.IsExternal() && item.ReferenceAction == ReferenceAction.Write).ToList();

            if (externalRef.Count > 1)
                throw new WritingExternalReferencesMoreOneException();

            if(externalRef.Count > 0 && referenceList.Any(item => item.IsInternal() && item.ReferenceAction == ReferenceAction.Write))
                throw new InvalidOperationException();


            ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();
            string logicContainerName = logicContainer.Name;
            int logicContainerNodeIndex;

            // Out variables are rejected and Std variables are linked; any other storage type
            // passes the checks above but writes nothing into linksNode.
            switch (variable.Template.StorageType)
            {
                case StorageType.Out:
                    throw new InvalidOperationException();
                case StorageType.Std:

                    logicContainerNodeIndex = _findNodeIndexService.FindByVariable(variable, logicContainer);

                    // Only references implementing IExternalReferenceToVariable are linked; other
                    // references in the list are used just by the write checks above.
                    foreach (var reference in referenceList.OfType<IExternalReferenceToVariable>())
                    {
                        if (reference.ReferenceAction == ReferenceAction.None)
                            throw new InvalidOperationException();

                        // When the specification holds, one shadow-clone link is written with the
                        // logic container node first. Otherwise two plain links are written, one
                        // from the reference's link point and one from the storage parameter, each
                        // listing the logic container node second.
                        if (_useShadowCloneSpecification.IsSatisfied(reference))
                        {
                            linksNode.SetLinkValueAsShadowClone(
                                LinkPoint.AsContainerNodeWithIndex(logicContainerName, logicContainerNodeIndex),
                                reference.GetLinkPoint(_findNodeIndexService, _containerRepository),
                                generateVariableNameService);
                        }
                        else
                        {
                            var storageLinkPoint = reference.GetLinkPoint(_findNodeIndexService, _containerRepository);
                            var logicContainerPoint =
                                LinkPoint.AsContainerNodeWithIndex(logicContainerName,
                                    logicContainerNodeIndex);
                            linksNode.SetLinkValue(storageLinkPoint,
                                logicContainerPoint,
                                generateVariableNameService);
                            linksNode.SetLinkValue(LinkPoint.AsStorageParameter(),
                                logicContainerPoint,
                                generateVariableNameService);
                        }
                    }
                    break;
            }
        }
    }
}
