using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Serialization
{
    /// <summary>
    /// The step that runs on each project setting after all settings of a loaded project are in the
    /// repository.
    /// </summary>
    public abstract class BaseModelInfoDeserialization
    {
        public abstract void OnDeserialize(IModelInfo modelInfo);
    }
}
