/*
 * Turns a parameter path into an instance path for a model id.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IGenerateContainerParameterPathService
{
    string GetInstancePath(Guid modelId, string path);
}
