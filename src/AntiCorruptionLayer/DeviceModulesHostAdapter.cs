/*
 * Connects the device-settings tree to the project model for extension modules. It adds and
 * removes module models in the project settings repository and mirrors each change in the settings
 * presenter's tree elements. Free slot numbers are derived from the extension models already
 * stored in the repository, capped by the device description's ExtensionSlotCount. Removal asks
 * the presenter first, so a refused removal leaves the repository unchanged; afterwards the
 * dynamic input and output containers rebuild their child nodes. Lookups, sorting and module
 * descriptions are forwarded to the injected presenter, comparer and description list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.AntiCorruptionLayer
{
    internal sealed class DeviceModulesHostAdapter : BaseHostAdapter, IDeviceModuleHost
    {
        private readonly DeviceSettingsPresenter _deviceSettingsPresenter;
        private readonly NLightUIItemComparer _treeNodesComparer;

        private readonly IEnumerable<DeviceDescription> _deviceModuleDescriptions;

        public DeviceModulesHostAdapter(FormPresenter host, DeviceSettingsPresenter deviceSettingsPresenter, 
            NLightUIItemComparer treeNodesComparer, IEnumerable<DeviceDescription> deviceModuleDescriptions, 
            DomainLayer.IProjectSettingsModelRepository projectSettingsModelRepo) : base(host, projectSettingsModelRepo)
        {
            _deviceSettingsPresenter = deviceSettingsPresenter;
            _treeNodesComparer = treeNodesComparer;
            _deviceModuleDescriptions = deviceModuleDescriptions;
        }

        /// <summary>
        /// Returns null when the presenter has no DeviceModulesContainer among its containers.
        /// </summary>
        public INodeContainer GetDeviceModuleContainer() =>
            _deviceSettingsPresenter.GetNodeContainers().OfType<DeviceModulesContainer>().FirstOrDefault();

        public uint GetFreeSlotNumber()
        {
            // Null entries are skipped, so only stored models count as occupied slot numbers.
            var slotNumbers = _projectSettingsModelRepo.GetDeviceExtensionModels().Where(item => item != null).Select(item => item.SlotNumber);
            if (slotNumbers.GetFreeIndex(out var freeSlotNumber, GetDeviceDescription().ExtensionSlotCount))
                return freeSlotNumber;
            // Reached only when GetFreeIndex reports no free number within ExtensionSlotCount;
            // that count is put into the message.
            throw new InvalidOperationException(string.Format(Resources.SlotCountOverflow, GetDeviceDescription().ExtensionSlotCount));
        }

        public void AddDeviceModule(IModelInfo deviceModuleModel)
        {
            // The model goes to the repository first and then to the tree; the cast below requires
            // it to implement IDeviceModuleModelInfo.
            _projectSettingsModelRepo.Add(deviceModuleModel);
            _deviceSettingsPresenter.AddDeviceModuleElements((IDeviceModuleModelInfo)deviceModuleModel);
        }

        public void RemoveDeviceModule(IModelInfo deviceModuleModel)
        {
            if (!_deviceSettingsPresenter.RemoveDeviceModuleElements((IDeviceModuleModelInfo)deviceModuleModel))
                throw new InvalidOperationException(Resources.String198);

            _projectSettingsModelRepo.Remove(deviceModuleModel);
            // Materialized once so both container lookups below use the same enumeration.
            var nodeContainers = _deviceSettingsPresenter.GetNodeContainers().ToList();
            // Either container may be absent; the null-conditional call then does nothing.
            nodeContainers.OfType<Helper.DynamicInputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
            nodeContainers.OfType<DynamicOutputsContainer>().FirstOrDefault()?.ResetChildTreeNodes();
        }

        public T GetElement<T>(Guid elementId) => _deviceSettingsPresenter.GetElement<T>(elementId);

        public void Sort(NTreeNodeCollection nodeCollection) => nodeCollection.Sort(_treeNodesComparer);
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();

        public IEnumerable<DeviceDescription> GetModuleDescriptions() => _deviceModuleDescriptions;
    }
}
