// Stand-in for the maker's model and module contracts (Owen.ExternalInterfaces): models of the device's settings, the tree nodes that show them, their hosts and modules.
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;

namespace Owen.ExternalInterfaces
{
    /// <summary>A model of a part of the device's settings: a node of the settings tree.</summary>
    public interface IModelInfo
    {
        bool IsModified { get; set; }

        IModelInfo ParentModelInfo { get; }

        IList<IModelInfo> GetModelChildren();

        /// <summary>The view that edits the model.</summary>
        INodeContainer CreateNodeContainer(IModuleHost host);

        /// <summary>The parameters the model writes to the device.</summary>
        IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory);
    }

    /// <summary>An object that knows the description of the device it belongs to.</summary>
    public interface IDeviceDescriptor
    {
        DeviceDescription GetDeviceDescription();
    }

    /// <summary>A node of the settings tree, with the view of its model and its context commands.</summary>
    public class TreeNodeEx : NTreeNode
    {
        public TreeNodeEx(INodeContainer paramsContainer, IEnumerable<NCommand> contextCommands = null)
        {
            ParamsContainer = paramsContainer;
            ContextCommands = new List<NCommand>(contextCommands ?? Enumerable.Empty<NCommand>());
        }

        /// <summary>The view of the node's model.</summary>
        public INodeContainer ParamsContainer { get; }

        /// <summary>The commands of the node's context menu; callers add to them after the node is made.</summary>
        public List<NCommand> ContextCommands { get; }
    }

    /// <summary>An RS-485 interface of the device.</summary>
    public interface IRs485InterfaceInfo : IModelInfo
    {
        uint SlotNumber { get; set; }

        Rs485Mode Mode { get; }
    }

    /// <summary>The Modbus functions a master can use, by the type of the variable they read or write.</summary>
    public class NetworkVariableFunctionManager
    {
        private readonly Rs485ReadFunction[] _readFunctions;
        private readonly Rs485WriteFunction[] _writeFunctions;

        public NetworkVariableFunctionManager(IEnumerable<Rs485ReadFunction> readFunctions, IEnumerable<Rs485WriteFunction> writeFunctions)
        {
            _readFunctions = readFunctions.ToArray();
            _writeFunctions = writeFunctions.ToArray();
        }

        /// <summary>Bit variables are read from coils and discrete inputs (functions 1, 2), other variables from registers (3, 4).</summary>
        public IEnumerable<Rs485ReadFunction> GetReadFunctions(VariableType variableType) =>
            _readFunctions.Where(item => IsBitFunction(item.ToString(), "01", "02", "Coil") == IsBit(variableType));

        /// <summary>Bit variables are written to coils (functions 5, 15), other variables to registers (6, 16).</summary>
        public IEnumerable<Rs485WriteFunction> GetWriteFunctions(VariableType variableType) =>
            _writeFunctions.Where(item => IsBitFunction(item.ToString(), "05", "15", "0F", "Coil") == IsBit(variableType));

        private static bool IsBit(VariableType variableType) =>
            variableType == VariableType.Bool || variableType == VariableType.Bit || variableType == VariableType.Boolean
            || variableType == VariableType.Discret || variableType == VariableType.DIGITAL;

        private static bool IsBitFunction(string name, params string[] marks) => marks.Any(name.Contains);
    }
}

namespace Owen.ExternalInterfaces.BoundaryObjects
{
    /// <summary>Where a new module model goes: its slot (-1 for none).</summary>
    public sealed class DeviceInfo
    {
        public DeviceInfo(int slotNumber)
        {
            SlotNumber = slotNumber;
        }

        public int SlotNumber { get; }
    }
}

namespace Owen.ExternalInterfaces.Interfaces
{
    /// <summary>The view of a model in the settings tree: its tree node and its editing controls.</summary>
    public interface INodeContainer : IDisposable
    {
        Control TopControl { get; }

        Control Content { get; }

        NTreeNode GetTreeNode();

        IModelInfo GetModelInfo();

        void UpdateTreeNodeText();

        /// <summary>Takes the edited values into the model; <paramref name="error"/> says what is wrong, or is null.</summary>
        void UpdateModelFromParameters(out string error);

        ValidationResult ValidateData();
    }

    /// <summary>A view that keeps the user's edits until the settings are accepted, then writes them to its model.</summary>
    public interface ICommitUserChanges
    {
        void Commit();
    }

    /// <summary>Makes the views of models.</summary>
    public interface INodeContainerFactory
    {
        INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host);
    }

    /// <summary>What a module's views ask of the program: messages, the device, the tree's commands, free slots.</summary>
    public interface IModuleHost : IShowingMessage, IDeviceDescriptor
    {
        NCommand[] GetContextCommands(TreeNodeEx ownerNode);

        uint GetFreeSlotNumber();
    }

    /// <summary>An extension module of the device.</summary>
    public interface IDeviceModuleModelInfo : IModelInfo
    {
        Guid UniqueId { get; }

        string Name { get; }

        string HardwareDev { get; }

        uint SlotNumber { get; set; }

        List<Guid> InputIdentificators { get; }

        List<Guid> OutputIdentificators { get; }
    }

    /// <summary>A module on the device's bus: its address there and its description.</summary>
    public interface IDeviceModuleInfo
    {
        uint Address { get; }

        DeviceDescription DeviceDescription { get; }
    }

    /// <summary>A device on an RS-485 bus, with its network variables.</summary>
    public interface IRs485DeviceInfo : IModelInfo, IVariableDescriptorContainer
    {
        event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableAdded;

        event EventHandler<ActionEventArgs<IRs485VariableInfo>> VariableRemoved;

        Guid UniqueId { get; }

        string Name { get; }

        Rs485Mode Mode { get; }

        uint Address { get; }

        string Comment { get; }

        bool IsElderRegForward { get; }

        bool IsElderByteForward { get; }

        IEnumerable<IRs485VariableInfo> GetDeviceVariables();

        int GetSlotNumber();

        string GetGroupName();

        void AddVariableModel(IRs485VariableInfo variableModel);

        void RemoveVariableModel(IRs485VariableInfo variableModel);

        IRs485VariableInfo CreateVariableModel(VariableType variableType);

        IModelInfo GetInterfaceRs485Model();

        void SerializeAsTemplate(Stream stream);
    }

    /// <summary>A network variable of a device on an RS-485 bus: where it lies and how it is read and written.</summary>
    public interface IRs485VariableInfo : IVariableDescriptorContainer
    {
        Guid VariableId { get; set; }

        string Name { get; set; }

        VariableType Type { get; set; }

        uint Register { get; set; }

        uint Bit { get; set; }

        string Comment { get; set; }

        Rs485ReadFunction ReadFunction { get; set; }

        Rs485WriteFunction WriteFunction { get; set; }

        IRs485DeviceInfo DeviceModelInfo { get; set; }

        /// <summary>How many registers the variable takes.</summary>
        int GetRegisterCount();

        IRs485VariableInfo Clone();
    }

    /// <summary>A plug-in module of extension devices.</summary>
    public interface IModule
    {
        void Initialize(IModuleHost host);

        string GetTypeName();

        Image GetIcon();

        IModelInfo CreateModel(DeviceInfo deviceInfo);

        INodeContainer CreateNodeContainer(IModelInfo model);
    }

    /// <summary>A plug-in module of device interfaces.</summary>
    public interface IInterfaceModule : IModule
    {
        bool CanAdd { get; }

        bool CanRemove { get; }

        /// <summary>Adds the interface that a new project has by default.</summary>
        void CreateDefaultInterface();
    }
}
