namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    using System;
    using System.ComponentModel.Composition;
    using AQteck.MessageBox;
    using Owen;
    using Owen.ExternalInterfaces;
    using Owen.ExternalInterfaces.Interfaces;
    using Owen.General;
    using Owen.ProgrammableRelay;
    using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
    using Nevron.UI.WinForm.Controls;
    using System.Drawing;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using ProgramRelayFBD.DomainLayer.ContainersVer2;

    /// <summary> The container host. </summary>
    [Export(typeof(IModuleHost))]
    public class DateTimeContainerHost : IDateTimeContainerHost
    {
        private readonly IShowingMessage _messenger;
        private readonly Device _device;
        private readonly TimeContainerFactory _factory;
        private TimeContainer _timeContainer;

        public DateTimeContainerHost(IShowingMessage messenger, Device device, TimeContainerFactory factory)
        {
            _messenger = messenger;
            _device = device;
            _factory = factory;
        }

        /// <summary> The show message. </summary>
        /// <param name="text">        Message text. </param>
        /// <param name="buttons">     Buttons. </param>
        /// <param name="image">       Optional image. </param>
        /// <param name="owner">       Owner window. </param>
        /// <param name="hyperLinkProcessor">Hyper link processor. </param>
        /// <returns> Result dialog. </returns>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
        {
            return _messenger.ShowMessage(text, buttons, image, owner, hyperLinkProcessor);
        }
        
        public void ShowNotification(string title, string message, Image image)
        {
            _messenger.ShowNotification(title, message, image);
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            _messenger.ShowErrorMessageWithDetails(exception, owner);
        }

        public DeviceDescription GetDeviceDescription()
        {
            throw new NotSupportedException();
        }

        /// <summary> Gets the context commands of the tree node. </summary>
        /// <param name="ownerNode"> Owner tree node. </param>
        /// <returns> Context commands. </returns>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            return new NCommand[0];
        }

        public uint GetFreeSlotNumber()
        {
            throw new NotSupportedException();
        }

        public Task<RealDateTime> ReadDateTimeAsync()
        {
            // The time container is created on the first clock access and reused for every later
            // read and write.
            return _device.ReadDateTimeAsync(_timeContainer ??= _factory.CreateTimeContainer());
        }

        public Task WriteDateTimeAsync(RealDateTime realDateTime)
        {
            return _device.WriteDateTimeAsync(_timeContainer ??= _factory.CreateTimeContainer(), realDateTime);
        }
    }
}
