/*
 * Builds three context commands for one extension-module tree node: move up, move down and remove.
 * Each command calls its canExecute delegate when the menu queries UI state and again on click, so
 * a command that became invalid in between does nothing. Moving and removing register a
 * domain-event handler only for the length of the call, and dispose the registration once it
 * returns, so the slot-changed or removing events raised inside reach the events handler. After a
 * move, the moved node's siblings are re-sorted with the given comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Context commands of an extension module's node in the device settings tree: move the module
    /// one slot up or down, and remove it. The events that these changes raise go to the handler of
    /// the extension modules.
    /// </summary>
    public sealed class DeviceExtensionNodeContextCommandsFactory
    {
        /// <summary>
        /// Used only to re-sort the siblings of a moved node.
        /// </summary>
        private readonly IComparer _nodeComparer;
        private readonly IDeviceExtensionEventsHandler _eventsHandler;
        private readonly IRemoveDeviceExtensionService _removeService;
        private readonly IShowingMessage _showingMessage;
        /// <summary>
        /// Passed unchanged to the remove service together with the node.
        /// </summary>
        private readonly IDictionary<INodeContainer, IDeviceModuleModelInfo> _deviceExtensionModels;

        public DeviceExtensionNodeContextCommandsFactory(IComparer nodeComparer,
            IDeviceExtensionEventsHandler eventsHandler,
            IRemoveDeviceExtensionService removeService,
            IShowingMessage showingMessage,
            IDictionary<INodeContainer, IDeviceModuleModelInfo> deviceExtensionModels)
        {
            _nodeComparer = nodeComparer ?? throw new ArgumentNullException(nameof(nodeComparer));
            _eventsHandler = eventsHandler ?? throw new ArgumentNullException(nameof(eventsHandler));
            _removeService = removeService ?? throw new ArgumentNullException(nameof(removeService));
            // Not checked for null; the click handler calls it through ?., so with null a refused
            // change is dropped without a message.
            _showingMessage = showingMessage;
            _deviceExtensionModels = deviceExtensionModels ?? throw new ArgumentNullException(nameof(deviceExtensionModels));
        }

        /// <summary>
        /// Iterator method: the null checks and command creation run only when the sequence is
        /// first enumerated, not at the call. Remove is always enabled, while the two moves ask the
        /// swap service each time.
        /// </summary>
        public IEnumerable<NCommand> CreateDeviceExtensionNodeContextComands(TreeNodeEx node, SwapDeviceExtensionSlotsService swapSlotService)
        {
            if (node == null) { throw new ArgumentNullException(nameof(node)); }
            if (swapSlotService == null) { throw new ArgumentNullException(nameof(swapSlotService)); }

            yield return CreateCommand(Resources.MoveUp, () => swapSlotService.CanUpSlotDeviceExtension(node),
                () => MoveSlot(node, swapSlotService.UpSlotDeviceExtension));
            yield return CreateCommand(Resources.MoveDown, () => swapSlotService.CanDownSlotDeviceExtension(node),
                () => MoveSlot(node, swapSlotService.DownSlotDeviceExtension));
            yield return CreateCommand(Resources.RemoveModule, () => true, () => Remove(node));
        }

        private NCommand CreateCommand(string text, Func<bool> canExecute, Action execute)
        {
            var command = new NCommand(new NCommandProperties { Text = text });
            // Enablement is re-evaluated whenever the menu asks, so it follows the module's
            // current slot.
            command.QueryUIState += delegate { command.Enabled = canExecute(); };
            command.Click += delegate
            {
                // Checked again on click because the slot state may have changed since the menu
                // was drawn.
                if (!canExecute())
                    return;
                // Only InvalidOperationException becomes a message; any other exception leaves the
                // click handler.
                try
                {
                    execute();
                }
                catch (InvalidOperationException exception)
                {
                    // The handler refuses a change that the project cannot take, for example a
                    // module whose elements are still connected; the user sees why.
                    _showingMessage?.ShowMessage(exception.Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
                }
            };
            return command;
        }

        private void MoveSlot(TreeNodeEx node, Action<NTreeNode> move)
        {
            // The handler is registered only while the move runs, so the slot-changed events
            // raised by the swap reach the events handler.
            using (DomainEvents.RegisterHandler<DeviceExtensionSlotChangedEvent>(_eventsHandler.ExtensionModuleSlotChangedEventHandler))
            {
                move(node);
            }

            // The modules keep their slot order in the tree.
            node.Parent?.Nodes.Sort(_nodeComparer);
        }

        private void Remove(TreeNodeEx node)
        {
            // Removing events raised inside RemoveFromTree reach the events handler; the
            // registration ends when the call returns.
            using (DomainEvents.RegisterHandler<DeviceExtensionModelRemovingEvent>(_eventsHandler.ExtensionModuleRemovingEventHandler))
            {
                _removeService.RemoveFromTree(node, _deviceExtensionModels);
            }
        }
    }
}
