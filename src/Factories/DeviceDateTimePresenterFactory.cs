/*
 * Creates the date-time presenter node for a model, pairing it with the device held by the factory
 * and the host's device description.
 */
using System;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.Factories
{
    [Serializable]
    internal sealed class DeviceDateTimePresenterFactory : INodeContainerFactory
    {
        /// <summary>
        /// Marked NonSerialized, so the device is not written with the factory and a deserialized
        /// factory holds none.
        /// </summary>
        [NonSerialized]
        private readonly Device _device;

        public DeviceDateTimePresenterFactory(Device device)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
        }

        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            // Throws InvalidCastException unless model is a DateTimeModel and host implements
            // IDeviceDescriptor.
            return new DateTimePresenter(	(DateTimeModel)model, _device, ((IDeviceDescriptor)host).GetDeviceDescription()) ;
        }
    }
}
