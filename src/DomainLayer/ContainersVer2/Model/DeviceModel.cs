/*
 * Represents the device in RS-485 slave mode as a holder of IRs485VariableInfo items, with a fixed
 * name, Slave mode and a container modificator of 0. Variables are added and removed one at a time
 * with VariableAdded and VariableRemoved notifications, and each removal also raises a domain
 * event. State moves through DeviceModelSnapshot: CreateSnapshot casts every variable to
 * SlaveModeVariableModel, and the snapshot constructor rebuilds each one as that type. The
 * variable list is not serialized; after deserialization it starts empty and can be filled once
 * through Rs485VariableCollection.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Defines a model of the device which have the input or output parameter.
    /// </summary>
    [Serializable]
    public class DeviceModel : Entity<Guid>,
        IDeviceInstance,IRs485DeviceInfo, 
        IVariableDescriptorContainer
    {
        /// <summary>
        /// Уникальный идентификатор.
        /// </summary>
        private readonly Guid _uniqueId;

        /// <summary>
        /// Returned directly by ContainerDifferences, so callers edit this list in place.
        /// </summary>
        private List<IModelInfo> _containerDifferences;
        [NonSerialized]
        private List<IRs485VariableInfo> _rs485Variables;

        /// <summary>
        /// Variables models
        /// </summary>
        public List<IRs485VariableInfo> Rs485VariableCollection
        {
            get => _rs485Variables;
            set
            {
                // The setter appends rather than replaces, and it works only while the list is
                // empty. A null value throws ArgumentNullException, and a second fill throws
                // InvalidOperationException.
                if (_rs485Variables.Count > 0)
                {
                    throw new InvalidOperationException();
                }

                _rs485Variables.AddRange(value ?? throw new ArgumentNullException(nameof(value)));
            }
        }

        /// <summary>
        /// Initializes a new instance of the DeviceModel class based
        /// on the specified set of network variables.
        /// </summary>
        public DeviceModel(IEnumerable<IRs485VariableInfo> rs485Variables)
        {
            _uniqueId = Guid.NewGuid();
            _containerDifferences = new List<IModelInfo>();
            _rs485Variables = new List<IRs485VariableInfo>(rs485Variables);
        }

        public DeviceModel(DeviceModelSnapshot snapshot)
        {
            _uniqueId = snapshot.UniqueId;
            _containerDifferences = snapshot.Differences.ToList();
            // Each snapshot entry becomes a new SlaveModeVariableModel, so the rebuilt list holds
            // only that type.
            _rs485Variables = snapshot.VariableSnapshots.Select(item => new SlaveModeVariableModel(item)).Cast<IRs485VariableInfo>().ToList();
        }

        public DeviceModelSnapshot CreateSnapshot()
        {
            // Every variable must be a SlaveModeVariableModel. For any other type, Cast throws
            // InvalidCastException when the snapshot constructor enumerates the sequence.
            return new DeviceModelSnapshot(_uniqueId, _rs485Variables.Cast<SlaveModeVariableModel>().Select(item => item.CreateSnapshot()), _containerDifferences);
        }

        [OnDeserialized, Obsolete]
        private void OnDeserialized(StreamingContext sc)
        {
            // Deserialization skips constructors and this field is not serialized, so the list
            // would be null. An empty list is created here so that Rs485VariableCollection can
            // fill it.
            _rs485Variables = new List<IRs485VariableInfo>();
        }

        /// <summary>
        /// Indicating modifier for creating a node container.
        /// </summary>
        public uint ContainerModificator => 0;

        public Guid UniqueId => _uniqueId;

        public List<IModelInfo> ContainerDifferences => _containerDifferences;

        /// <summary>
        /// Tells whether the object is modified or not.
        /// </summary>
        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo => null;

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            throw new NotSupportedException();
        }

        public IList<IModelInfo> GetModelChildren()
        {
            return new List<IModelInfo>();
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Handlers are not serialized.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableAdded;
        [field: NonSerialized]
        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableRemoved;

        /// <summary>
        /// <inheritdoc cref="IRs485DeviceInfo.Name"/>
        /// </summary>
        public string Name => Resources.Slave;
        /// <summary>
        /// <inheritdoc cref="IRs485DeviceInfo.Mode"/>
        /// </summary>
        public Rs485Mode Mode => Rs485Mode.Slave;
        /// <summary>
        /// <inheritdoc cref="IRs485DeviceInfo.Address"/>
        /// </summary>
        public uint Address { get; }
        /// <summary>
        /// <inheritdoc cref="IRs485DeviceInfo.Comment"/>
        /// </summary>
        public string Comment { get; }
        /// <summary>
        /// <inheritdoc cref="IRs485DeviceInfo.IsElderRegForward"/>
        /// </summary>
        public bool IsElderRegForward { get; }
        /// <summary>
        /// <inheritdoc cref="IRs485DeviceInfo.IsElderByteForward"/>
        /// </summary>
        public bool IsElderByteForward { get; }

        public IEnumerable<IRs485VariableInfo> GetDeviceVariables() => _rs485Variables;

        /// <summary>
        /// For this device the slot is 0 and the group name is empty.
        /// </summary>
        public int GetSlotNumber() => 0;

        public string GetGroupName()
        {
            return string.Empty;
        }

        public void AddVariableModel(IRs485VariableInfo variableModel)
        {
            // Duplicates are rejected using the variable's equality, and the event fires only
            // after a successful add.
            if (_rs485Variables.Contains(variableModel))
            {
                throw new InvalidOperationException();
            }

            _rs485Variables.Add(variableModel);
            VariableAdded?.Invoke(this, new ActionEventArgs<IRs485VariableInfo>(variableModel));
        }

        public void RemoveVariableModel(IRs485VariableInfo variableModel)
        {
            // Only SlaveModeVariableModel instances are accepted; any other type throws
            // ArgumentException with its type name, and a null argument throws at GetType.
            if (!(variableModel is SlaveModeVariableModel slaveVariableModel))
            {
                throw new ArgumentException(variableModel.GetType().FullName);
            }

            // VariableRemoved fires only when the item was actually in the list.
            if (_rs485Variables.Remove(variableModel))
            {
                VariableRemoved?.Invoke(this, new ActionEventArgs<IRs485VariableInfo>(variableModel));
            }
            // The domain event is raised even when the variable was not in the list.
            DomainEvents.Raise(new NetworkVariableRemovedEvent(slaveVariableModel.VariableId));
        }

        public IRs485VariableInfo CreateVariableModel(VariableType variableType)
        {
            // The new variable receives this device but is not added to the list; callers pass it
            // to AddVariableModel.
            return new SlaveModeVariableModel(variableType, this);
        }

        public IModelInfo GetInterfaceRs485Model()
        {
            throw new NotSupportedException();
        }

        public void SerializeAsTemplate(Stream stream)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // Reports no variable descriptors, and SetVariableDescriptor ignores whatever is
            // passed to it.
            yield break;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            
        }

        /// <summary>
        /// The same Guid serves as UniqueId and as the Entity unique attribute, and it is carried
        /// through snapshots.
        /// </summary>
        protected override Guid GetUniqueAttribute()
        {
            return _uniqueId;
        }
    }

    public sealed class DeviceModelSnapshot
    {
        public Guid UniqueId { get; }

        public SlaveModeVariableSnapshot[] VariableSnapshots { get; }

        public IModelInfo[] Differences { get; }

        /// <summary>
        /// Both sequences are copied into arrays, so the snapshot does not follow later changes to
        /// the source lists.
        /// </summary>
        public DeviceModelSnapshot(Guid uniqueId, IEnumerable<SlaveModeVariableSnapshot> variableSnapshots, IEnumerable<IModelInfo> containerDifferences)
        {
            UniqueId = uniqueId;
            Differences = containerDifferences.ToArray();
            VariableSnapshots = variableSnapshots.ToArray();
        }
    }
}
