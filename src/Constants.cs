/*
 * Shared string constants: a visualization assembly file name and adapter type name, an action
 * name, a hyper-reference key, a template file extension, and two command texts.
 */
namespace ProgramRelayFBD
{
    internal static class Constants
    {
        internal const string VisualizationDll = "AQteck.Visualization.dll";
        internal const string VisualizationAdapter = "AQteck.Visualization.VisualizationAdapter";
        internal const string VarDescChangedActionName = "VariableDescriptor Changed";
        internal const string DeviceSettingsHyperReference = "DeviceSettings";
        internal const string ContainerTemplateFileExtension = ".template";

        internal const string DisableLogicCommandText = "stopProgramm";
        internal const string RebootCommandText = "I will restart the device now!";
        
    }
}
