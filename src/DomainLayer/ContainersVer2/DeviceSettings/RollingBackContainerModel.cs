/*
 * Serializable model info that only carries a device instance id and a container name. Every other
 * IModelInfo member is inert: IsModified reads false and ParentModelInfo is null. The IsModified
 * setter and the three factory methods throw NotSupportedException, so callers can read only the
 * two identifiers.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;

[Serializable]
public class RollingBackContainerModel : IModelInfo
{
    public RollingBackContainerModel(Guid deviceInstanceUId, string containerName)
    {
        DeviceInstanceUId = deviceInstanceUId;
        ContainerName = containerName;
    }

    public Guid DeviceInstanceUId { get; }
    public string ContainerName { get; }

    public bool IsModified
    {
        get { return false; }
        set { throw new NotSupportedException(); }
    }

    public IModelInfo ParentModelInfo => null;
    public INodeContainer CreateNodeContainer(IModuleHost host)
    {
        throw new NotSupportedException();
    }

    public IList<IModelInfo> GetModelChildren()
    {
        throw new NotSupportedException();
    }

    public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
    {
        throw new NotSupportedException();
    }
}
