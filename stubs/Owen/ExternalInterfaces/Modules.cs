// Stand-in for the maker's plug-in module contracts (Owen.ExternalInterfaces): input and output modules, the visualization module, their parameters and network variables.
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Domain;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;

namespace Owen.ExternalInterfaces
{
    /// <summary>The holder of the project's macro templates.</summary>
    public interface IMacroesLoader
    {
        /// <summary>Drops every macro template the project has loaded.</summary>
        void RemoveAllMacroTemplates();
    }

    /// <summary>What a module exports about itself: its name and its maker (under the current and the former name).</summary>
    public interface IExportMetadata
    {
        string ModuleName { get; }

        string Company { get; }

        string Company_old { get; }
    }

    /// <summary>A plug-in module that gives dynamic inputs and outputs their properties and views.</summary>
    public interface IInputOutputModule
    {
        /// <summary>The group the module's elements are listed in.</summary>
        string GroupName { get; }

        void Initialize(IModuleHost host);

        IDynamicElementProperties CreateElementProperties(IExportMetadata element, IModelInfo model);

        INodeContainer CreateNodeContainer(IModelInfo model);
    }

    /// <summary>A module that makes new models of devices.</summary>
    public interface IModelFactory
    {
        IModelInfo CreateModel(DeviceInfo deviceInfo);
    }

    /// <summary>Properties whose model can be saved as text.</summary>
    public interface IModelSerializable
    {
        string Serialize();
    }

    /// <summary>A module that reads back a model saved as text.</summary>
    public interface IModelDeserializable<out T>
    {
        T Deserialize(string data);
    }

    /// <summary>Thrown when an object lacks the interface <typeparamref name="T"/> that a caller needs.</summary>
    public class NotImplementInterfaceException<T> : NotSupportedException
    {
        public NotImplementInterfaceException()
            : base(string.Format(Properties.Resources.InterfaceNotImplement, "The object", typeof(T).Name))
        {
        }
    }

    /// <summary>The extended version of the calibration: it gives its own wizard page.</summary>
    public interface IExtendedVersion
    {
        /// <summary>The page; it calls <paramref name="stepForwardCallback"/> when the user goes on.</summary>
        IWizardPage GetPageExtended(Delegate stepForwardCallback);
    }

    /// <summary>Reports wrong data entered into an object.</summary>
    public interface IDataErrorPublisher
    {
        event Action<object, string> DataError;

        void Publish(string message);
    }

    /// <summary>A view whose selection can be copied and pasted.</summary>
    public interface ICopyPaste
    {
        Task CopyFromDocument();

        Task PasteToDocument();
    }

    /// <summary>A dynamic input or output: an element whose pins and properties a module gives.</summary>
    public interface IDynamicElement
    {
        IDynamicElementProperties Properties { get; }

        /// <summary>Index of the device's input or output that the element stands for.</summary>
        int Index { get; }

        /// <summary>The element's ports.</summary>
        NPortCollection Ports { get; }

        /// <summary>Sets the type of the port with the given id, or of every port when the id is negative.</summary>
        void SetPortType(VariableType newType, int portId = -1);
    }

    /// <summary>The properties of a dynamic input or output: its model, its comment and its parameters.</summary>
    public interface IDynamicElementProperties
    {
        IModelInfo Model { get; }

        string Comment { get; set; }

        IEnumerable<IParameterModel> GetParameterModels();

        IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory);

