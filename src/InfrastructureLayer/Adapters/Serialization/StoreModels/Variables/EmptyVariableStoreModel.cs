namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    /// <summary>
    /// Stored place of the empty variable; it always loads as the one shared empty variable.
    /// </summary>
    public class EmptyVariableStoreModel : BaseVariableStoreModel
    {
        public override int Discriminator => (int)VariableDiscriminator.EmptyVariable;
    }
}
