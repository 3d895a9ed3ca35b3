/*
 * Domain model of one variable read from or written to a remote Modbus slave. Only one of
 * ReadFunction and WriteFunction can be other than None at a time. Changing Type adjusts
 * RegisterCount for Numeric and Float types. Name and Type changes are reported through
 * DomainEvents, not the TypeChanged event. When built from a snapshot, the owner device is
 * resolved through a raised event that carries a handle to the device field. Clone builds a new
 * model through the validating constructor with the same id and device.
 */
#nullable enable
using AQteck.InterfaceRs485.Models;
using Owen.General;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Reflection;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay.Events;
using Owen.ExternalInterfaces.DataModels;
using ProgramRelayFBD.Properties;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    [Serializable]
    public sealed class RemoteVariableModel : Entity<Guid>, IRs485VariableInfo, IVariableDescriptorContainer, IDeepCloneable<RemoteVariableModel>
    {
        /// <summary>
        /// Its name is looked up by reflection in the snapshot constructor, so renaming it breaks
        /// owner-device resolution.
        /// </summary>
        private IRs485DeviceInfo _deviceModelInfo;
        private Rs485ReadFunction _readFunction;
        private Rs485WriteFunction _writeFunction;
        private VariableType _type;
        private string _name;

        #region Implementation of IVariableDescriptorContainer

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield break;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
        }

        #endregion
        
        /// <summary>
        /// Add and remove do nothing, so subscribers never hear from this event; type changes are
        /// raised as RemoteVariableTypeChangedEvent instead.
        /// </summary>
        public event EventHandler<Owen.ProgrammableRelay.Events.VariableTypeChangedEventArgs>? TypeChanged { add { } remove { } }

        public Guid UniqueId { get; }
        
        public Guid VariableId { get; set; }

        public Guid VariableAsCommand { get; set; }
        
        public bool ByChanging { get; set; }

        /// <summary>
        /// Raises RemoteVariableNameChangedEvent only when the value differs under a
        /// current-culture comparison; setting the same name again raises nothing.
        /// </summary>
        public string Name { get => _name; set 
            {
                if (string.Equals(_name, value, StringComparison.CurrentCulture)) return;
                _name = value;
                DomainEvents.Raise(new RemoteVariableNameChangedEvent(VariableId, UniqueId));
            } 
        }

        /// <summary>
        /// A non-None read function clears the write function. Setting None leaves the write side
        /// as it is.
        /// </summary>
        public Rs485ReadFunction ReadFunction { get => _readFunction; set
            {
                if (value != Rs485ReadFunction.None) _writeFunction = Rs485WriteFunction.None;
                _readFunction = value;
            }
        }

        /// <summary>
        /// Mirror of ReadFunction: assigning a write function such as a register write sets
        /// ReadFunction to None.
        /// </summary>
        public Rs485WriteFunction WriteFunction { get => _writeFunction; set
            {
                if (value != Rs485WriteFunction.None) _readFunction = Rs485ReadFunction.None;
                _writeFunction = value;
            }
        }

        public VariableType Type
        {
            get => _type;
            set
            {
                if (_type == value) return;
                var oldType = _type;
                _type = value;
                // Numeric forces 1 register and Float forces 2, while other types keep the current
                // count. For example, Numeric to Float moves RegisterCount from 1 to 2.
                RegisterCount = _type switch
                {
                    VariableType.Numeric => 1,
                    VariableType.Float => 2,
                    _ => RegisterCount,
                };
                // Raised after the new type and count are stored, with both the old and new type;
                // an unchanged type returns early and raises nothing.
                DomainEvents.Raise(new RemoteVariableTypeChangedEvent(VariableId, UniqueId, oldType, _type));
            }
        }

        public int RegisterCount { get; set; }

        public int Period { get; set; }

        public uint Register { get; set; }

        public uint Bit { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Set-once: accepted only while the field is null, and a null value is rejected.
        /// </summary>
        public IRs485DeviceInfo DeviceModelInfo { get => _deviceModelInfo; set => _deviceModelInfo = _deviceModelInfo == null ? value ?? throw new ArgumentNullException(nameof(value)) : throw new InvalidOperationException(); }

        public RemoteVariableModel(Guid uniqueId, IRs485DeviceInfo deviceModelInfo, VariableType type, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction, int registerCount = 1)
        {
            // Allowed counts are 1 and 2, and Numeric allows only 1. Both functions being non-None
            // and an empty id are also rejected; the device reference is not null-checked.
            if (registerCount < 1 || registerCount > 2) throw new ArgumentOutOfRangeException(nameof(registerCount));
            if (type == VariableType.Numeric && registerCount > 1) throw new ArgumentOutOfRangeException(nameof(registerCount));
            if (readFunction != Rs485ReadFunction.None && writeFunction != Rs485WriteFunction.None) throw new InvalidOperationException();
            // ReSharper disable once PossibleNullReferenceException
            if (Equals(Guid.Empty, uniqueId)) throw new ArgumentNullException(nameof(uniqueId));

            UniqueId = uniqueId;
            RegisterCount = registerCount;
            _deviceModelInfo = deviceModelInfo;
            _type = type;
            _readFunction = readFunction;
            _writeFunction = writeFunction;
        }

        /// <summary>
        /// Restores fields directly, bypassing the constructor checks and the Name and Type
        /// setters, so no change events fire.
        /// </summary>
        public RemoteVariableModel(RemoteVariableSnapshot snapshot)
        {
            UniqueId = snapshot.UniqueId;
            // The device reference is not stored in the snapshot, only its id. When the id is
            // non-empty, the event passes this model and the handle of _deviceModelInfo so a
            // handler can assign the device. With an empty id the field stays null.
            if (snapshot.OwnerDeviceUId != default) DomainEvents.Raise(new ReferenceToRs485DeviceDiscoveredEvent(snapshot.OwnerDeviceUId, this, GetType().GetField("_deviceModelInfo", BindingFlags.Instance | BindingFlags.NonPublic)?.FieldHandle ?? default(RuntimeFieldHandle)));
            _readFunction = snapshot.ReadFunction;
            _writeFunction = snapshot.WriteFunction;
            _type = snapshot.DataType;
            _name = snapshot.Name;
            VariableAsCommand = snapshot.VariableAsCommandUId;
            ByChanging = snapshot.ByChanging;
            Register = snapshot.Register;
            RegisterCount = snapshot.RegisterCount;
            Period = snapshot.Period;
            VariableId = snapshot.VariableId;
            Bit = snapshot.Bit;
            Comment = snapshot.Comment;
        }
        
        public RemoteVariableSnapshot CreateSnapshot()
        {
            // Dereferences _deviceModelInfo to record the owner id, so the device reference must
            // be set by this point.
            return new RemoteVariableSnapshot(UniqueId, _deviceModelInfo.UniqueId, _readFunction, _writeFunction, _type, _name, VariableAsCommand, ByChanging, Register, RegisterCount, Bit, Period, VariableId, Comment);
        }

        public int GetRegisterCount() => RegisterCount;

        internal bool IsPeriodEnabled()
        {
            // Zero and above count as enabled; any negative Period disables periodic polling.
            return Period >= 0;
        }

        public IRs485VariableInfo Clone()
        {
            // Goes through the validating constructor, so the current RegisterCount, type and
            // function pair must pass its checks. Assigning Name through the setter raises the
            // name-changed event when the name is not null.
            return new RemoteVariableModel(UniqueId, _deviceModelInfo, _type, ReadFunction, WriteFunction, RegisterCount)
            {
                Comment = Comment,
                Register = Register,
                Name = Name,
                Bit = Bit,
                VariableId = VariableId,
                ByChanging = ByChanging,
                Period = Period,
                VariableAsCommand = VariableAsCommand
            };
        }

        protected override Guid GetUniqueAttribute()
        {
            return UniqueId;
        }

        #region Implementation of IDeepCloneable<out RemoteVariableModel>

        /// <summary>
        /// Clone always builds a RemoteVariableModel, so this cast holds.
        /// </summary>
        public RemoteVariableModel DeepClone()
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            return (RemoteVariableModel)Clone();
        }

        #endregion
    }
}
#nullable restore
