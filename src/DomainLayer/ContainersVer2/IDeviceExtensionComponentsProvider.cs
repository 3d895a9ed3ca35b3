/*
 * Builds a UI tree node for a device extension module model.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IDeviceExtensionComponentsProvider
{
    NTreeNode CreateModuleModelTreeNode(IDeviceModuleModelInfo moduleModel);
}
