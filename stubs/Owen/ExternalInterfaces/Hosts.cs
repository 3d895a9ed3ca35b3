// Stand-in for the maker's host and facade contracts (Owen.ExternalInterfaces): what modules, add-ons and editors ask of the program.
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;

namespace Owen.ExternalInterfaces
{
    /// <summary>Places the docking panels of the main window.</summary>
    public interface IMainFrameFacade
    {
        void AddDockPanel(INDockingPanel panel, DockStyle dockStyle);

        void ShowDockPanel(INDockingPanel panel, DockStyle style);

        void ShowDockPanelAsAutoHide(INDockingPanel panel, DockStyle style);

        void HideDockPanel(INDockingPanel panel);

        void UnregisterDockPanel(INDockingPanel panel);

        void SetContent(NDockingPanel panel, Control control);

        void ClearControlCollectionDockingPanel(NDockingPanel dockingPanel);

        void ResetDockLayout();
    }

    /// <summary>
    /// Commands that exclude a checked command: when that one is checked, the checked commands of its group are
    /// turned off. A command's group is kept in its Tag.
    /// </summary>
    public sealed class MenuGroup
    {
        private readonly NCommandContext[] _contexts;
        private readonly NCommand[] _commands;

        public MenuGroup(params NCommandContext[] commands)
        {
            _contexts = commands;
            _commands = Array.Empty<NCommand>();
        }

        private MenuGroup(NCommand[] commands)
        {
            _contexts = Array.Empty<NCommandContext>();
            _commands = commands;
        }

        /// <summary>Gives <paramref name="owner"/> the group of the other commands.</summary>
        public static MenuGroup Create(NCommandContext owner, params NCommandContext[] commands)
        {
            var group = new MenuGroup(commands.Where(item => item != owner).ToArray());
            owner.Properties.Tag = group;
            return group;
        }

        /// <summary>Gives <paramref name="owner"/>, a command of a toolbar, the group of the other commands.</summary>
        public static MenuGroup Create(NCommand owner, params NCommand[] commands)
        {
            var group = new MenuGroup(commands.Where(item => item != owner).ToArray());
            owner.Properties.Tag = group;
            return group;
        }

        /// <summary>The group of the command, or null.</summary>
        public static MenuGroup GetGroup(NCommandContext command) => command?.Properties.Tag as MenuGroup;

        /// <summary>The group of the command, or null.</summary>
        public static MenuGroup GetGroup(NCommand command) => command?.Properties.Tag as MenuGroup;

        /// <summary>Unchecks the checked commands of the group.</summary>
        public void ResetCommands()
        {
            foreach (var command in _contexts.Where(item => item.GetChecked()))
            {
                command.SetChecked(false);
            }
            foreach (var command in _commands.Where(item => item.Checked))
            {
                command.Checked = false;
            }
        }

        /// <summary>Unchecks the checked commands of the group and runs each, so that it turns its mode off.</summary>
        public void ResetCommandsWithClick()
        {
            foreach (var command in _contexts.Where(item => item.GetChecked()).ToList())
            {
                command.SetChecked(false);
                command.Execute();
            }
            foreach (var command in _commands.Where(item => item.Checked).ToList())
            {
                command.Checked = false;
                command.PerformClick();
            }
        }
    }

    public interface IConfigurationParameters
    {
        IEnumerable<IParameter> GetConfigurationParameters();

        void ValidateParameters(IDeviceCommunication deviceCommunication);
    }

    /// <summary>A column header that selects or clears every row.</summary>
    public interface ISelectionHeaderView
    {
        event EventHandler SelectionHeaderChanged;

        /// <summary>True when every row is selected, false when none is, null when some are.</summary>
        bool? CheckState { get; set; }
    }

    /// <summary>A command that a menu shows with a title and a description.</summary>
    public interface ICommandDescription
    {
        string Title { get; }

        string Description { get; }

        ICommand Command { get; }
    }

    /// <summary>Parameters of the device's structure that some element properties give.</summary>
    public interface IGetDeviceStructureParameters
    {
        IEnumerable<IParameter> GetStructureParameters(IDeviceParameterFactory parameterFactory);
    }

    /// <summary>Edits a variable shown on a button of a grid's label cell.</summary>
    public interface ILabelButtonEditingPresenter
    {
        object DataBoundItem { get; set; }

        IVariableDescriptor Value { get; }

        string Text { get; }

        void SelectNewValue();
    }

    /// <summary>Shows a message with only a text, an icon and buttons.</summary>
    public static class ShowingMessageExtensions
    {
        public static DialogResult ShowMessage(this IShowingMessage host, string text, MessageBoxButtons buttons = MessageBoxButtons.OK, Image icon = null) =>
            host.ShowMessage(text, buttons, icon);
    }
}

