/*
 * Entity for a variable that the relay exposes as a Modbus slave over RS-485, identified by
 * VariableId. It is built either from a type and device or from a SlaveModeVariableSnapshot. A
 * restored instance does not receive its device directly; it announces the owner device id through
 * a domain event so the reference can be set later. CreateSnapshot is the reverse of restoring and
 * needs the device to be present. The Name and Type setters raise domain events only on a real
 * change. Read and write functions are fixed at default, and their setters throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    [Serializable]
    internal sealed class SlaveModeVariableModel: Entity<Guid>, IRs485VariableInfo, IVariableDescriptorContainer
    {
        private string _name;
        private uint _register;
        private string _comment;
        private VariableType _variableType;
        private IRs485DeviceInfo _deviceInfo;
        private Guid _variableId;

        public SlaveModeVariableModel(VariableType variableType, IRs485DeviceInfo deviceInfo)
        {
            _variableType = variableType;
            _deviceInfo = deviceInfo;
        }

        public SlaveModeVariableModel(SlaveModeVariableSnapshot snapshot)
        {
            _variableId = snapshot.UniqueId;
            _name = snapshot.Name;
            _register = snapshot.Register;
            _comment = snapshot.Comment;
            _variableType = snapshot.DataType;
            if (snapshot.OwnerDeviceId != default)
            {
                // The event carries the owner id, this instance and the handle of the private
                // _deviceInfo field, so a handler can fill that field. A default owner id leaves
                // _deviceInfo null. If the field lookup fails, a default handle is sent.
                DomainEvents.Raise(new ReferenceToRs485DeviceDiscoveredEvent(snapshot.OwnerDeviceId, this, GetType().GetField("_deviceInfo", BindingFlags.Instance | BindingFlags.NonPublic)?.FieldHandle ?? default));
            }
        }

        /// <summary>
        /// _variableId is not copied, so a clone starts with a default VariableId that can be
        /// assigned once.
        /// </summary>
        private SlaveModeVariableModel(SlaveModeVariableModel other)
        {
            _variableType = other._variableType;
            _deviceInfo = other._deviceInfo;
            _name = other._name;
            _register = other._register;
            _comment = other._comment;
        }

        /// <summary>
        /// _deviceInfo is dereferenced, so DeviceModelInfo must be set before a snapshot is taken.
        /// </summary>
        public SlaveModeVariableSnapshot CreateSnapshot() => new SlaveModeVariableSnapshot(_variableId, _name, _register, _comment, _variableType, _deviceInfo.UniqueId);

        /// <summary>
        /// No descriptors are exposed, and SetVariableDescriptor ignores whatever it is given.
        /// </summary>
        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield break;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
        }

        /// <summary>
        /// The backing field is excluded from serialization, so subscribers are not stored with the
        /// object.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<Owen.ProgrammableRelay.Events.VariableTypeChangedEventArgs> TypeChanged;

        public Guid VariableId
        {
            get => _variableId;
            set
            {
                // VariableId is write-once. After it holds a non-default value, every further set
                // throws, even with the same Guid.
                if (_variableId != default) throw new InvalidOperationException("_variableId != default");
                _variableId = value;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Uses a culture-sensitive comparison. An equal name returns early, so no
                // VariableNameChangedEvent is raised.
                if (String.Equals(_name, value, StringComparison.CurrentCulture))
                {
                    return;
                }

                _name = value;
                DomainEvents.Raise(new VariableNameChangedEvent(VariableId));
            }
        }

        /// <summary>
        /// These functions do not apply to slave-mode variables. Debug builds break on the
        /// assertion, and all builds throw.
        /// </summary>
        public Rs485ReadFunction ReadFunction
        {
            get => default;
            set
            {
                Debug.Assert(false);
                throw new InvalidOperationException();
            }
        }

        public Rs485WriteFunction WriteFunction
        {
            get => default;
            set
            {
                Debug.Assert(false);
                throw new InvalidOperationException();
            }
        }

        public VariableType Type
        {
            get { return _variableType; }
            set
            {
                // Setting the same type raises nothing. Otherwise the event carries the old type,
                // the new type and the id.
                if (_variableType == value)
                    return;

                var oldValue = _variableType;
                _variableType = value;

                #region Raise TypeChANGED event

                DomainEvents.Raise(new VariableTypeChangedEvent(oldValue, _variableType, VariableId));

                #endregion
            }
        }

        public uint Register
        {
            get { return _register; }
            set { _register = value; }
        }

        public uint Bit { get; set; }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }


        #region Implements IRs485VariableInfo

        public IRs485DeviceInfo DeviceModelInfo
        {
            get => _deviceInfo;
            // The setter rejects null, but the snapshot constructor can leave the field null.
            set => _deviceInfo = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>
        /// Relies on enum order: every type from Boolean to UnsignedInteger takes one 16-bit
        /// register, FloatingPoint takes two and any other type takes none.
        /// </summary>
        public int GetRegisterCount()
        {
            switch (_variableType)
            {
                case var type when type >= VariableType.Boolean && type <= VariableType.UnsignedInteger:
                    return 1;
                case VariableType.FloatingPoint:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Clone variable info.
        /// [protocol interface]
        /// </summary>
        public IRs485VariableInfo Clone()
        {
            return new SlaveModeVariableModel(this);
        }

        #endregion

        /// <summary>
        /// Identity is VariableId, which stays the default Guid until it is assigned.
        /// </summary>
        protected override Guid GetUniqueAttribute() => VariableId;
    }

    /// <summary>
    /// Immutable carrier of a slave variable's stored fields. An OwnerDeviceId of default means no
    /// device is linked on restore.
    /// </summary>
    public sealed class SlaveModeVariableSnapshot
    {
        public SlaveModeVariableSnapshot(Guid uniqueId, string name, uint register, string comment, VariableType dataType, Guid ownerDeviceId)
        {
            UniqueId = uniqueId;
            Name = name;
            Register = register;
            Comment = comment;
            DataType = dataType;
            OwnerDeviceId = ownerDeviceId;
        }

        public Guid UniqueId { get; }

        public string Name { get; }

        public uint Register { get; }

        public string Comment { get; }

        public VariableType DataType { get; }

        public Guid OwnerDeviceId { get; }
    }
}
