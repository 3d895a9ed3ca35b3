// Stand-in for the RS-485 interface library's models (AQteck.InterfaceRs485.Models, AQteck.InterfaceRs485): the interfaces, the devices polled on them and their variables, with their saved states and settings views.
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ModbusDefinitions;

namespace AQteck.InterfaceRs485.Models
{
    /// <summary>A variable of a device on the RS-485 line: where it lies in the device and how it is read and written.</summary>
    public sealed class Rs485VariableModel : IRs485VariableInfo
    {
        private VariableType _type;

        private Rs485VariableModel(Rs485VariableSnapshot snapshot)
        {
            VariableId = snapshot.UniqueId;
            Name = snapshot.Name;
            Type = snapshot.DataType;
            Register = snapshot.Register;
            RegisterCount = snapshot.RegisterCount;
            Bit = snapshot.BitNumber;
            ReadFunction = snapshot.ReadFunction;
            WriteFunction = snapshot.WriteFunction;
            StartReadingVariable = snapshot.StartReadingVariable;
            StartWritingVariable = snapshot.StartWritingVariable;
            RwStatusVariable = snapshot.RwStatusVariable;
            Comment = snapshot.Comment;
            OwnerDevice = snapshot.OwnerDevice;
            WritedVariableToChanged = snapshot.WritedVariableToChanged;
        }

        /// <summary>The variable is known by the program's network variable it is bound to, so it is saved and found again under its id.</summary>
        [Browsable(false)]
        public Guid UniqueId => VariableId;

        /// <summary>The program's network variable this one is bound to.</summary>
        [Browsable(false)]
        public Guid VariableId { get; set; }

        public string Name { get; set; }

        /// <summary>The variable's type; a changed type takes as many registers as the type does (see <see cref="RegistersOf"/>).</summary>
        public VariableType Type
        {
            get => _type;
            set
            {
                if (value != _type)
                    RegisterCount = RegistersOf(value);
                _type = value;
            }
        }

        public uint Register { get; set; }

        public int RegisterCount { get; set; }

        public uint Bit { get; set; }

        public string Comment { get; set; }

        public Rs485ReadFunction ReadFunction { get; set; }

        public Rs485WriteFunction WriteFunction { get; set; }

        [Browsable(false)]
        public Guid StartReadingVariable { get; set; }

        [Browsable(false)]
        public Guid StartWritingVariable { get; set; }

        [Browsable(false)]
        public Guid RwStatusVariable { get; set; }

        /// <summary>Whether a write is sent only when the value changed; null when the device does not say.</summary>
        public bool? WritedVariableToChanged { get; set; }

        [Browsable(false)]
        public IRs485DeviceInfo DeviceModelInfo { get; set; }

        /// <summary>The device the variable was saved with, until it is put into a device.</summary>
        private Guid OwnerDevice { get; }

        public static Rs485VariableModel FromSnapshot(Rs485VariableSnapshot snapshot) =>
            new(snapshot ?? throw new ArgumentNullException(nameof(snapshot)));

        /// <summary>The registers a variable of the type takes: two for a Float (32 bits), one for any other.</summary>
        private static int RegistersOf(VariableType type) => type == VariableType.Float ? 2 : 1;

        /// <summary>A new variable of the given type in a device, read and written with the given functions.</summary>
        internal static Rs485VariableModel Create(IRs485DeviceInfo device, VariableType type, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction) =>
            new(new Rs485VariableSnapshot(Guid.NewGuid(), type.ToString(), type, 0, RegistersOf(type), 0, readFunction, writeFunction, Guid.Empty, Guid.Empty,
                Guid.Empty, string.Empty, device.UniqueId, null)) { DeviceModelInfo = device };

        public Rs485VariableSnapshot CreateSnapshot() =>
            new(UniqueId, Name, Type, Register, RegisterCount, Bit, ReadFunction, WriteFunction, StartReadingVariable, StartWritingVariable,
                RwStatusVariable, Comment, DeviceModelInfo?.UniqueId ?? OwnerDevice, WritedVariableToChanged);

