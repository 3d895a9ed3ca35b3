/*
 * Extends the general builder facade with an asynchronous visualization build from a program
 * builder and the logic container.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.General.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IContainersVer2BuilderFacade : IBuilderFacade
{
    Task BuildVisualizationAsync(IProgramBuilder programBuilder, ContainerDescriptor logicContainerDescriptor);
}
