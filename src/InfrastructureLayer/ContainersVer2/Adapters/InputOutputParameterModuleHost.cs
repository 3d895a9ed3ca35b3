/*
 * Adapts the in/out parameter host interface for container editing. Message boxes go through
 * MessageBoxEx under the current brand's title, and the device description is returned as given.
 * Parameter descriptions come from a GetContainerInOutParameterDescriptionsService built in the
 * constructor. Notification, context-command, free-slot and selected-tree-node members are not
 * supported and throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Nevron.UI.WinForm.Controls;

using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;

using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

using AQteck.MessageBox;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    /// <inheritdoc />
    public class InputOutputParameterModuleHost : IInputOutputParameterHost
    {
        /// <summary>
        /// Set once in the constructor and returned unchanged by GetDeviceDescription.
        /// </summary>
        private readonly DeviceDescription _deviceDescription;

        /// <summary>
        /// Built over the template repository, a new FindDescriptorSectionService and the device
        /// repository. It receives the finder services and the linker repository on each call
        /// rather than at construction.
        /// </summary>
        private readonly GetContainerInOutParameterDescriptionsService _getContainerInputOutputParameterDescriptions;

        private readonly ILinkerEntriesRepository _linkerEntriesRepository;

        private readonly IFindNodeIndexService _findNodeIndexService;
        
        private readonly IFindNodeValueService _findNodeValueService;

        /// <summary>
        /// The constructor is internal, so hosts are created only inside this assembly. Each host
        /// gets its own finder service instances.
        /// </summary>
        internal InputOutputParameterModuleHost(DeviceDescription deviceDescription,
            IContainerTemplateRepository templateRepository, ILinkerEntriesRepository linkerEntriesRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _deviceDescription = deviceDescription;
            _linkerEntriesRepository = linkerEntriesRepository;
            _getContainerInputOutputParameterDescriptions =
                new GetContainerInOutParameterDescriptionsService(templateRepository, new FindDescriptorSectionService(), deviceDescriptionRepository);
            _findNodeIndexService = new FindNodeIndexService();
            _findNodeValueService = new FindNodeValueService();
        }

        /// <inheritdoc />
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, System.Drawing.Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
            => MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner, hyperLinkProcessor);

        /// <inheritdoc />
        public void ShowNotification(string title, string message, System.Drawing.Image image)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            // The owner window argument is not passed on; the dialog receives only the exception
            // and the application title.
            MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle);
        }

        /// <inheritdoc />
        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        /// <inheritdoc />
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public uint GetFreeSlotNumber()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public NTreeNode GetSelectedTreeNode()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IEnumerable<IContainerInputOutputParameterDescription> GetInOutContainerParameterDescriptions(InputOutputDescription description)
        {
            // Forwards the description together with this host's finder services and linker
            // entries repository, so every lookup made through one host shares those instances.
            return _getContainerInputOutputParameterDescriptions.GetByDeviceInputOutputDescription(description, _findNodeIndexService, _findNodeValueService, _linkerEntriesRepository);
        }
    }
}
