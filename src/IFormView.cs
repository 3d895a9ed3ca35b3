/*
 * The main form contract used by presenters. It brings together window access, modified
 * notifications, docking, the status bar, property selection and program-update control. It adds
 * status panels, tooltips, toolbars, command contexts, tab locking, the simulator clock and time
 * provider, the connected device and its description, the Modbus address table, module
 * descriptions, active document access and saving, and the presenters and services that the form
 * owns.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Anything that takes an IFormView can also use the members of these six base interfaces.
    /// </summary>
    public interface IFormView : IWindow, IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService
    {
        event EventHandler CalibratingDevice;
        event EventHandler ClosedAllDocuments;

        PopupNotifyService PopupNotifyService { get; }
        VisibledStatusPanel StateStatusPanels { get; }
        NCommand[] CommandsStatusPanel { get; }
        /// <summary>
        /// Outside addresses grouped by storage type, with one list per key.
        /// </summary>
        Dictionary<Owen.ProgrammableRelay.StorageType, IList<Owen.ProgrammableRelay.AddressOutside>> TableAddressModbus { get; }
        Owen.ProgrammableRelay.DeviceDescription ConnectedDescription { get; }
        Device Device { get; set; }
        IDocumentContainer ActiveView { get; set; }
        List<Owen.ProgrammableRelay.ModuleDescription> ListModuleDescriptions { get; }
        FormPresenter Presenter { get; }
        SerializationPresenter SerializationPresenter { get; }
        LibraryPresenter LibraryPresenter { get; }
        IInitializeElementService InitializeElementService { get; }

        void HideStatusPanel(Control toolStripItem);
        void ShowStatusPanel(Control toolStripItem);
        ProgressBarColor GetStatusPanel(TypeStatusPanel typeStatusPanel);
        void UpdatePanelTimeSimulator(TimeSpan time);
        void EnableVariableTool(bool enabled, NCommandContext command, Element elementToCreate);
        DrawingDocument GetProjectDocument();
        void SetControlTooltip(Control view, string title, string content);
        void ResetControlTooltip();
        IDocumentContainer GetActiveView();
        Task SaveView(IDocumentContainer view);
        IDateTimeProvider GetSimulatorDateTimeProvider();
        NDockingToolbar GetToolbarByName(string toolbarName);
        void AddCommandContext(NCommandContext commandContext);
        void ShowTabAsLocked(NUIDocument tab);
        void ShowAllTabsAsUnlocked();
    }
}
