/*
 * Loads an extension module model by its unique id.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer;

public interface IExtensionModuleRepository
{
    IDeviceModuleModelInfo LoadByUniqueId(Guid extensionModuleUId);
}
