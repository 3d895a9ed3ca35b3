/*
 * Application-level operations on remote slave devices and their variables, keeping three stores
 * in step: the device repository, the variable repository (keyed by variable and device id) and
 * the variable-manager synchronization service. Device edits copy every editable field from a
 * SlaveDeviceData onto a RemoteSlaveDeviceModel, and reads turn models back into SlaveDeviceData
 * and RemoteVariableData snapshots. Adding a variable allocates the first free register and bit,
 * stores the variable, attaches it to its device, publishes change events and then registers it
 * with the variable manager. Removals tell the synchronization service first and then clear the
 * repositories and the device model.
 */
using CommandProcessor;
using ProgramRelayFBD.Annotations;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFbd.Messages.Events.Master;
using ProgramRelayFbd.Messages.Events;


namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    [UsedImplicitly]
    internal sealed class RemoteSlaveDevicesComponent : IRemoteSlaveDevicesComponent
    {
        readonly IRemoteVariableModelRepository _variableModelRepository;
        readonly IRemoteSlaveDeviceModelRepository _deviceModelRepository;
        readonly ISynchronizeWithVariableManagerService _synchronizeWithVariableManager;
        readonly NetworkVariableFunctionManager _modbusFunctionManager;
        readonly IGetFirstAvailableModbusAddressService _getFirstAvailableModbusAddressService;
        readonly IEventAggregator _eventAggregator;
        
        public RemoteSlaveDevicesComponent(
            IRemoteVariableModelRepository variableModelRepository,
            IRemoteSlaveDeviceModelRepository deviceModelRepository,
            ISynchronizeWithVariableManagerService synchronizeWithVariableManager,
            NetworkVariableFunctionManager modbusFunctionManager,
            IGetFirstAvailableModbusAddressService getFirstAvailableModbusAddressService,
            IEventAggregator eventAggregator)
        {
            _variableModelRepository = variableModelRepository;
            _deviceModelRepository = deviceModelRepository;
            // A null synchronization service fails construction immediately with
            // ArgumentNullException.
            _synchronizeWithVariableManager = synchronizeWithVariableManager ?? throw new ArgumentNullException(nameof(synchronizeWithVariableManager));
            _modbusFunctionManager = modbusFunctionManager;
            _getFirstAvailableModbusAddressService = getFirstAvailableModbusAddressService;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Throws InvalidOperationException when no device has the given id. Otherwise it
        /// overwrites the existing model in place and leaves its id and variables unchanged.
        /// </summary>
        public void UpdateSlaveDevice(SlaveDeviceData deviceData)
        {
            UpdateDeviceModel(_deviceModelRepository.GetByUniqueId(deviceData.UniqueId)
                              ?? throw new InvalidOperationException(), deviceData);
        }

        public void AddNewSlaveDevice(SlaveDeviceData data)
        {
            // Only device settings are taken from the data. Its Variables ids are not copied onto
            // the new model.
            var model = new RemoteSlaveDeviceModel(data.UniqueId, _modbusFunctionManager)
            {
                Name = data.Name,
                InterfaceType = data.InterfaceType,
                Comment = data.Comment,
                IsElderByteForward = data.IsElderByteForward,
                Address = data.Address,
                IsElderRegForward = data.IsElderRegisterForward,
                AttemptCount = data.AttemptCount,
                Protocol = data.Protocol,
                IpAddress = data.IpAddress,
                Port = data.Port,
                ResponseTimeout = data.ResponseTimeout,
                InterfaceName= data.InterfaceName
            };
            _deviceModelRepository.Add(model);
        }

        public SlaveDeviceData GetSlaveDevice(Guid deviceUniqueId)
        {
            // Converts the stored model into a SlaveDeviceData that also lists the ids of the
            // device's variables.
            return SlaveDeviceData.FromModel(_deviceModelRepository.GetByUniqueId(deviceUniqueId));
        }

        public void RemoveSlaveDevice(Guid deviceUniqueId)
        {
            // The device's variables are first collected into a list. That set is removed from the
            // variable manager, then from the variable repository one by one, and only after that
            // is the device itself removed.
            var removeVariableModels = _deviceModelRepository.GetByUniqueId(deviceUniqueId)
                .GetDeviceVariables().OfType<RemoteVariableModel>().ToList();
            _synchronizeWithVariableManager.RemoveVariables(removeVariableModels);
            foreach (var model in removeVariableModels)
                _variableModelRepository.RemoveByUniqueId(model.UniqueId, deviceUniqueId);
            _deviceModelRepository.RemoveByDeviceUId(deviceUniqueId);
        }

        public IEnumerable<SlaveDeviceData> GetAllRemoteSlaveDeviceModels()
        {
            // Deferred: each model is converted only when the result is enumerated.
            return _deviceModelRepository.GetAll().Select(SlaveDeviceData.FromModel);
        }

        public void AddNewVariable(RemoteVariableData data, Guid deviceUniqueId)
        {
            var deviceModel = _deviceModelRepository.GetByUniqueId(deviceUniqueId) ??
                              throw new InvalidOperationException();
            // Searches the device's existing variables for the first register and bit that are
            // free for this variable type, with 0x10000 passed as the search bound. If none is
            // found, the add fails with AllRegistersAreBusyException before anything is stored.
            if (!_getFirstAvailableModbusAddressService.ByVariableType(data.VariableType,
                _variableModelRepository.LoadAll(deviceModel.UniqueId)
                    .Select(NetworkVariableData.FromRs485Variable), 0x10000,
                out var firstSuitableRegister, out var firstSuitableBit))
                throw new AllRegistersAreBusyException(Resources.AllModbusRegistersAreBusy);

            // Takes the first read function the manager offers for this type that is not
            // NoFunction. The write function is always NoFunction, so ConvertModbusFunctionFrom
            // reports the read function for a new variable.
            var functionRead = _modbusFunctionManager.GetReadFunctions(data.VariableType)
                .FirstOrDefault(function => function != Rs485ReadFunction.NoFunction);
            var functionWrite = Rs485WriteFunction.NoFunction;

            // Register and Bit come from the allocation above, not from the data. The other
            // editable fields are copied from the data.
            var variableModel = new RemoteVariableModel(data.VariableUniqueId, deviceModel, data.VariableType,
                functionRead, functionWrite, 1)
            {
                Register = firstSuitableRegister,
                Bit = firstSuitableBit,
                Comment = data.Comment,
                Name = data.Name,
                ByChanging = data.ByChanging,
                Period = data.Period,
                RegisterCount = data.RegisterCount,
                VariableAsCommand = data.VariableAsCommand
            };
            // Stored in the repository and then attached to the device model, so both hold the
            // variable before any event goes out.
            _variableModelRepository.Store(variableModel, deviceUniqueId);

            deviceModel.AddVariableModel(variableModel);
            // Three events announce the new variable's Modbus function, its register with the
            // register count, and its bit. Each event is tagged with the variable id and the
            // device id.
            _eventAggregator.Publish(new ModbusFunctionChangedEvent(
                RemoteVariableData.ConvertModbusFunctionFrom(variableModel.ReadFunction, variableModel.WriteFunction).ToLogicMessage(), variableModel.UniqueId, variableModel.DeviceModelInfo.UniqueId));
            _eventAggregator.Publish(new RemoteVariableRegisterChangedEvent(variableModel.Register,
                variableModel.RegisterCount, variableModel.UniqueId, variableModel.DeviceModelInfo.UniqueId));
            _eventAggregator.Publish(new RemoteVariableBitChangedEvent(variableModel.Bit,
                variableModel.UniqueId, variableModel.DeviceModelInfo.UniqueId));

            // Registered with the variable manager last, after the model is complete, stored and
            // announced.
            _synchronizeWithVariableManager.AddNewVariable(variableModel);
        }

        public void RemoveVariableByUniqueId(Guid variableUniqueId, Guid deviceUniqueId)
        {
            var deviceModel = _deviceModelRepository.GetByUniqueId(deviceUniqueId);
            if (deviceModel == null)
                throw new InvalidOperationException();

            // Collects the device's variables with this id. The list is empty when none match, and
            // the repository and device removals below still run.
            var matchSlaveDevices = deviceModel.GetDeviceVariables().OfType<RemoteVariableModel>()
                .Where(@var => @var.UniqueId == variableUniqueId).ToList();

            // Same removal order as RemoveSlaveDevice: variable manager, then repository, then the
            // device model.
            _synchronizeWithVariableManager.RemoveVariables(matchSlaveDevices);
            _variableModelRepository.RemoveByUniqueId(variableUniqueId, deviceUniqueId);
            deviceModel.RemoveVariableModelByUniqueId(variableUniqueId);
        }

        public RemoteVariableData GetVariable(Guid variableUniqueId)
        {
            // Looks the variable up by its own id alone. The overload below also takes the owning
            // device's id.
            return RemoteVariableData.FromModel(_variableModelRepository.LoadByVariableModelUniqueIdOnly(variableUniqueId));
        }
        public RemoteVariableData GetVariable(Guid variableUniqueId, Guid deviceUniqueId)
        {
            return RemoteVariableData.FromModel(_variableModelRepository.Load(variableUniqueId, deviceUniqueId));
        }

        public IEnumerable<RemoteVariableData> GetAllRemoteVariables(Guid deviceUniqueId)
        {
            // Deferred conversion of every stored variable of the device.
            return _variableModelRepository.LoadAll(deviceUniqueId).Select(RemoteVariableData.FromModel);
        }

        /// <summary>
        /// Copies every editable field onto the existing model. UniqueId and the variable list are
        /// left as they are.
        /// </summary>
        private static void UpdateDeviceModel(RemoteSlaveDeviceModel model, SlaveDeviceData data)
        {
            model.Name = data.Name;
            model.InterfaceType = data.InterfaceType;
            model.Comment = data.Comment;
            model.IsElderByteForward = data.IsElderByteForward;
            model.IsElderRegForward = data.IsElderRegisterForward;
            model.Address = data.Address;
            model.InterfaceName = data.InterfaceName;
            model.AttemptCount = data.AttemptCount;
            model.Protocol = data.Protocol;
            model.IpAddress = data.IpAddress;
            model.Port = data.Port;
            model.ResponseTimeout = data.ResponseTimeout;
        }
    }
}
