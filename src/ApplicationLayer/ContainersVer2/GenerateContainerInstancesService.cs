/*
 * Applies project settings to container descriptions before they are used: first for the main
 * device, then for each extension module. For the main device, it undoes rolled-back containers
 * and writes stored value differences into the container repository. For extensions, it rebuilds
 * the _DeviceModules folder from scratch. Each extension container template is loaded, given the
 * module's differences, slot-specific names, registers and IDs, and saved as an .exp file named
 * after the instance container. Pending rollbacks are always processed and removed from the change
 * repository before differences are applied.
 */
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Containers;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public class GenerateContainerInstancesService
{
    private const string DeviceModulesDirectoryName = "_DeviceModules";
    private readonly IDescriptionItemRepository _descriptionItemRepository;
    private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;
    private readonly RollBackContainerChangesService _rollBackContainerChangesService;
    private readonly IContainerChangeModelRepository _containerChangeModelsRepository;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    public GenerateContainerInstancesService(
        IDescriptionItemRepository descriptionItemRepository,
        IProjectSettingsModelRepository deviceAdjustmentOptionsRepo,
        RollBackContainerChangesService rollBackContainerChangesService,
        IContainerChangeModelRepository containerChangeModelsRepository,
        IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _descriptionItemRepository = descriptionItemRepository;
        _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
        _rollBackContainerChangesService = rollBackContainerChangesService ?? throw new ArgumentNullException(nameof(rollBackContainerChangesService));
        _containerChangeModelsRepository = containerChangeModelsRepository;
        _deviceDescriptionRepository = deviceDescriptionRepository;
    }

    public void Generate(IContainerRepository containerRepository)
    {
        // The main device runs first. Both steps read the main device family, and extensions are
        // written under that family's base directory.
        GenerateDeviceContainerInstances(containerRepository);
        GenerateDeviceExtensionContainerInstances();
    }

    private void GenerateDeviceContainerInstances(IContainerRepository containerRepository)
    {
        DeviceModel deviceInstance = _deviceAdjustmentOptionsRepo.GetMainDeviceInstance();
        if (deviceInstance == null)
        {
            // Without a main device instance there is nothing to roll back or update. In that case
            // the extension step still runs.
            return;
        }

        ContainersVer2System containersVer2System = _deviceDescriptionRepository.LoadMainDeviceFamily();
        // The rollback models are copied to a list first. The loop therefore does not depend on
        // ContainerDifferences staying unchanged while the repository removes those models.
        List<RollingBackContainerModel> rollbackContainerModels = deviceInstance.ContainerDifferences.OfType<RollingBackContainerModel>().ToList();
        foreach (RollingBackContainerModel rollbackContainerModel in rollbackContainerModels)
        {
            _rollBackContainerChangesService.RollBackByContainerName(rollbackContainerModel.ContainerName, containersVer2System);
            // Removing each rollback model after it is applied keeps the same rollback from being
            // repeated on the next Generate call.
            _containerChangeModelsRepository.RemoveRollingBackContainerModel(rollbackContainerModel.DeviceInstanceUId, rollbackContainerModel.ContainerName);
        }

        foreach (IContainerModel containerModel in deviceInstance.ContainerDifferences.OfType<IContainerModel>())
        {
            ContainerDescriptor description = containerRepository.LoadContainerByName(containerModel.ContainerName);
            // Each difference is applied to the container loaded by name and stored back. A later
            // difference for the same container name sees the earlier one's stored result.
            description.UpdateDescriptorNodeValues(containerModel.GetValues());

            containerRepository.StoreContainer(description);
        }
    }

    private void GenerateDeviceExtensionContainerInstances()
    {
        List<DeviceExtensionModel> deviceExtensionModels = _deviceAdjustmentOptionsRepo.GetDeviceExtensionModels().OfType<DeviceExtensionModel>().ToList();
        // With no extension modules, the existing _DeviceModules folder is left untouched.
        if (!deviceExtensionModels.Any())
        {
            return;
        }

        ContainersVer2System containersVer2System = _deviceDescriptionRepository.LoadMainDeviceFamily();
        string deviceModulesOriginsDirectoryName = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, containersVer2System.BaseDirectory, DeviceModulesDirectoryName);
        if (Directory.Exists(deviceModulesOriginsDirectoryName))
        {
            // The whole output folder is deleted so that .exp files of modules no longer in the
            // project do not remain next to the regenerated ones.
            Directory.Delete(deviceModulesOriginsDirectoryName, recursive: true);
        }

        foreach (DeviceExtensionModel deviceExtensionModel in deviceExtensionModels)
        {
            ContainersVer2System extensionContainersVer2System = deviceExtensionModel.DeviceDescription.DeviceFamily as ContainersVer2System;
            if (extensionContainersVer2System == null)
            {
                // Every extension must use a ContainersVer2System family. Otherwise generation
                // stops with InvalidOperationException.
                throw new InvalidOperationException();
            }

            List<RollingBackContainerModel> rollbackContainerModels = deviceExtensionModel.ContainerDifferences.OfType<RollingBackContainerModel>().ToList();
            foreach (RollingBackContainerModel rollbackContainerModel in rollbackContainerModels)
            {
                _rollBackContainerChangesService.RollBackByContainerName(rollbackContainerModel.ContainerName, extensionContainersVer2System);
                _containerChangeModelsRepository.RemoveRollingBackContainerModel(rollbackContainerModel.DeviceInstanceUId, rollbackContainerModel.ContainerName);
            }

            List<IContainerModel> containerDifferences = deviceExtensionModel.ContainerDifferences.OfType<IContainerModel>().ToList();
            foreach (ContainerDescription description in ((DeviceFamily)extensionContainersVer2System).ContainerDescriptions)
            {
                string originContainerName = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, extensionContainersVer2System.BaseDirectory, description.DetailDescriptorFileName);
                // Templates are read from each extension family's own base directory. Output
                // always goes to the main family's _DeviceModules folder.
                List<DescriptionItem> items = _descriptionItemRepository.LoadFromTemplateIfExist(originContainerName).ToList();

                UpdateContainerInstanceItems(items, containerDifferences, deviceExtensionModel, extensionContainersVer2System.SlotParameterId);

                // The name is read after UpdateContainerInstanceItems has run, so it is meant to
                // be the instance name rather than the template name.
                string fileName = items.GetContainerName() + ".exp";
                string outputDirectory = Path.Combine(deviceModulesOriginsDirectoryName, fileName);
                _descriptionItemRepository.StoreToFile(items, outputDirectory);
            }
        }
    }

    /// <summary>
    /// The order matters. Differences are looked up under the template container name, and the slot
    /// parameter is found by its unshifted M0x0d value, so both happen before IDs are shifted and
    /// the container is renamed. Registers and IDs are shifted only for SlotNumber above 0, so slot
    /// 0 keeps the template values.
    /// </summary>
    private static void UpdateContainerInstanceItems(IEnumerable<DescriptionItem> items, IEnumerable<IContainerModel> differences, DeviceExtensionModel model, string slotParameterId)
    {
        List<DescriptionItem> itemList = items.ToList();
        string originContainerName = itemList.GetContainerName();
        string instanceContainerName = DescriptionItem.CreateInstanceContainerName(originContainerName, model.ContainerModificator);

        LoadContainerDifferences(itemList, originContainerName, differences);
        UpdateRootNodeCatalogName(itemList, model.ContainerModificator);
        UpdateParameterValue(slotParameterId, itemList, model.ContainerModificator.ToString());

        if (model.SlotNumber > 0)
        {
            UpdateModbusRegisterOffset(itemList, model.SlotNumber);
            UpdateUniqueIds(itemList, model.SlotNumber);
        }

        itemList.SetContainerName(instanceContainerName);
    }

    private static void LoadContainerDifferences(IEnumerable<DescriptionItem> items, string containerName, IEnumerable<IContainerModel> containerDifferences)
    {
        // The container name is compared case-insensitively. Only the first matching difference is
        // used. When none matches, the template values stay as they are.
        IContainerModel containerModel = containerDifferences.FirstOrDefault(item => string.Equals(containerName, item.ContainerName, StringComparison.OrdinalIgnoreCase));
        if (containerModel == null)
        {
            return;
        }

        items.UpdateDescriptorNodeValues(containerModel.GetValues());
    }

    private static void UpdateRootNodeCatalogName(IEnumerable<DescriptionItem> items, uint position)
    {
        DescriptorSection sectionDescriptor = items.GetItemWithChildren().GetRootDescriptorSection();
        string displayName = sectionDescriptor.GetCurrentCultureDisplayName();

        // The text is inserted before the last character of the display name. For example, a name
        // ending in ")" gets the formatted slot text just inside the parenthesis. The number
        // passed in is the container modificator, not SlotNumber. An empty display name makes
        // Insert throw.
        string newDisplayName = displayName.Insert(displayName.Length - 1, $", {string.Format(Resources.SlotWithNumber, position)}");
        sectionDescriptor.SetCurrentCultureDisplayName(newDisplayName);
    }

    private static void UpdateModbusRegisterOffset(IEnumerable<DescriptionItem> items, uint slot)
    {
        // Single requires exactly one AUTOPARAM node. Zero or several nodes throw
        // InvalidOperationException.
        DescriptionItem autoParamItem = items.GetItemWithChildren().GetNodes("AUTOPARAM").Single();

        int beginRegister = autoParamItem.GetPropertyValue("START_MODBUS_REGISTER").ParseWithHexRecognitionAsInt();
        int offset = autoParamItem.GetPropertyValue("EXP_OFFSET").ParseWithHexRecognitionAsInt();

        // Multiplying an int by a uint is done in long arithmetic, so the product does not
        // overflow at 32 bits. For example, start 0x100, offset 0x20 and slot 2 give 0x100 + 0x40
        // = 0x140, stored as "0x140".
        long newBeginRegister = beginRegister + offset * slot;
        autoParamItem.SetPropertyValue("START_MODBUS_REGISTER", $"0x{newBeginRegister:X}");
    }

    private static void UpdateUniqueIds(IEnumerable<DescriptionItem> items, uint slot)
    {
        foreach (DescriptionItem item in items.GetItemWithChildren().GetNodes("DESCRIPTOR"))
        {
            // Every DESCRIPTOR node's M0x0d value is raised by the slot number. For example, 7
            // becomes 10 in slot 3. A non-integer value makes int.Parse throw FormatException.
            item.SetPropertyValue("M0x0d", (int.Parse(item.GetPropertyValue("M0x0d")) + slot).ToString());
        }
    }

    private static void UpdateParameterValue(string parameterId, IEnumerable<DescriptionItem> items, string parameterValue)
    {
        // First throws InvalidOperationException when no DESCRIPTOR node has the slot parameter
        // ID. The matched node's M0x06 value is set to the container modificator as text.
        DescriptionItem item = items.GetItemWithChildren().GetNodes("DESCRIPTOR").First(item => item.GetPropertyValue("M0x0d").Equals(parameterId));
        item.SetPropertyValue("M0x06", parameterValue);
    }
}
