namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings
{
    /// <summary>
    /// Base of the stored project settings; Discriminator (see ProjectSettingDiscriminator) selects
    /// the concrete setting type on load.
    /// </summary>
    public abstract class BaseProjectSettingStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
