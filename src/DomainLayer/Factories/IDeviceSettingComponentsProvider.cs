/*
 * Provides interface modules, node containers and the tree nodes built from those containers,
 * creates default components, and disposes modules.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IDeviceSettingComponentsProvider
{
    IEnumerable<IInterfaceModule> GetModuleInterfaces();
    IEnumerable<INodeContainer> CreateNodeContainers();
    IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers);
    void CreateDefaultComponents();
    void DisposeModules();
}
