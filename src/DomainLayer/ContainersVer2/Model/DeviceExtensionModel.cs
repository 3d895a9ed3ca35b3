/*
 * Models an extension module of inputs and outputs that sits in a numbered slot. It holds the
 * module's name, its hardware Dev string, lists of input and output parameter ids, and container
 * differences. State can be captured in a DeviceExtensionModelSnapshot and rebuilt from one, with
 * the lists copied each way. The DeviceDescription is neither serialized nor part of the snapshot,
 * so after a restore it must be set once through the property, which checks the Dev string.
 * Changing SlotNumber raises a domain event.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Представляет собой модель дополнительного модуля.
    /// </summary>
    [Serializable]
    public sealed class DeviceExtensionModel
        : IDeviceModuleModelInfo, IDeviceModuleInfo, IDeviceInstance
    {
        private bool _isModified;
        /// <summary>
        /// The slot address; Address returns it unchanged and ContainerModificator returns it plus
        /// one.
        /// </summary>
        private uint _slotNumber;

        /// <summary>
        /// Имя устройства.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Hardware DEV .
        /// </summary>
        private readonly string _hardwareDev;

        /// <summary>
        /// These lists are returned directly by InputIdentificators, OutputIdentificators and
        /// ContainerDifferences, so callers edit the model's own lists.
        /// </summary>
        private readonly List<Guid> _inputIds = new List<Guid>();
        private readonly List<Guid> _outputIds = new List<Guid>();
        private readonly List<IModelInfo> _containerDifferences = new List<IModelInfo>();
        /// <summary>
        /// Excluded from serialization, so after deserialization the description is null until it
        /// is set through DeviceDescription.
        /// </summary>
        [NonSerialized]
        private DeviceDescription _deviceExtensionDescription;
        private readonly Guid _uniqueId;

        public DeviceExtensionModel(uint slotNumber, DeviceDescription deviceExtensionDescription)
        {
            _slotNumber = slotNumber;
            _name = deviceExtensionDescription.Name;
            _hardwareDev = deviceExtensionDescription.Dev;
            _isModified = false;
            _deviceExtensionDescription = deviceExtensionDescription;
            // Each new model gets a fresh id; only the snapshot constructor reuses an earlier one.
            _uniqueId = Guid.NewGuid();
        }

        /// <summary>
        /// The snapshot's lists are copied, so this model and the snapshot do not share them.
        /// The description stays null here and _isModified starts as false.
        /// </summary>
        internal DeviceExtensionModel(DeviceExtensionModelSnapshot snapshot)
        {
            _uniqueId = snapshot.UniqueId;
            _name = snapshot.Name;
            _hardwareDev = snapshot.HardwareDev;
            _slotNumber = snapshot.SlotNumber;
            _inputIds = new List<Guid>(snapshot.InputIdentificators);
            _outputIds = new List<Guid>(snapshot.OutputIdentificators);
            _containerDifferences = new List<IModelInfo>(snapshot.ContainerDifferences);
        }

        public DeviceExtensionModelSnapshot CreateSnapshot()
        {
            // The snapshot constructor copies the three lists, so later edits to this model do not
            // change the snapshot.
            return new DeviceExtensionModelSnapshot(_uniqueId, _name, _hardwareDev, _slotNumber, _inputIds, _outputIds, _containerDifferences);
        }

        /// <summary>
        /// Значение измененения.
        /// </summary>
        public bool IsModified
        {
            get
            { return _isModified; }
            set
            { _isModified = value; }
        }

        /// <summary>
        /// Родительская модель.
        /// </summary>
        public IModelInfo ParentModelInfo => null;

        /// <summary>
        /// Имя.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Hardware DEV.
        /// </summary>
        public string HardwareDev => _hardwareDev;

        /// <summary>
        /// Возвращает или задает адрес модуля доп. входов/выходов.
        /// </summary>
        public uint SlotNumber
        {
            get
            { return _slotNumber; }
            set
            {
                _slotNumber = value;
                // The event is raised on every assignment, even when the value does not change.
                DomainEvents.Raise(new DeviceExtensionSlotChangedEvent(this));
            }
        }

        /// <summary>
        /// Set of identifiers of the input parameters of a device module
        /// </summary>
        public List<Guid> InputIdentificators => _inputIds;

        /// <summary>
        /// Set of identifiers of the output parameters of a device module.
        /// </summary>
        public List<Guid> OutputIdentificators => _outputIds;

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            throw new NotSupportedException();
        }

        public IList<IModelInfo> GetModelChildren() => Array.Empty<IModelInfo>();

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Array.Empty<IParameter>();

        /// <summary>
        /// Returns this same instance, not a copy.
        /// </summary>
        public object Clone() => this;

        public uint Address => _slotNumber;

        public DeviceDescription DeviceDescription
        {
            get => _deviceExtensionDescription;
            set
            {
                // Only one assignment is allowed, and only with a description whose Dev equals the
                // stored hardware Dev. A second assignment or a mismatch throws, and a null value
                // throws when Dev is read.
                if (!value.Dev.Equals(_hardwareDev) || _deviceExtensionDescription != null)
                {
                    throw new InvalidOperationException(nameof(DeviceDescription));
                }
                _deviceExtensionDescription = value;
            }
        }

        public List<IModelInfo> ContainerDifferences => _containerDifferences;

        /// <summary>
        /// Slot number plus one, so slot 0 gives 1 and slot 3 gives 4.
        /// </summary>
        public uint ContainerModificator => _slotNumber + 1;

        public Guid UniqueId => _uniqueId;
    }

    /// <summary>
    /// Holds the state of a DeviceExtensionModel. The list properties are copies of the inputs but
    /// are still mutable lists, and the model's snapshot constructor copies them again.
    /// </summary>
    public sealed class DeviceExtensionModelSnapshot
    {
        public Guid UniqueId { get; }

        public string Name { get; }

        public string HardwareDev { get; }

        public uint SlotNumber { get; }

        public List<Guid> InputIdentificators { get; }

        public List<Guid> OutputIdentificators { get; }

        public List<IModelInfo> ContainerDifferences { get; }

        public DeviceExtensionModelSnapshot(Guid uniqueId, 
            string name, 
            string hardwareDev, 
            uint slotNumber, 
            IEnumerable<Guid> inputIdentificators, 
            IEnumerable<Guid> outputIdentificators, 
            IEnumerable<IModelInfo> containerDifferences)
        {
            UniqueId = uniqueId;
            Name = name;
            HardwareDev = hardwareDev;
            SlotNumber = slotNumber;
            InputIdentificators = new List<Guid>(inputIdentificators);
            OutputIdentificators = new List<Guid>(outputIdentificators);
            ContainerDifferences = new List<IModelInfo>(containerDifferences);
        }
    }
}
