/*
 * Holds the constant section and entry names, such as Template, MetaData and Project, used for a
 * project zip archive.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

internal class ProjectZipEntryNames
{
  internal const string TemplateSectionName = "Template";
  internal const string MetaDataSectionName = "MetaData";
  internal const string ProjectEntryName = "Project";
  internal const string VisualizationEntryName = "Visualization";
  internal const string StFunctionsEntryName = "StFunctions";
}
