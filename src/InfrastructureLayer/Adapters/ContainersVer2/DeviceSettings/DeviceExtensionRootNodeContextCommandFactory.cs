/*
 * Builds one Add command with a submenu of one item per device target given at construction; each
 * item is labelled with the target's description name and tagged with the target. Clicking an item
 * creates the model under the owner node and marks the project modified. An OverflowException from
 * creation is shown as a message, and the project is then left unmodified.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings
{
    /// <summary>
    /// The context menu of the extension modules' root node: a command that adds a module, with one item a module the
    /// device can take; the new module goes into the first free slot, and a device with no free slot says so.
    /// </summary>
    internal sealed class DeviceExtensionRootNodeContextCommandFactory : IDeviceExtensionRootNodeContextCommandFactory
    {
        private readonly FormPresenter _formPresenter;
        private readonly CreateDeviceExtensionService _createDeviceExtensionService;
        private readonly IReadOnlyList<IDeviceTarget> _deviceExtensionTargets;

        public DeviceExtensionRootNodeContextCommandFactory(FormPresenter formPresenter,
            CreateDeviceExtensionService createDeviceExtensionService, IEnumerable<IDeviceTarget> deviceExtensionTargets)
        {
            _formPresenter = formPresenter ?? throw new ArgumentNullException(nameof(formPresenter));
            _createDeviceExtensionService = createDeviceExtensionService ?? throw new ArgumentNullException(nameof(createDeviceExtensionService));
            // The targets are copied once into a list, so the menu stays fixed even if the source
            // sequence changes later.
            _deviceExtensionTargets = deviceExtensionTargets.ToList();
        }

        public NCommand[] CreateDeviceModuleContextCommands(TreeNodeEx ownerNode)
        {
            var addCommand = new NCommand(new NCommandProperties { Text = Resources.AddExtensionModule });
            foreach (var target in _deviceExtensionTargets)
            {
                var command = new NCommand(new NCommandProperties { Text = target.GetDeviceDescription().Name, Tag = target });
                // Each lambda captures its own target, because a foreach variable is new on every
                // iteration.
                command.Click += (_, _) => AddDeviceExtension(target, ownerNode);
                addCommand.Commands.Add(command);
            }

            // With no targets, the parent command is disabled and its submenu is empty.
            addCommand.Enabled = _deviceExtensionTargets.Count > 0;
            return new[] { addCommand };
        }

        private void AddDeviceExtension(IDeviceTarget target, TreeNodeEx ownerNode)
        {
            try
            {
                _createDeviceExtensionService.CreateModel(target, ownerNode);
                // Reached only if CreateModel returns without throwing.
                _formPresenter.SetModifiedProject();
            }
            catch (OverflowException exception)
            {
                _formPresenter.ShowMessage(exception.Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
            }
        }
    }
}
