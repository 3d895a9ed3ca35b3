/*
 * Domain model of a remote Modbus slave device: its connection settings and the remote variables
 * polled from it. It can be built fresh with a non-empty id or restored from a
 * RemoteSlaveDeviceSnapshot, and CreateSnapshot produces the reverse mapping. Variables are owned
 * in a private list. Add and remove operations raise VariableAdded and VariableRemoved after the
 * list changes. Several interface members are inert: they return empty results, a constant, or
 * throw NotSupportedException or NotImplementedException.
 */
using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ExternalInterfaces;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces.Interfaces;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    [Serializable]
    public sealed class RemoteSlaveDeviceModel : Entity<Guid>, IRs485DeviceInfo, IVariableDescriptorContainer, IModelInfo
    {
        /// <summary>
        /// Owned list of this device's variables; entries are expected to have distinct UniqueIds,
        /// which AddVariableModel enforces.
        /// </summary>
        private readonly List<RemoteVariableModel> _variableModels;
        /// <summary>
        /// Not serialized, so after deserialization it is null until set through
        /// NetworkVariableFunctionManager. CreateVariableModel needs it.
        /// </summary>
        [NonSerialized]
        private NetworkVariableFunctionManager _variableFunctionManager;

        /// <summary>
        /// Event subscribers are excluded from serialization and are lost on a round trip.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableAdded;
        [field: NonSerialized]
        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableRemoved;

        public Guid UniqueId { get; }

        public string Name { get; set; }
        
        public string InterfaceName { get; set; }

        public InterfaceType InterfaceType { get; set; }

        /// <summary>
        /// Get-only and assigned in neither constructor, so it keeps the enum's default value.
        /// </summary>
        public Rs485Mode Mode { get; }

        public uint Address { get; set; }

        public string Comment { get; set; }

        public int AttemptCount { get; set; }

        public ModbusProtocol Protocol { get; set; }

        public IPAddress IpAddress { get; set; }

        public uint Port { get; set; }

        public bool IsElderRegForward { get; set; }

        public bool IsElderByteForward { get; set; }

        public int ResponseTimeout { get; set; }

        public NetworkVariableFunctionManager NetworkVariableFunctionManager
        {
            get => _variableFunctionManager;
            // Set-once: it accepts a non-null value only while the field is null. A second
            // assignment throws InvalidOperationException, and a null value throws
            // ArgumentNullException.
            set => _variableFunctionManager = _variableFunctionManager == null ? value ?? throw new ArgumentNullException(nameof(_variableFunctionManager)) : throw new InvalidOperationException();
        }

        /// <summary>
        /// Rejects Guid.Empty but stores functionManager without a null check; the variable list
        /// starts empty.
        /// </summary>
        public RemoteSlaveDeviceModel(Guid uniqueId, NetworkVariableFunctionManager functionManager)
        {
            // ReSharper disable once PossibleNullReferenceException
            if (Equals(Guid.Empty, uniqueId)) throw new ArgumentNullException(nameof(uniqueId));
            _variableFunctionManager = functionManager;
            UniqueId = uniqueId;
            _variableModels = new List<RemoteVariableModel>();
        }

        /// <summary>
        /// Restores every setting the snapshot carries and rebuilds each variable from its own
        /// snapshot. No id check is made here, and Mode is not restored.
        /// </summary>
        public RemoteSlaveDeviceModel(RemoteSlaveDeviceSnapshot snapshot, NetworkVariableFunctionManager networkVariableFunctionManager)
        {
            UniqueId = snapshot.UniqueId;
            Name = snapshot.Name;
            InterfaceName = snapshot.InterfaceName;
            Address = snapshot.Address;
            Comment = snapshot.Comment;
            AttemptCount = snapshot.AttemptCount;
            Protocol = snapshot.Protocol;
            IsElderByteForward = snapshot.IsElderByteForward;
            IsElderRegForward = snapshot.IsElderRegForward;
            ResponseTimeout = snapshot.ResponseTimeout;
            // Each RemoteVariableModel(snapshot) call may raise a domain event asking for its
            // owner device reference to be filled in.
            _variableModels = snapshot.VariableSnapshots.Select(item => new RemoteVariableModel(item)).ToList();
            IpAddress = snapshot.IpAddress;
            InterfaceType = snapshot.InterfaceType;
            Port = snapshot.Port;
            _variableFunctionManager = networkVariableFunctionManager;
        }

        public RemoteSlaveDeviceSnapshot CreateSnapshot()
        {
            // Exports the current variables by snapshotting each one; the snapshot constructor
            // copies the sequence into an array.
            return new RemoteSlaveDeviceSnapshot(UniqueId, Name, InterfaceName, Address, Comment, AttemptCount, Protocol, IsElderRegForward, IsElderByteForward, ResponseTimeout, _variableModels.Select(item => item.CreateSnapshot()), IpAddress, Port, InterfaceType);
        }

        public IEnumerable<IRs485VariableInfo> GetDeviceVariables()
        {
            // Hands out the live list itself, so later adds and removes show through an existing
            // reference.
            return _variableModels;
        }

        public int GetSlotNumber()
        {
            // Always slot 1 for this device kind.
            return 1;
        }

        public string GetGroupName()
        {
            // The group is named after the device id in Guid's default string format.
            return UniqueId.ToString();
        }

        /// <summary>
        /// Accepts only RemoteVariableModel instances whose UniqueId is not already in the list,
        /// and throws otherwise. The event fires after the add.
        /// </summary>
        public void AddVariableModel(IRs485VariableInfo variableModel)
        {
            if (variableModel is not RemoteVariableModel model ||
                _variableModels.Any(item => Equals(item.UniqueId, model.UniqueId)))
                {
                    throw new InvalidOperationException();
                }
            _variableModels.Add(model);
            VariableAdded?.Invoke(this, new ActionEventArgs<IRs485VariableInfo>(model));
        }

        public void RemoveVariableModel(IRs485VariableInfo variableModel)
        {
            // Wrong types throw, while a model that is not in the list is ignored silently and no
            // event is raised.
            if (variableModel is not RemoteVariableModel model) throw new InvalidOperationException();
            if (_variableModels.Remove(model))
                VariableRemoved?.Invoke(this, new ActionEventArgs<IRs485VariableInfo>(model));
        }

        public int RemoveVariableModelByUniqueId(Guid variableModelUId)
        {
            // Matches are captured before RemoteAll so the removed items can still be reported in
            // the events; the return value is the count removed, 0 when none match.
            var removed = _variableModels.Where(item => Equals(item.UniqueId, variableModelUId)).ToList();
            var removedCount = _variableModels.RemoveAll(item => Equals(item.UniqueId, variableModelUId));
            foreach (var item in removed)
                VariableRemoved?.Invoke(this, new ActionEventArgs<IRs485VariableInfo>(item));
            return removedCount;
        }

        public IRs485VariableInfo CreateVariableModel(VariableType variableType)
        {
            // Picks the first read function the manager offers for this type other than None, and
            // leaves the write function as None.
            var readFunction = _variableFunctionManager.GetReadFunctions(variableType)
                .FirstOrDefault(function => function != Rs485ReadFunction.None);
            // Builds a model with a new id, one register and a Period of 100 bound to this device,
            // but does not add it; AddVariableModel must be called for that.
            var variableModel = new RemoteVariableModel(Guid.NewGuid(), this, variableType, readFunction, Rs485WriteFunction.None, 1)
            {
                Period = 100,
            };
            return variableModel;
        }

        public IModelInfo GetInterfaceRs485Model()
        {
            throw new NotSupportedException();
        }
        
        public void SerializeAsTemplate(Stream stream)
        {
            throw new NotSupportedException();
        }

        protected override Guid GetUniqueAttribute()
        {
            return UniqueId;
        }

        #region Implementation of IVariableDescriptorContainer

        /// <summary>
        /// This device exposes no variable descriptors, and SetVariableDescriptor below ignores its
        /// input.
        /// </summary>
        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield break;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
        }

        #endregion

        public bool IsModified { get; set; }

        /// <summary>
        /// Never assigned here, so it stays null.
        /// </summary>
        public IModelInfo ParentModelInfo { get; }

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            throw new NotImplementedException();
        }

        public IList<IModelInfo> GetModelChildren()
        {
            // Returns a new empty list on each call.
            return new List<IModelInfo>();
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            yield break;
        }
    }
}
