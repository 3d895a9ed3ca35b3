using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Managers;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// What the visualization module asks of the program: its screen tabs, the project's variables and their links to
    /// screen elements, the property grid, the library and the commands of the main window.
    /// </summary>
    public interface IHostContract
    {
        /// <summary>Stands for a variable that was not found.</summary>
        IVariableDescriptor EmptyVariableDescriptor { get; }

        /// <summary>The folder the device packages lie in.</summary>
        string DevicePackageLocation { get; }

        NLibraryBrowser LibraryBrowser { get; }

        /// <summary>Routes the logic's commands of the visualization processor to the project and the simulation.</summary>
        BaseCommandProcessor CreateLogicCommandProcessor(ICommandProcessor externalVisualizationProcessor);

        CommandManager GetCommandManager();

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

        /// <summary>Asks for the program to be built again.</summary>
        void UpdateUserProgram();

        /// <summary>Adds a variable to the project, or gives back the one it already has that matches.</summary>
        IVariableDescriptor AddVariable(IVariableDescriptor variable);

        void ShowWarningToUser(string message);

        /// <summary>Handles the visualization's events about links between screen elements and variables.</summary>
        IEventHandler GetVariableEventHandler();

        string PackVariablesToString(IEnumerable<IVariableDescriptor> variables);

        Task<IEnumerable<IVariableDescriptor>> UnpackVariablesFromString(string variables);

        ISurrogateSelector CreateVariableSurrogateSelector();
    }
}