namespace Owen.ExternalInterfaces.Interfaces
{
    /// <summary>A request of an add-on that the program cannot meet; the add-on shows the message to the user.</summary>
    [Serializable]
    public class AddOnException : Exception
    {
        public AddOnException(string message)
            : base(message)
        {
        }
    }

    /// <summary>What add-ons ask of the project's variables: the lists of each kind, their indexes, and a build of the project.</summary>
    public interface IProjectVariablesHost
    {
        string GetDeviceName();

        IEnumerable<IVariableDescriptor> GetRamVariableDescriptors();

        IEnumerable<IVariableDescriptor> GetOwnNetworkVariableDescriptors();

        IEnumerable<IVariableDescriptor> GetRemoteNetworkVariableDescriptors();

        IEnumerable<IVariableDescriptor> GetServiceVariableDescriptors();

        /// <summary>The variable's index in the last compiled program.</summary>
        int GetIndexVariable(IVariableDescriptor variableDescriptor);

        Task CompileProject();
    }

    /// <summary>Lets the user pick a project variable of one of the given types.</summary>
    public interface ISelectVariableDescriptor
    {
        /// <summary>The chosen variable; the current one when the choice is dropped.</summary>
        IVariableDescriptor SelectVariableDescriptor(IEnumerable<VariableType> variableTypes, IVariableDescriptor current);
    }

    /// <summary>What the module of screens (visualization) asks of the program that hosts it.</summary>
    public interface IHostContract : ISelectVariableDescriptor
    {
        IVariableDescriptor EmptyVariableDescriptor { get; }

        string DevicePackageLocation { get; }

        NLibraryBrowser LibraryBrowser { get; }

        CommandProcessor.BaseCommandProcessor CreateLogicCommandProcessor(CommandProcessor.ICommandProcessor externalVisualizationProcessor);

        void OnNameScreenChanged(string name, NUIDocument documentTab);

        void RemoveContainer(NUIDocument tab);

        void ActivateContainer(NUIDocument tab);

        void AddContainer(Control container, string title);

        IEnumerable<NUIDocument> GetDocumentTabs();

        void OnGridEnabled(object drawingView);

        void SelectPropertyElement(ISelectableElement selectableElement);

        void SetTooltipElement(NDrawingView view, string title = null, string content = null);

        void ResetTooltipElement();

        void ReinitializeLibrary(IViewPanel panel);

        void SetModifiedProject();

        ISourceData GetSourceData();

        IModifiedEventHandler GetModifiedEventHandler();

        void UpdateTitleDocument(IDocument doc);

        IVariableSource GetVariableSource();

        IVariableDescriptor GetVariableDescriptor(Guid idVariableDescriptor);

        void UpdateUserProgram();

        IVariableDescriptor AddVariable(IVariableDescriptor variable);

        void ShowWarningToUser(string message);

        CommandProcessor.IEventHandler GetVariableEventHandler();

        string PackVariablesToString(IEnumerable<IVariableDescriptor> variables);

        Task<IEnumerable<IVariableDescriptor>> UnpackVariablesFromString(string variables);

        System.Runtime.Serialization.ISurrogateSelector CreateVariableSurrogateSelector();
    }

    /// <summary>A view of a screen of the module of screens.</summary>
    public interface IVisualizationItemView : IDocumentContainer
    {
    }

    /// <summary>What interface modules ask of the program.</summary>
    public interface IModuleInterfaceHost : IModuleHost
    {
        void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber);

        NetworkVariableFunctionManager GetVariableFunctionManager();

        IVariableCollectionController GetVariableCollectionController();

        bool GetFreeModbusAddress(IRs485DeviceInfo deviceModel, VariableType variableType, IEnumerable<StorageDescription> storages, out uint register, out uint bit);

        /// <summary>The folder the user's network device descriptions are first looked for in.</summary>
        string GetInitialNetDeviceLocalDirectory();

        object GetInterfaceDefaultSettings();

        void SetInterfaceDefaultSettings(object data);

