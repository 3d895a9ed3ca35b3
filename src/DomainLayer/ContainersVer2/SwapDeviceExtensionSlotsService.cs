/*
 * Moves device extensions between slots in a tree view by swapping slot numbers. Each tree node
 * leads to its node container, which keys the model info in the shared dictionary. The Can methods
 * test whether a move is possible; the Up and Down methods test again, then call
 * ChangeSlotDeviceExtension, which updates both swapped models and their node captions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public class SwapDeviceExtensionSlotsService
    {
        private readonly IDictionary<INodeContainer, IDeviceModuleModelInfo> _deviceExtensionModelsDictionary;

        public SwapDeviceExtensionSlotsService(
            IDictionary<INodeContainer, IDeviceModuleModelInfo>
                deviceExtensionModelsDictionary)
        {
            _deviceExtensionModelsDictionary = deviceExtensionModelsDictionary;
        }

        public bool CanUpSlotDeviceExtension(NTreeNode node)
        {
            var nodeContainer = GetNodeContainerByNode(node);
            var model = _deviceExtensionModelsDictionary[nodeContainer];
            // Moving up is allowed only when some extension already holds the next slot, so an
            // extension is always swapped with a neighbour and never moved into an empty slot.
            return _deviceExtensionModelsDictionary.Values.FirstOrDefault(item =>
                item.SlotNumber == model.SlotNumber + 1) != null;
        }

        public bool CanDownSlotDeviceExtension(NTreeNode node)
        {
            var nodeContainer = GetNodeContainerByNode(node);
            // Slot 0 is the lowest; blocking a move down from it keeps the uint target slot from
            // wrapping below zero.
            return _deviceExtensionModelsDictionary[nodeContainer].SlotNumber != 0;
        }

        public void UpSlotDeviceExtension(NTreeNode node)
        {
            if (!CanUpSlotDeviceExtension(node))
                throw new InvalidOperationException(nameof(CanUpSlotDeviceExtension));
            ChangeSlotDeviceExtension(node, 1);
        }

        public void DownSlotDeviceExtension(NTreeNode node)
        {
            if (!CanDownSlotDeviceExtension(node))
                throw new InvalidOperationException(nameof(CanDownSlotDeviceExtension));
            ChangeSlotDeviceExtension(node, -1);
        }

        private void ChangeSlotDeviceExtension(NTreeNode node, int dSlot)
        {
            var nodeContainer = GetNodeContainerByNode(node);
            var model = _deviceExtensionModelsDictionary[nodeContainer];
            var fromSlot = model.SlotNumber;
            var toSlot = (uint)(fromSlot + dSlot);
            // The occupant of the target slot must be found before the moved model changes,
            // otherwise the search would find the moved model itself; when no entry matches, the
            // default pair yields a null key.
            var nodeContainerSecondItem = _deviceExtensionModelsDictionary
                .FirstOrDefault(item => item.Value.SlotNumber == toSlot).Key;

            // For example, moving down from slot 3: this model gets slot 2, and the model that
            // held slot 2 then gets slot 3.
            model.SlotNumber = toSlot;
            UpdateNodeText(nodeContainer);

            if (nodeContainerSecondItem != null &&
                _deviceExtensionModelsDictionary.TryGetValue(nodeContainerSecondItem, out var modelSecondItem))
            {
                modelSecondItem.SlotNumber = fromSlot;
                UpdateNodeText(nodeContainerSecondItem);
            }
        }

        private INodeContainer GetNodeContainerByNode(NTreeNode node)
        {
            if (!(node is TreeNodeEx treeNode))
                throw new InvalidOperationException(nameof(node));

            return treeNode.ParamsContainer;
        }

        private void UpdateNodeText(INodeContainer nodeContainer)
        {
            if (nodeContainer is null)
                throw new InvalidOperationException(nameof(nodeContainer));

            var deviceExtensionModelInfo = _deviceExtensionModelsDictionary[nodeContainer];

            // Slots are numbered from 0 but shown from 1, so slot 0 appears as 1 in the caption.
            var nodeText = string.Format(Resources.DeviceExtensionNodeText,
                deviceExtensionModelInfo.SlotNumber + 1);
            nodeContainer.GetTreeNode().Text = nodeText;
        }
    }
}
