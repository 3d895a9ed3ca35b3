// Stand-in for the extension modules library's entry class (AQteck.DeviceModules): the factory that a device description names for its modules, and the module that puts one in a slot of the device.
using System.Drawing;
using AQteck.DeviceModules.Models;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;

namespace AQteck.DeviceModules
{
    /// <summary>Makes the module of an extension module's hardware.</summary>
    public sealed class DeviceModuleFactory : IDeviceModuleFactory
    {
        public IModule CreateDeviceModule(string hardwareDev, IModuleHost host) => new DeviceModule(hardwareDev, (IDeviceModuleHost)host);
    }

    /// <summary>
    /// Puts an extension module in a free slot: its model goes to the project's settings, where the program gives the
    /// scheme the module's inputs and outputs, as the module's description (beside the program) lists them. It equals the
    /// DEV of its hardware, by which the device's family offers it.
    /// </summary>
    public sealed class DeviceModule : IModule, IEquatable<string>
    {
        private readonly string _hardwareDev;
        private readonly IDeviceModuleHost _host;

        public DeviceModule(string hardwareDev, IDeviceModuleHost host)
        {
            _hardwareDev = hardwareDev;
            _host = host;
        }

        public void Initialize(IModuleHost host)
        {
        }

        public string GetTypeName() =>
            _host.GetModuleDescriptions().FirstOrDefault(item => string.Equals(item.Dev, _hardwareDev, StringComparison.OrdinalIgnoreCase))?.Name ?? _hardwareDev;

        public Image GetIcon() => null;

        public IModelInfo CreateModel(DeviceInfo deviceInfo)
        {
            var model = DeviceModuleModel.FromSnapshot(new DeviceModuleModelSnapshot(Guid.NewGuid(), _hardwareDev, (uint)deviceInfo.SlotNumber,
                null, null, GetTypeName(), Guid.Empty));
            _host.AddDeviceModule(model);
            return model;
        }

        public INodeContainer CreateNodeContainer(IModelInfo model) => model.CreateNodeContainer(_host);

        public bool Equals(string other) => string.Equals(_hardwareDev, other, StringComparison.OrdinalIgnoreCase);
    }
}