        /// <summary>Called once the element that owns the properties has been read back.</summary>
        void OnDeserialized(IExportMetadata element);
    }

    /// <summary>Properties of a discrete input that filter its signal when the device can.</summary>
    public interface IDiscreteInputProperties
    {
        /// <summary>Whether the device can filter the input.</summary>
        bool CanFilter { set; }
    }

    /// <summary>Properties that can copy their settings to other properties of the same kind.</summary>
    public interface ICopyable
    {
        void CopyTo(object target);
    }

    /// <summary>Properties of a module's output that tell from the output's simulated value whether it is on.</summary>
    public interface IOutputStateProperty
    {
        bool IsOn(byte[] simulationValue);
    }

    /// <summary>The plug-in module of the device's screens.</summary>
    public interface IModuleVisualization
    {
        IEnumerable<NCommand> GetCommands(NDockManager dockManager);

        /// <summary>Builds the screens into the program; the result is the root of what they show.</summary>
        IVisualObject Compiling(IBuilderFacade builderFacade);

        /// <summary>The references, of those given, that no screen uses any more.</summary>
        Task<IEnumerable<BaseReferenceToVariableDescriptor>> CheckVariableReferences(IEnumerable<BaseReferenceToVariableDescriptor> references, CancellationToken token);

        IEnumerable<byte> SerializeToJson();

        void DeserializeFromJson(byte[] data);

        /// <summary>The memory the screens take in the device with the given screen and constant data.</summary>
        int GetAllocatedSize(ICollection<byte> visualizationData, ICollection<byte> constantData);

        /// <summary>Makes the screens of a new project; with <paramref name="showFirstScreen"/> the device starts on the first of them.</summary>
        void InitializeScreensManager(bool showFirstScreen);

        /// <summary>Reads the screens of a project of the older, binary format.</summary>
        void Deserialize(IEnumerable<byte> data);
    }
}

namespace Owen.ExternalInterfaces.Interfaces
{
    /// <summary>The diagram view as the main window's menus see it.</summary>
    public interface IDrawingView : IDocumentContainer
    {
        bool IsEnabledSimulator { get; }

        bool IsEnabledTimerSimulator { get; }

        bool IsEnabledClockSimulator { get; }

        bool IsEnabledFeedbacksTool { get; }

        bool IsTextTool { get; }

        bool IsCanCopy { get; }

        bool IsCanPaste { get; }

        bool IsEnabledVariableTool(NCommand command);

        INService GetServiceOfType(Type type);

        void StopSimulator();
    }

    /// <summary>Fills the library of components that a view shows.</summary>
    public interface ILibraryFactory
    {
        void InitializeLibrary(IDocumentContainerWithLibraryComponents documentContainer, Type typeLibraryDocument);
    }

    /// <summary>A view of a document with a library of components.</summary>
    public interface IDocumentContainerWithLibraryComponents : IDocumentContainer
    {
    }

    /// <summary>A module that makes the models of inputs and outputs from their descriptions.</summary>
    public interface IInOutModelFactory
    {
        IModelInfo CreateModel(IInputOutputDescription description);
    }

    /// <summary>The project, as far as it can be marked modified.</summary>
    public interface IProjectModifier
    {
        void SetModifiedProject();
    }

    /// <summary>Records a changed value of a container parameter in the project's settings.</summary>
    public interface IUpdateStoreModelService
    {
        void Update(string containerName, int parameterUId, string propertyName, string value);
    }

    /// <summary>The properties of a dynamic element whose pin type follows a mode parameter of a container.</summary>
    public interface IDynamicContainerProperty
    {
        /// <summary>The description of the input or output the properties belong to.</summary>
        Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions.InputOutputDescription GetInputOutputIdentificator();

        bool ContainsParameter(int parameterId);

        /// <summary>Sets the mode parameter and, through it, the pin type.</summary>
        ValidationResult SetModeParameterValue(int parameterId, object newValue, DeviceDescription deviceDescription);

        /// <summary>Writes the mode parameter that matches the element's current pin type.</summary>
        void UpdateModeParameterByPinType(IUpdateStoreModelService updateStoreModelService, DeviceDescription deviceDescription);
    }

    /// <summary>The entry class of an extension module's assembly: it makes the module of the hardware it is given.</summary>
    public interface IDeviceModuleFactory
    {
        IModule CreateDeviceModule(string hardwareDev, IModuleHost host);
    }

    /// <summary>The entry class of an interface module's assembly: it makes the module for an interface of the device.</summary>
    public interface IInterfaceModuleFactory
    {
        IInterfaceModule CreateInterfaceModule(Rs485InterfaceDescription description, IModuleInterfaceHost host);
    }

