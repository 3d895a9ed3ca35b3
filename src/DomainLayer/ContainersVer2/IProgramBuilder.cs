/*
 * Groups the steps that fill a logic container descriptor from a program through a compiler and
 * build its links from variables, from inputs and outputs, and into a links repository. It also
 * saves linker description items and updates link nodes for device families.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IProgramBuilder
{
    void BuildAllLogicContainerLinks(LogicContainerLinksRepository repository, ContainerDescriptor logicContainerDescriptor);
    /// <summary>
    /// This method is synchronous; the descriptor is filled from the program
    /// through the compiler.
    /// </summary>
    void BuildLogicContainerDescriptor(ProgramCode program, ContainersVer2Compiler compiler, ContainerDescriptor logicContainerDescriptor, IParameterDescriptorRepository parameterDescriptorRepo);
    void BuildLogicContainerLinksByVariables(ProgramCode program);
    void BuildLogicContainerLinksByInputOutput(ContainerDescriptor logicContainerDescriptor);
    /// <summary>
    /// This is the only asynchronous step, so callers must await it before they rely on the saved
    /// items.
    /// </summary>
    Task SaveLinkerDescriptionItems();
    void UpdateLinksNode(IUpdateLinkNodesService updateLinkNodesService,
        IEnumerable<ContainersVer2System> deviceFamilies);
}
