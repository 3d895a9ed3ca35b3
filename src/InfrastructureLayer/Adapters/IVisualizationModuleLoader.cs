/*
 * Loads a visualization module by file name and class name for the main FormPresenter.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IVisualizationModuleLoader
    {
        IModuleVisualization LoadVisualizationModule(string fileName, string nameClass, FormPresenter mainPresenter);
    }
}