        public int GetRegisterCount() => RegisterCount;

        public IRs485VariableInfo Clone() => new Rs485VariableModel(CreateSnapshot()) { VariableId = VariableId, DeviceModelInfo = DeviceModelInfo };

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors() => Enumerable.Empty<IVariableDescriptor>();

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            var id = variableDescriptor?.UniqueId ?? Guid.Empty;
            switch (propertyName)
            {
                case nameof(StartReadingVariable): StartReadingVariable = id; break;
                case nameof(StartWritingVariable): StartWritingVariable = id; break;
                case nameof(RwStatusVariable): RwStatusVariable = id; break;
            }
        }

        public override string ToString() => Name;
    }

    /// <summary>A variable a device template describes: its name, type, first register and comment.</summary>
    public sealed class DeviceMetaDataVariable
    {
        public DeviceMetaDataVariable(string name, VariableType dataType, uint register, string comment)
        {
            Name = name;
            DataType = dataType;
            Register = register;
            Comment = comment;
        }

        public string Name { get; }

        public VariableType DataType { get; }

        public uint Register { get; }

        public string Comment { get; }
    }

    /// <summary>What the template a device was made from says of it: the component's description and the variables it offers.</summary>
    public sealed class DeviceMetaDataSnapshot
    {
        public DeviceMetaDataSnapshot(ComponentMetaDataSnapshot componentMetaData, IEnumerable<DeviceMetaDataVariable> variables)
        {
            ComponentMetaData = componentMetaData;
            Variables = (variables ?? Enumerable.Empty<DeviceMetaDataVariable>()).ToList();
        }

        public ComponentMetaDataSnapshot ComponentMetaData { get; }

        public IReadOnlyList<DeviceMetaDataVariable> Variables { get; }
    }

    /// <summary>The description of a network device template in the component library: the component and the variables it offers.</summary>
    public sealed class DeviceMetaData : ComponentMetaDataBase
    {
        public DeviceMetaData(DeviceMetaDataSnapshot snapshot)
            : base(snapshot.ComponentMetaData.Image, snapshot.ComponentMetaData.Tags, snapshot.ComponentMetaData.CreationDateTime,
                snapshot.ComponentMetaData.ModificationDateTime)
        {
            UniqueId = snapshot.ComponentMetaData.UniqueId;
            ModificationId = snapshot.ComponentMetaData.ModificationId;
            Name = snapshot.ComponentMetaData.Name;
            Description = snapshot.ComponentMetaData.Description;
            Author = snapshot.ComponentMetaData.Author;
            GroupName = snapshot.ComponentMetaData.GroupName;
            Variables = snapshot.Variables;
        }

        public override ComponentTypesEnum Type => ComponentTypesEnum.DeviceTemplate;

        public IReadOnlyList<DeviceMetaDataVariable> Variables { get; }

        public DeviceMetaDataSnapshot CreateSnapshot() => new(CreateMetaDataSnapshot(), Variables);

        /// <summary>A list of the template's variables: name, type, register and comment.</summary>
        public override Control CreateMetaDataView()
        {
            var view = new ListView { View = View.Details, Dock = DockStyle.Top, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            view.Columns.AddRange(new[] { new ColumnHeader { Text = "Name" }, new ColumnHeader { Text = "Type" }, new ColumnHeader { Text = "Register" },
                new ColumnHeader { Text = "Comment" } });
            foreach (var variable in Variables)
            {
                view.Items.Add(new ListViewItem(new[] { variable.Name, variable.DataType.ToString(), variable.Register.ToString(), variable.Comment }));
            }

            view.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            return view;
        }
    }

    /// <summary>
    /// Reads the description of a network device template, kept as JSON in the MetaData entry of the template's archive.
    /// </summary>
    public sealed class DeviceMetaDataReader
    {
        internal const string EntryName = "MetaData";

        public async Task<DeviceMetaData> ReadFromZipStreamAsync(Stream stream)
        {
            using var content = new MemoryStream();
            await Task.Run(() => Zipper.Decompress(stream, content, EntryName));
            return await ReadFromStreamAsync(content);
        }

        /// <summary>Reads the JSON from the stream's start.</summary>
        public Task<DeviceMetaData> ReadFromStreamAsync(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            var record = (Record)new DataContractJsonSerializer(typeof(Record)).ReadObject(stream) ?? throw new InvalidOperationException();
            var component = new ComponentMetaDataSnapshot(record.UniqueId, record.ModificationId, record.Name, record.Description, record.Author,
                record.GroupName, record.Tags ?? Array.Empty<string>(), null, DateTime.FromBinary(record.CreationDateTime),
                DateTime.FromBinary(record.ModificationDateTime));
            var variables = (record.Variables ?? Array.Empty<VariableRecord>())
                .Select(item => new DeviceMetaDataVariable(item.Name, (VariableType)item.DataType, item.Register, item.Comment));
            return Task.FromResult(new DeviceMetaData(new DeviceMetaDataSnapshot(component, variables)));
        }

        /// <summary>Writes a description in the form the reader reads.</summary>
        internal static void Write(DeviceMetaDataSnapshot metaData, Stream stream)
        {
            var component = metaData.ComponentMetaData;
            new DataContractJsonSerializer(typeof(Record)).WriteObject(stream, new Record
            {
                UniqueId = component.UniqueId,
                ModificationId = component.ModificationId,
                Name = component.Name,
                Description = component.Description,
                Author = component.Author,
                GroupName = component.GroupName,
                Tags = component.Tags.ToArray(),
                CreationDateTime = component.CreationDateTime.ToBinary(),
                ModificationDateTime = component.ModificationDateTime.ToBinary(),
                Variables = metaData.Variables.Select(item => new VariableRecord
                {
                    Name = item.Name, DataType = (int)item.DataType, Register = item.Register, Comment = item.Comment,
                }).ToArray(),
            });
            stream.Seek(0, SeekOrigin.Begin);
        }

        [DataContract]
        private sealed class Record
        {
            [DataMember] public Guid UniqueId { get; set; }
            [DataMember] public Guid ModificationId { get; set; }
            [DataMember] public string Name { get; set; }
            [DataMember] public string Description { get; set; }
            [DataMember] public string Author { get; set; }
            [DataMember] public string GroupName { get; set; }
            [DataMember] public string[] Tags { get; set; }
            [DataMember] public long CreationDateTime { get; set; }
            [DataMember] public long ModificationDateTime { get; set; }
            [DataMember] public VariableRecord[] Variables { get; set; }
        }

        [DataContract]
        private sealed class VariableRecord
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public int DataType { get; set; }
            [DataMember] public uint Register { get; set; }
            [DataMember] public string Comment { get; set; }
        }
    }

    /// <summary>The saved state of a device on the RS-485 line.</summary>
    public sealed class Rs485DeviceSnapshot
    {
        public Rs485DeviceSnapshot(Guid uniqueId, uint address, Rs485Mode rs485Mode, bool isElderRegForward, bool isElderByteForward,
            IEnumerable<Rs485VariableModel> rs485Variables, uint polling, uint timeOut, uint attempts, string comment, Guid statusVariable,
            Guid enablePollingVariable, Guid parentModel, bool isComment, DeviceMetaDataSnapshot metaData, int version)
        {
            UniqueId = uniqueId;
            Address = address;
            Rs485Mode = rs485Mode;
            IsElderRegForward = isElderRegForward;
            IsElderByteForward = isElderByteForward;
            Rs485Variables = (rs485Variables ?? Enumerable.Empty<Rs485VariableModel>()).ToList();
            Polling = polling;
            TimeOut = timeOut;
            Attempts = attempts;
            Comment = comment;
            StatusVariable = statusVariable;
            EnablePollingVariable = enablePollingVariable;
            ParentModel = parentModel;
            IsComment = isComment;
            MetaData = metaData;
            Version = version;
        }

        public Guid UniqueId { get; }

        public uint Address { get; }

        public Rs485Mode Rs485Mode { get; }

        public bool IsElderRegForward { get; }

        public bool IsElderByteForward { get; }

        public IReadOnlyList<Rs485VariableModel> Rs485Variables { get; }

        /// <summary>The polling period, ms.</summary>
        public uint Polling { get; }

        /// <summary>How long an answer is waited for, ms.</summary>
        public uint TimeOut { get; }

        public uint Attempts { get; }

        public string Comment { get; }

        /// <summary>The program variable that gets the state of the exchange with the device.</summary>
        public Guid StatusVariable { get; }

        /// <summary>The program variable that switches polling of the device on and off.</summary>
        public Guid EnablePollingVariable { get; }

        /// <summary>The interface the device is on.</summary>
        public Guid ParentModel { get; }

        /// <summary>Whether the device is only described and not polled.</summary>
        public bool IsComment { get; }

        public DeviceMetaDataSnapshot MetaData { get; }

        public int Version { get; }
    }

    /// <summary>A device polled on an RS-485 interface, with its network variables.</summary>
    public abstract class BaseRs485DeviceModel : IRs485DeviceInfo, Owen.ProgrammableRelay.Interfaces.IModbusDeviceInfo
    {
        private readonly List<Rs485VariableModel> _variables;
        private readonly INodeContainerFactory _presenterFactory;
        private readonly DeviceMetaDataSnapshot _metaData;

        protected BaseRs485DeviceModel(Rs485DeviceSnapshot snapshot, INodeContainerFactory presenterFactory)
        {
            if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));
            _presenterFactory = presenterFactory;
            UniqueId = snapshot.UniqueId;
            Address = snapshot.Address;
            Mode = snapshot.Rs485Mode;
            IsElderRegForward = snapshot.IsElderRegForward;
            IsElderByteForward = snapshot.IsElderByteForward;
            Polling = snapshot.Polling;
            TimeOut = snapshot.TimeOut;
            Attempts = snapshot.Attempts;
            Comment = snapshot.Comment;
            StatusVariable = snapshot.StatusVariable;
            EnablePollingVariable = snapshot.EnablePollingVariable;
            IsComment = snapshot.IsComment;
            _metaData = snapshot.MetaData;
            _variables = snapshot.Rs485Variables.ToList();
            foreach (var variable in _variables)
            {
                variable.DeviceModelInfo = this;
            }
        }

        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableAdded;

        public event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableRemoved;

        [Browsable(false)]
        public Guid UniqueId { get; }

        /// <summary>The device's name: the one of the template it was made from, or its address on the line.</summary>
        public string Name => string.IsNullOrEmpty(_metaData?.ComponentMetaData?.Name) ? $"{Mode} {Address}" : _metaData.ComponentMetaData.Name;

        public Rs485Mode Mode { get; }

        public uint Address { get; set; }

        public string Comment { get; set; }

        public bool IsElderRegForward { get; set; }

        public bool IsElderByteForward { get; set; }

        /// <summary>The polling period, ms.</summary>
        public uint Polling { get; set; }

        /// <summary>How long an answer is waited for, ms.</summary>
        public uint TimeOut { get; set; }

        public uint Attempts { get; set; }

        [Browsable(false)]
        public Guid StatusVariable { get; set; }

        [Browsable(false)]
        public Guid EnablePollingVariable { get; set; }

        [Browsable(false)]
        public bool IsComment { get; set; }

        [Browsable(false)]
        public bool IsModified { get; set; }

        /// <summary>The interface the device is on; set when the interface takes the device.</summary>
        [Browsable(false)]
        public IModelInfo ParentModelInfo { get; internal set; }

        /// <summary>1 for devices of the old format, 2 for the current one.</summary>
        protected abstract int Version { get; }

        public Rs485DeviceSnapshot CreateSnapshot() =>
            new(UniqueId, Address, Mode, IsElderRegForward, IsElderByteForward, _variables, Polling, TimeOut, Attempts, Comment, StatusVariable,
                EnablePollingVariable, (ParentModelInfo as BaseInterfaceRs485Model)?.UniqueId ?? Guid.Empty, IsComment, _metaData, Version);

        public IEnumerable<IRs485VariableInfo> GetDeviceVariables() => _variables;

        public int GetSlotNumber() => (ParentModelInfo as IRs485InterfaceInfo)?.SlotNumber ?? 0;

        /// <summary>The device's id stands for the group its variables are listed under.</summary>
        public string GetGroupName() => UniqueId.ToString();

        public void AddVariableModel(IRs485VariableInfo variableModel)
        {
            if (variableModel is not Rs485VariableModel model || _variables.Any(item => item.UniqueId == model.UniqueId))
            {
                throw new InvalidOperationException();
            }

            model.DeviceModelInfo = this;
            _variables.Add(model);
            IsModified = true;
            VariableAdded?.Invoke(this, new ActionEventArgs<IRs485VariableInfo>(model));
        }

        public void RemoveVariableModel(IRs485VariableInfo variableModel)
        {
            if (variableModel is Rs485VariableModel model && _variables.Remove(model))
            {
                IsModified = true;
                VariableRemoved?.Invoke(this, new ActionEventArgs<IRs485VariableInfo>(model));
            }
        }

        /// <summary>
        /// A variable of the type, read with the first read function the device's interface allows for it, or written with
        /// the first write function when it allows no reading; the variable is not yet put into the device.
        /// </summary>
        public IRs485VariableInfo CreateVariableModel(VariableType variableType)
        {
            var functions = (ParentModelInfo as BaseInterfaceRs485Model)?.FunctionManager;
            var readFunction = functions?.GetReadFunctions(variableType).FirstOrDefault(item => item != Rs485ReadFunction.None) ?? Rs485ReadFunction.None;
            var writeFunction = readFunction == Rs485ReadFunction.None
                ? functions?.GetWriteFunctions(variableType).FirstOrDefault(item => item != Rs485WriteFunction.None) ?? Rs485WriteFunction.None
                : Rs485WriteFunction.None;
            return Rs485VariableModel.Create(this, variableType, readFunction, writeFunction);
        }

        public IModelInfo GetInterfaceRs485Model() => ParentModelInfo;

        /// <summary>
        /// Writes the device as a template: an archive whose MetaData entry describes it (as <see cref="DeviceMetaDataReader"/>
        /// reads it) and lists its variables.
        /// </summary>
        public void SerializeAsTemplate(Stream stream)
        {
            var now = DateTime.Now;
            var component = !string.IsNullOrEmpty(_metaData?.ComponentMetaData?.Name) ? _metaData.ComponentMetaData
                : new ComponentMetaDataSnapshot(Guid.NewGuid(), Guid.NewGuid(), Name, Comment, Environment.UserName, string.Empty, Enumerable.Empty<string>(), null, now, now);
            var metaData = new DeviceMetaDataSnapshot(component,
                _variables.Select(item => new DeviceMetaDataVariable(item.Name, item.Type, item.Register, item.Comment)));
            using var content = new MemoryStream();
            DeviceMetaDataReader.Write(metaData, content);
            Zipper.Compress(new ZipEntryBuilder().AddEntry(DeviceMetaDataReader.EntryName, content, false).GetResult(), stream);
        }

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors() => Enumerable.Empty<IVariableDescriptor>();

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            var id = variableDescriptor?.UniqueId ?? Guid.Empty;
            switch (propertyName)
            {
                case nameof(StatusVariable): StatusVariable = id; break;
                case nameof(EnablePollingVariable): EnablePollingVariable = id; break;
            }
        }

        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();

        public INodeContainer CreateNodeContainer(IModuleHost host) =>
            (_presenterFactory ?? throw new InvalidOperationException()).CreateNodeContainer(this, host);

        /// <summary>The settings of the polled devices are written with the interface's container, not as parameters of their own.</summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();

        public override string ToString() => Name;
    }

    /// <summary>A device of the current format (version 2).</summary>
    public sealed class Rs485DeviceModel : BaseRs485DeviceModel
    {
        public Rs485DeviceModel(Rs485DeviceSnapshot snapshot, INodeContainerFactory presenterFactory)
            : base(snapshot, presenterFactory)
        {
        }

        protected override int Version => 2;
    }

    /// <summary>A device of the old format (version 1), kept as it was loaded.</summary>
    public sealed class OldRs485DeviceModel : BaseRs485DeviceModel
    {
        public OldRs485DeviceModel(Rs485DeviceSnapshot snapshot, INodeContainerFactory presenterFactory)
            : base(snapshot, presenterFactory)
        {
        }

        protected override int Version => 1;
    }

    /// <summary>The saved state of an RS-485 interface of the device.</summary>
    public sealed class Rs485InterfaceSnapshot
    {
        public Rs485InterfaceSnapshot(Guid uniqueId, uint version, IEnumerable<IModelInfo> devices, string description, string comment,
            uint slotNumber, Rs485Mode rs485Mode, Rs485Protocol protocol, Rs485Speed speed, Rs485StopBitsCount stopBitCount,
            Rs485Parity parity, Rs485DataBits dataBits, uint timeout, bool isComment)
        {
            UniqueId = uniqueId;
            Version = version;
            Devices = (devices ?? Enumerable.Empty<IModelInfo>()).ToList();
            Description = description;
            Comment = comment;
            SlotNumber = slotNumber;
            Rs485Mode = rs485Mode;
            Protocol = protocol;
            Speed = speed;
            StopBitCount = stopBitCount;
            Parity = parity;
            DataBits = dataBits;
            Timeout = timeout;
            IsComment = isComment;
        }

        public Guid UniqueId { get; }

        public uint Version { get; }

        public IReadOnlyList<IModelInfo> Devices { get; }

        public string Description { get; }

        public string Comment { get; }

        public uint SlotNumber { get; }

        public Rs485Mode Rs485Mode { get; }

        public Rs485Protocol Protocol { get; }

        public Rs485Speed Speed { get; }

        public Rs485StopBitsCount StopBitCount { get; }

        public Rs485Parity Parity { get; }

        public Rs485DataBits DataBits { get; }

        /// <summary>How long an answer is waited for, ms.</summary>
        public uint Timeout { get; }

        public bool IsComment { get; }
    }

    /// <summary>An RS-485 interface of the device: its line settings and the devices polled on it.</summary>
    public abstract class BaseInterfaceRs485Model : IRs485InterfaceInfo
    {
        private readonly INodeContainerFactory _presenterFactory;
        private readonly DeviceCollection _devices;

        protected BaseInterfaceRs485Model(Rs485InterfaceSnapshot snapshot, INodeContainerFactory presenterFactory)
        {
            if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));
            _presenterFactory = presenterFactory;
            UniqueId = snapshot.UniqueId;
            Description = snapshot.Description;
            Comment = snapshot.Comment;
            SlotNumber = (int)snapshot.SlotNumber;
            Mode = snapshot.Rs485Mode;
            Protocol = snapshot.Protocol;
            Speed = snapshot.Speed;
            StopBitCount = snapshot.StopBitCount;
            Parity = snapshot.Parity;
            DataBits = snapshot.DataBits;
            Timeout = snapshot.Timeout;
            IsComment = snapshot.IsComment;
            _devices = new DeviceCollection(this);
            foreach (var device in snapshot.Devices)
            {
                _devices.Add(device);
            }
        }

        [Browsable(false)]
        public Guid UniqueId { get; }

        public string Description { get; set; }

        public string Comment { get; set; }

        public int SlotNumber { get; set; }

        public Rs485Mode Mode { get; }

        public Rs485Protocol Protocol { get; set; }

        public Rs485Speed Speed { get; set; }

        public Rs485StopBitsCount StopBitCount { get; set; }

        public Rs485Parity Parity { get; set; }

        public Rs485DataBits DataBits { get; set; }

        /// <summary>How long an answer is waited for, ms.</summary>
        public uint Timeout { get; set; }

        [Browsable(false)]
        public bool IsComment { get; set; }

        [Browsable(false)]
        public bool IsModified { get; set; }

        /// <summary>An interface is a setting of the device itself.</summary>
        [Browsable(false)]
        public IModelInfo ParentModelInfo => null;

        /// <summary>The functions the master may use on the line; set by the module that shows the interface.</summary>
        [Browsable(false)]
        public NetworkVariableFunctionManager FunctionManager { get; set; }

        /// <summary>1 for interfaces of the old format, 2 for the current one.</summary>
        protected abstract uint Version { get; }

        public Rs485InterfaceSnapshot CreateSnapshot() =>
            new(UniqueId, Version, _devices, Description, Comment, (uint)SlotNumber, Mode, Protocol, Speed, StopBitCount, Parity, DataBits, Timeout, IsComment);

        /// <summary>The devices on the line; a device put in here gets the interface as its parent.</summary>
        public IList<IModelInfo> GetModelChildren() => _devices;

        public INodeContainer CreateNodeContainer(IModuleHost host) =>
            (_presenterFactory ?? throw new InvalidOperationException()).CreateNodeContainer(this, host);

        /// <summary>The line settings are written with the interface's container, not as parameters of their own.</summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) => Enumerable.Empty<IParameter>();

        public override string ToString() => string.IsNullOrEmpty(Description) ? $"RS-485 {SlotNumber}" : Description;

        /// <summary>The devices of an interface; each one put in gets the interface as its parent and loses it when taken out.</summary>
        private sealed class DeviceCollection : Collection<IModelInfo>
        {
            private readonly BaseInterfaceRs485Model _owner;

            public DeviceCollection(BaseInterfaceRs485Model owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, IModelInfo item)
            {
                base.InsertItem(index, item);
                SetParent(item, _owner);
                _owner.IsModified = true;
            }

            protected override void RemoveItem(int index)
            {
                SetParent(this[index], null);
                base.RemoveItem(index);
                _owner.IsModified = true;
            }

            protected override void SetItem(int index, IModelInfo item)
            {
                SetParent(this[index], null);
                base.SetItem(index, item);
                SetParent(item, _owner);
            }

            protected override void ClearItems()
            {
                foreach (var item in this) SetParent(item, null);
                base.ClearItems();
            }

            private static void SetParent(IModelInfo device, IModelInfo parent)
            {
                if (device is BaseRs485DeviceModel model) model.ParentModelInfo = parent;
            }
        }
    }

    /// <summary>An interface of the current format (version 2).</summary>
    public sealed class InterfaceRs485Model : BaseInterfaceRs485Model
    {
        public InterfaceRs485Model(Rs485InterfaceSnapshot snapshot, INodeContainerFactory presenterFactory)
            : base(snapshot, presenterFactory)
        {
        }

        protected override uint Version => 2;
    }

    /// <summary>An interface of the old format (version 1), kept as it was loaded.</summary>
    public sealed class OldInterfaceRs485Model : BaseInterfaceRs485Model
    {
        public OldInterfaceRs485Model(Rs485InterfaceSnapshot snapshot, INodeContainerFactory presenterFactory)
            : base(snapshot, presenterFactory)
        {
        }

        protected override uint Version => 1;
    }
}

namespace AQteck.InterfaceRs485
{
    /// <summary>Makes the settings view of an RS-485 interface.</summary>
    [Serializable]
    public sealed class InterfaceRs485PresenterFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host) =>
            new ModelNodeContainer(model, host, model.ToString);
    }

    /// <summary>Makes the settings view of a device polled on an RS-485 interface.</summary>
    [Serializable]
    public sealed class Rs485DevicePresenterFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host) =>
            new ModelNodeContainer(model, host, model.ToString);
    }
}
