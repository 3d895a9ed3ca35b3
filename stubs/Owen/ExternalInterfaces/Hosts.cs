// Stand-in for the maker's host and facade contracts (Owen.ExternalInterfaces): what modules, add-ons and editors ask of the program.
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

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

    /// <summary>A column header that selects or clears every row.</summary>
    public interface ISelectionHeaderView
    {
        event EventHandler SelectionHeaderChanged;

        bool CheckState { get; set; }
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
    /// <summary>What interface modules ask of the program.</summary>
    public interface IModuleInterfaceHost : IModuleHost
    {
        void RemoveInterface(TreeNodeEx ownerNode);

        void ReplaceInterface(IInterfaceModule newInterface, TreeNodeEx oldTreeNode);

        void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber);

        NetworkVariableFunctionManager GetVariableFunctionManager();

        bool GetFreeModbusAddress(IRs485DeviceInfo deviceModel, VariableType variableType, IEnumerable<StorageDescription> storages, out uint register, out uint bit);

        /// <summary>The folder the user's network device descriptions are first looked for in.</summary>
        string GetInitialNetDeviceLocalDirectory();

        object GetInterfaceDefaultSettings();

        void SetInterfaceDefaultSettings(object data);

        /// <summary>Converts device templates of an older format; the result lists the converted files.</summary>
        Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames);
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
    public interface ISession
    {
    }
}
