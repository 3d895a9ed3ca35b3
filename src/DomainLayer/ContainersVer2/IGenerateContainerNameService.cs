/*
 * Builds a container name from a model id and a container name.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IGenerateContainerNameService
{
    string GenerateByDeviceInstanceUId(Guid modelId, string containerName);
}
