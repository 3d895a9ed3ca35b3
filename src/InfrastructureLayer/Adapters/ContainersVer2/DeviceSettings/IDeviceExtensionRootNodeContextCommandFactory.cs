/*
 * Creates the context menu commands for a device module under the given tree node.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings
{
    public interface IDeviceExtensionRootNodeContextCommandFactory
    {
        NCommand[] CreateDeviceModuleContextCommands(TreeNodeEx ownerNode);
    }
}