    /// <summary>The types of the network variables of RS-485 devices, as values of the program's variable types.</summary>
    public static class Rs485VariableType
    {
        /// <summary>A single bit of a register.</summary>
        public const VariableType Bit = VariableType.Bool;

        public const VariableType Boolean = VariableType.Bool;
    }


    /// <summary>Sets the values of parameters of the device's containers.</summary>
    public interface IContainerParameterUpdater
    {
        ValidationResult Update(object newValue, int parameterId, Guid deviceInstanceUId);
    }

    /// <summary>Keeps the project's network variables in step with the interfaces, devices and variables of the settings.</summary>
    public interface IVariableCollectionController
    {
        void AddInterfaceInfo(IModelInfo interfaceModel);

        void RemoveInterfaceInfo(IModelInfo interfaceModel);

        void AddDeviceInfo(IModelInfo deviceModel);

        void RemoveDeviceInfo(IRs485DeviceInfo deviceInfo);

        void RemoveVariable(IRs485VariableInfo variableModel);

        IVariableDescriptor AddVariableDescriptorFromModel(IRs485DeviceInfo deviceInfo, IRs485VariableInfo variableModel, IModuleInterfaceHost moduleInterfaceHost);

        bool CanChangeTypeVariable(Guid variableId, VariableType newType);
    }

    /// <summary>A parameter of a module's model, as the element sees it.</summary>
    public interface IParameterModel
    {
        event EventHandler<ValueChangedEventArgs> ValueChanged;

        int ParameterId { get; }

        string Name { get; }

        object ParameterValue { get; set; }
    }

    /// <summary>A value was changed; a handler may turn the change down.</summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(object oldValue)
        {
            OldValue = oldValue;
        }

        public object OldValue { get; }

        public bool Canceled { get; set; }
    }

    /// <summary>A parameter of a container that an input or output of a module is tied to.</summary>
    public interface IContainerInputOutputParameterDescription
    {
        string Name { get; }

        string ContainerName { get; }

        string PropertyName { get; }

        int UniqueId { get; }

        string DefaultValue { get; }

        string MinValue { get; }

        string MaxValue { get; }
    }

    /// <summary>A variable read from or written to a device on the network.</summary>
    public interface INetworkVariableInfo
    {
        string GroupName { get; }

        IRs485VariableInfo VariableModel { get; }

        NetworkVariableValuePointer GetValuePointer();
    }
}

namespace Owen.ExternalInterfaces.Domain
{
    /// <summary>Where a network variable lies in its device: its first register, its bit and how many registers it takes.</summary>
    public sealed class NetworkVariableValuePointer
    {
        public NetworkVariableValuePointer(int register, int bit, int registerCount)
        {
            Register = register;
            Bit = bit;
            RegisterCount = registerCount;
        }

        public int Register { get; }

        public int Bit { get; }

        public int RegisterCount { get; }

        /// <summary>
        /// True when both take a register in common; two one-register values in the same register overlap
        /// only when they are at the same bit.
        /// </summary>
        public bool Intersects(NetworkVariableValuePointer other) =>
            Register < other.Register + other.RegisterCount && other.Register < Register + RegisterCount
            && (RegisterCount > 1 || other.RegisterCount > 1 || Bit == other.Bit);
    }
}

namespace Owen.ExternalInterfaces
{
    /// <summary>The kinds of Modbus registers of a network variable, as values of the program's variable types.</summary>
    public static class EModbusVariableType
    {
        /// <summary>A single bit: a coil.</summary>
        public const VariableType Coil = VariableType.Bool;
    }

    /// <summary>The kinds of registers of a variable of an RS-485 device, as values of the program's variable types.</summary>
    public static class Rs485RegisterType
    {
        /// <summary>A discrete output: a single bit.</summary>
        public const VariableType DiscreteOut = VariableType.Bool;
    }
}
