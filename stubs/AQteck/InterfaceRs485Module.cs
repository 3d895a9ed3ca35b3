// Stand-in for the RS-485 interface library's entry classes (AQteck.InterfaceRs485): the factories that a device description names, and the module that adds an interface to the device's settings.
using System.Drawing;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ModbusDefinitions;

namespace AQteck.InterfaceRs485
{
    /// <summary>Interfaces on which the relay answers a master: the line holds the relay's own network variables.</summary>
    public sealed class SlaveInterfaceModuleFactory : IInterfaceModuleFactory
    {
        public IInterfaceModule CreateInterfaceModule(Rs485InterfaceDescription description, IModuleInterfaceHost host) =>
            new InterfaceRs485Module(description, host, Rs485Mode.Slave, Rs485Mode.Client);
    }

    /// <summary>Interfaces on which the relay polls a remote device and keeps the remote device's variables.</summary>
    public sealed class MasterInterfaceModuleFactory : IInterfaceModuleFactory
    {
        public IInterfaceModule CreateInterfaceModule(Rs485InterfaceDescription description, IModuleInterfaceHost host) =>
            new InterfaceRs485Module(description, host, Rs485Mode.Master, Rs485Mode.SlaveMaster);
    }

    /// <summary>
    /// Adds an RS-485 interface of one mode to the project's settings, with the device the relay exchanges with on it:
    /// the relay itself as the master sees it (address 16) or a remote device (address 1).
    /// </summary>
    public sealed class InterfaceRs485Module : IInterfaceModule
    {
        private readonly Rs485InterfaceDescription _description;
        private readonly IModuleInterfaceHost _host;
        private readonly Rs485Mode _mode;
        private readonly Rs485Mode _deviceMode;

        public InterfaceRs485Module(Rs485InterfaceDescription description, IModuleInterfaceHost host, Rs485Mode mode, Rs485Mode deviceMode)
        {
            _description = description;
            _host = host;
            _mode = mode;
            _deviceMode = deviceMode;
        }

        public bool CanAdd => true;

        public bool CanRemove => true;

        public void Initialize(IModuleHost host)
        {
        }

        public string GetTypeName() => _description.Name;

        public Image GetIcon() => null;

        public IModelInfo CreateModel(DeviceInfo deviceInfo)
        {
            var model = new InterfaceRs485Model(new Rs485InterfaceSnapshot(Guid.NewGuid(), 2, null, _description.Name, null, (uint)deviceInfo.SlotNumber,
                _mode, Rs485Protocol.ModbusRtu, Rs485Speed.Speed9600, Rs485StopBitsCount.One, Rs485Parity.None, Rs485DataBits.Eight, 1000, false),
                new InterfaceRs485PresenterFactory()) { FunctionManager = _host.GetVariableFunctionManager() };
            model.GetModelChildren().Add(new Rs485DeviceModel(new Rs485DeviceSnapshot(Guid.NewGuid(), _deviceMode == Rs485Mode.Client ? 16u : 1u,
                _deviceMode, false, false, null, 1000, 1000, 3, null, Guid.Empty, Guid.Empty, model.UniqueId, false, CreateMetaData(), 2), new Rs485DevicePresenterFactory()));
            _host.GetVariableCollectionController().AddInterfaceInfo(model);
            return model;
        }

        /// <summary>A device made on the line, not from a template: a component of its own with no name and no variables.</summary>
        private static DeviceMetaDataSnapshot CreateMetaData()
        {
            var now = DateTime.Now;
            return new DeviceMetaDataSnapshot(new ComponentMetaDataSnapshot(Guid.NewGuid(), Guid.NewGuid(), string.Empty, string.Empty, string.Empty,
                string.Empty, Enumerable.Empty<string>(), null, now, now), null);
        }

                public INodeContainer CreateNodeContainer(IModelInfo model) => model.CreateNodeContainer(_host);

        /// <summary>A new project has the interface on which the relay answers a master; one that polls devices is added by the user.</summary>
        public void CreateDefaultInterface()
        {
            if (_deviceMode != Rs485Mode.SlaveMaster)
                CreateModel(new DeviceInfo((int)_host.GetFreeSlotNumber()));
        }
    }
}
