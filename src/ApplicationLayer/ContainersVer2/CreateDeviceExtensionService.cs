/*
 * Creates device extension models and their project-tree nodes. CreateModel takes a free slot and
 * deploys the module's target. It then adds the model to the project settings repository and
 * inserts its node under the owner within one session transaction. CreateModelNodes only builds
 * nodes for existing models, in slot order. Each node gets its label from the slot number and
 * context commands built with the slot swap service.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.General.UnitOfWork;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Сервис создания устройств расширения.
    /// </summary>
    public class CreateDeviceExtensionService
    {
        private readonly FindFreeExtensionSlotService _slotService;
        private readonly SwapDeviceExtensionSlotsService _swapSlotService;
        private readonly IDeviceExtensionComponentsProvider _componentProvider;
        private readonly DeviceExtensionNodeContextCommandsFactory _deviceExtensionContextCommandFactory;
        private IProjectSettingsModelRepository _projectSettingsModelRepository;

        public CreateDeviceExtensionService(
            FindFreeExtensionSlotService slotService,
            SwapDeviceExtensionSlotsService swapSlotService,
            IDeviceExtensionComponentsProvider componentProvider,
            DeviceExtensionNodeContextCommandsFactory factory,
            IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _slotService = slotService;
            _swapSlotService = swapSlotService;
            _componentProvider = componentProvider;
            _deviceExtensionContextCommandFactory = factory;
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        /// <summary>
        /// Создать модель устройства расширения.
        /// </summary>
        /// <param name="extensionModuleTarget">Цель для создания.</param>
        /// <param name="ownerNode"> Родительский узел, к которому относится создаваемое устройство. </param>
        public IDeviceModuleModelInfo CreateModel(IDeviceTarget extensionModuleTarget, NTreeNode ownerNode)
        {
            var deviceDescription = extensionModuleTarget.GetDeviceDescription();
            // The free slot is claimed when the model is built, before deployment is attempted.
            var extensionModuleModel = new DeviceExtensionModel(_slotService.GetFreeSlot(), deviceDescription);

            try
            {
                // A missing firmware raises FirmwareNotFoundException, which is swallowed so the
                // model is still created; any other deployment exception propagates before the
                // session starts.
                extensionModuleTarget.Deploy();
            }
            catch (FirmwareNotFoundException)
            {
                //Подавляем ошибку, она описана в доменной модели.
            }

            using var session = Session.BeginTransaction();

            _projectSettingsModelRepository.Add(extensionModuleModel, session);
            CreateExtensionModuleTreeNode(extensionModuleModel, ownerNode);

            // Commit is reached only if both the repository add and node creation succeed;
            // otherwise the using disposes the session without committing.
            session.Commit();

            return extensionModuleModel;
        }

        private void CreateExtensionModuleTreeNode(IDeviceModuleModelInfo extensionModuleModel, NTreeNode ownerNode)
        {
            // The provider's node must be a TreeNodeEx with at least one TreeNodeEx child, or the
            // cast or First() throws. The context commands go on that first child, not on the new
            // node itself.
            var newNode = (TreeNodeEx)_componentProvider.CreateModuleModelTreeNode(extensionModuleModel);
            var node = newNode.Nodes.OfType<TreeNodeEx>().First();

            ownerNode.Nodes.Add(newNode);
            ownerNode.ExpandAll();

            // Slots are numbered from zero but shown from one: slot 0 is labelled 1.
            newNode.Text = string.Format(Properties.Resources.DeviceExtensionNodeText, extensionModuleModel.SlotNumber + 1);
            node.ContextCommands.AddRange(_deviceExtensionContextCommandFactory.CreateDeviceExtensionNodeContextComands(newNode, _swapSlotService));
        }

        /// <summary>
        /// Создать модели устройств.
        /// </summary>
        /// <param name="deviceExtensionModels">Модели устройств.</param>
        /// <param name="deviceExtensionsNode">Узел дерева проекта.</param>
        public void CreateModelNodes(List<DeviceExtensionModel> deviceExtensionModels, NTreeNode deviceExtensionsNode)
        {
            // Sorting by slot makes the node order follow slot numbers whatever the list order;
            // expansion is done once after all nodes are added.
            foreach (var extensionModuleModel in deviceExtensionModels.OrderBy(item => item.SlotNumber))
            {
                CreateExtensionModuleTreeNode(extensionModuleModel, deviceExtensionsNode);
            }

            deviceExtensionsNode.ExpandAll();
        }
    }
}
