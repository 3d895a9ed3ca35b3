/*
 * Loads an IModuleVisualization from a file, choosing the class by its name.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface ILoadVisualizationModuleService
{
    IModuleVisualization LoadVisualizationModule(string fileName, string nameClass);
}
