/*
 * Builds the device settings tree from the project's model repository. CreateNodeContainers makes
 * the containers. GetTreeNodes then fills each container's root node with tree nodes built from
 * the models. The models are split three ways: RS-485 interface models go under the interfaces
 * node, device extension models go under the modules node, and every other model goes under the
 * adjustment node. The interface proxy and the device modules host adapter are created once in the
 * constructor and shared by both steps. Both enumerations are lazy, so containers and nodes are
 * built only as the caller iterates.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.AntiCorruptionLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public class DefaultComponentsProvider : IDeviceSettingComponentsProvider
    {
        private readonly FormPresenter _mainPresenter;
        private readonly IModuleHost _inOutModuleHost;
        private readonly AddOnsInstallerFacade _factoryFacade;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IModuleInterfaceHost _moduleInterfaceHost;
        private readonly InterfaceModulesProxy _interfaceModulesProxy;
        private readonly DeviceModulesProxy _deviceModulesProxy;
        private readonly DeviceModulesHostAdapter _deviceModulesHost;

        internal DefaultComponentsProvider(FormPresenter mainPresenter,
            IModuleHost inOutModuleHost, IModuleInterfaceHost moduleInterfaceHost,
            DeviceSettingsPresenter deviceSettingsPresenter,
            AddOnsInstallerFacade factoryFacade, IEnumerable<DeviceDescription> moduleDescriptions,
            IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _mainPresenter = mainPresenter;
            _inOutModuleHost = inOutModuleHost;

            _factoryFacade = factoryFacade;
            _projectSettingsModelRepo = projectSettingsModelRepository;

            _moduleInterfaceHost = moduleInterfaceHost;
            // The same proxy feeds GetModuleInterfaces and each DeviceInterfacesContainer, so both
            // see the same interface modules.
            _interfaceModulesProxy = new InterfaceModulesProxy(_moduleInterfaceHost);
            _deviceModulesProxy = new DeviceModulesProxy();
            // The comparer given here is the one applied later by _deviceModulesHost.Sort to the
            // modules node's children.
            _deviceModulesHost = new DeviceModulesHostAdapter(
                mainPresenter, deviceSettingsPresenter, DeviceModulesTreeNodeComparer.Instance, moduleDescriptions, projectSettingsModelRepository);
        }

        public IEnumerable<IInterfaceModule> GetModuleInterfaces()
        {
            return _interfaceModulesProxy.GetModuleInterfaces();
        }

        /// <summary>
        /// Yields adjustment, interfaces, modules, dynamic inputs and dynamic outputs, in that
        /// order, which differs from the order CreateNodeContainers produces them. Being an
        /// iterator, nothing runs until enumeration starts.
        /// </summary>
        private IEnumerable<NTreeNode> CreateTreeNodes(IEnumerable<INodeContainer> nodeContainers)
        {
            // The list is materialized because it is scanned with OfType once per container kind.
            var nodeContainerList = nodeContainers.ToList();

            var dac = GetTreeNode<DeviceAdjustmentContainer>(nodeContainerList);
            var rs485InterfaceModels = _projectSettingsModelRepo.GetRs485Interfaces().Cast<IModelInfo>().ToList();
            var deviceExtensionModels = _projectSettingsModelRepo.GetDeviceExtensionModels().ToList();

            if (dac != null)
            {
                // Adjustment gets what is left after removing the other two groups. Example:
                // GetAll yields A, B, R, E, where R is RS-485 and E is an extension model; A and B
                // go here. Except also drops duplicate models.
                CreateTreeNodes(dac, _projectSettingsModelRepo.GetAll().Except(rs485InterfaceModels.Concat(deviceExtensionModels)), _deviceModulesHost);
                // An adjustment node that received no children is not yielded at all.
                if (dac.Nodes.Count > 0)
                {
                    yield return dac;
                }
            }

            var interfaceModuleContainer = nodeContainerList.OfType<DeviceInterfacesContainer>().FirstOrDefault();

            if (interfaceModuleContainer != null)
            {
                var interfaceModules = interfaceModuleContainer.GetTreeNode();
                // The flag is cleared and the tree filled before AttachToEvents, so filling
                // happens while the container is not subscribed.
                interfaceModuleContainer.IsModified = false;
                CreateTreeNodes(interfaceModules, rs485InterfaceModels, _moduleInterfaceHost);
                yield return interfaceModules;
                // This runs only when the caller asks for the next element. If enumeration stops
                // right after the interfaces node, events are never attached.
                interfaceModuleContainer.AttachToEvents();
            }

            var modulesContainer = nodeContainerList.OfType<DeviceModulesContainer>().FirstOrDefault();
            if (modulesContainer != null)
            {
                var deviceModulesTreeNode = modulesContainer.GetTreeNode();
                // When the container yields no node, nothing is filled or yielded, but events are
                // still attached.
                if (deviceModulesTreeNode != null)
                {
                    modulesContainer.IsModified = false;
                    CreateTreeNodes(deviceModulesTreeNode, deviceExtensionModels, _deviceModulesHost);
                    _deviceModulesHost.Sort(deviceModulesTreeNode.Nodes);
                    yield return deviceModulesTreeNode;
                }
                modulesContainer.AttachToEvents();
            }

            var dic = GetTreeNode<DynamicInputsContainer>(nodeContainerList);
            if (dic != null)
            {
                yield return dic;
            }

            var doc = GetTreeNode<DynamicOutputsContainer>(nodeContainerList);
            if (doc != null)
            {
                yield return doc;
            }
        }

        /// <summary>
        /// Lazy. Each enumeration creates fresh containers. The inputs and outputs containers are
        /// built before the first yield and handed to the modules container, so those same
        /// instances are yielded at the end. The device description is read only when enumeration
        /// reaches the modules check.
        /// </summary>
        public IEnumerable<INodeContainer> CreateNodeContainers()
        {
            var drawingDocument = _mainPresenter.View.GetProjectDocument();
            var inputsContainer = new DynamicInputsContainer(drawingDocument, _projectSettingsModelRepo, _inOutModuleHost);
            var outputsContainer = new DynamicOutputsContainer(drawingDocument, _inOutModuleHost);

            yield return new DeviceInterfacesContainer(_interfaceModulesProxy, _moduleInterfaceHost);
            if (_deviceModulesHost.GetDeviceDescription().DeviceFamily.IsSupportedModules)
            {
                yield return new DeviceModulesContainer(_deviceModulesProxy,
                    _factoryFacade, new INodeContainer[] { inputsContainer, outputsContainer }, _deviceModulesHost);
            }

            yield return new DeviceAdjustmentContainer();
            yield return inputsContainer;
            yield return outputsContainer;
        }

        public IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers)
        {
            return CreateTreeNodes(nodeContainers);
        }

        /// <summary>
        /// Asks each interface module from the proxy to create its default interface.
        /// </summary>
        public void CreateDefaultComponents()
        {
            foreach (var moduleInterface in GetModuleInterfaces())
            {
                moduleInterface.CreateDefaultInterface();
            }
        }

        public void DisposeModules()
        {
        }

        /// <summary>
        /// Returns the tree node of the first container of type T, or null when the list has none.
        /// </summary>
        private static NTreeNode GetTreeNode<T>(IEnumerable<INodeContainer> nodeContainers)
            where T : INodeContainer
        {
            var container = nodeContainers.OfType<T>().FirstOrDefault();
            return container?.GetTreeNode();
        }

        /// <summary>
        /// Works depth-first, filling a child with its own model children before attaching it to
        /// root. A model whose container or node is null is skipped along with its whole subtree.
        /// Every root passed in is expanded, including leaves.
        /// </summary>
        private static void CreateTreeNodes(
            NTreeNode root, IEnumerable<IModelInfo> modelInfos, IModuleHost host)
        {
            foreach (var modelInfo in modelInfos)
            {
                modelInfo.IsModified = false;
                var treeNode = modelInfo.CreateNodeContainer(host)?.GetTreeNode();
                if (treeNode != null)
                {
                    CreateTreeNodes(treeNode, modelInfo.GetModelChildren(), host);
                    root.Nodes.Add(treeNode);
                }
            }
            root.Expand();
        }



    }
}
