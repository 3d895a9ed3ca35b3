namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    /// <summary>
    /// Base of the stored variables of a drawing; Discriminator (see VariableDiscriminator) selects
    /// the concrete variable type on load.
    /// </summary>
    public abstract class BaseVariableStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