        /// <summary>Converts device templates of an older format; the result lists the converted files.</summary>
        Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames);
    }

    /// <summary>A host that knows the descriptions of the extension modules the device takes.</summary>
    public interface IModuleDescriptionSource
    {
        IEnumerable<DeviceDescription> GetModuleDescriptions();
    }

    /// <summary>What extension-module views ask of the program.</summary>
    public interface IDeviceModuleHost : IModuleHost, IModuleDescriptionSource
    {
        INodeContainer GetDeviceModuleContainer();

        void AddDeviceModule(IModelInfo deviceModuleModel);

        void RemoveDeviceModule(IModelInfo deviceModuleModel);

        /// <summary>Puts the module nodes in the order of their slots.</summary>
        void Sort(NTreeNodeCollection nodeCollection);

        T GetElement<T>(Guid elementId);
    }

    /// <summary>What the views of container inputs and outputs ask of the program.</summary>
    public interface IInputOutputParameterHost : IModuleHost
    {
        IEnumerable<IContainerInputOutputParameterDescription> GetInOutContainerParameterDescriptions(InputOutputDescription description);
    }

    /// <summary>What the password view asks of the program.</summary>
    public interface IPasswordConteinerHost : IModuleHost
    {
        Task<bool> IsNotPasswordProtected(CancellationToken token);

        Task SetNewPasswordForDevice(string newPassword, string oldPassword, CancellationToken token);
    }

    /// <summary>What the device clock view asks of the program.</summary>
    public interface IDateTimeContainerHost : IModuleHost
    {
        Task<RealDateTime> ReadDateTimeAsync();

        Task WriteDateTimeAsync(RealDateTime realDateTime);
    }

    /// <summary>What the views of the device's parameter containers ask of the program.</summary>
    public interface IParametersContainerModuleHost : IModuleHost
    {
        DeviceDescription GetDeviceDescription(Guid deviceInstanceUId);

        IEnumerable<string> GetSupportedContainerDescriptorFileNames(Guid deviceInstanceId);

        string GetLinkFileName();

        IEnumerable<IModelInfo> LoadStoreModels(Guid deviceInstanceUId);

        void SaveContainerStoreModels(IEnumerable<IModelInfo> storeModels, Guid deviceInstanceUId);

        ValidationResult Update(object value, int parameterId, Guid deviceInstanceUId);

        IVariableDescriptor SelectVariableForInputParameter(string parameterType, string typeSize, IVariableDescriptor currentVariable);

        IVariableDescriptor SelectVariableForOutputParameter(string parameterType, string typeSize, IVariableDescriptor currentVariable);

        IVariableDescriptor GetLinkedVariableByParameterId(Guid deviceInstanceUId, int parameterId);

        void AddReadingReferenceToVariable(Guid variableDescriptorUniqueId, string containerName, string pathFromCatalogNames, int parameterUniqueId,
            string parameterDisplayName, string minimumValue, string maximumValue, string parameterType, int parameterTypeSize, Guid deviceInstanceUId);

        void AddWritingReferenceToVariable(Guid variableDescriptorUniqueId, string containerName, string pathFromCatalogNames, int parameterUniqueId,
            string parameterDisplayName, string parameterType, int parameterTypeSize, Guid deviceInstanceUId);

        void RemoveVariableReference(Guid variableDescriptorUniqueId, int parameterUniqueId);

        void ChangeLinkedParameterName(string parameterName, Guid variableDescriptorUniqueId, int parameterUniqueId);
    }

    /// <summary>The log of messages shown under the main window.</summary>
    public interface IMessageLog
    {
        void AddError(string errorMessage);

        void AddSuccess(string successMessage);

        void ClearMessages();
    }

    /// <summary>A reference to a variable that can be copied onto another variable.</summary>
    public interface ICopyVariableReferenceTo
    {
        void CopyTo(IVariableDescriptor variableDescriptor);
    }

    /// <summary>What add-ons ask of the program.</summary>
    public interface IAddOnHost
    {
        Version GetJalmenexLogicVersion();
    }
}

namespace Owen.ExternalInterfaces.Settings
{
    public interface ILabelButtonEditingPresenterFactory
    {
        ILabelButtonEditingPresenter Create(object dataBoundItem);
    }
}

namespace Owen.General.Interfaces
{
    /// <summary>Writes bytes to a place that can be set back.</summary>
    public interface IDataWriter
    {
        void Write(byte[] data);

        void SeekPositionFromBegin(int position);
    }
}

namespace Owen.General.UnitOfWork
{
    /// <summary>A unit of work that changes are made in.</summary>
    public interface ISession : IDisposable
    {
        /// <summary>Keeps an action that undoes a change; the actions run when the session is rolled back.</summary>
        void RegisterRollbackAction(Action rollbackAction);

        /// <summary>Keeps the changes made in the session.</summary>
        void Commit();
    }

    /// <summary>Starts units of work.</summary>
    public static class Session
    {
        /// <summary>A session whose changes are undone, last first, when it is disposed without a commit.</summary>
        public static ISession BeginTransaction() => new Transaction();

        private sealed class Transaction : ISession
        {
            private readonly Stack<Action> _rollbackActions = new();

            public void RegisterRollbackAction(Action rollbackAction) => _rollbackActions.Push(rollbackAction);

            public void Commit() => _rollbackActions.Clear();

            public void Dispose()
            {
                while (_rollbackActions.Count > 0)
                {
                    _rollbackActions.Pop().Invoke();
                }
            }
        }
    }
}
