/*
 * Variable kinds, numbered from None at 0 to EmptyVariable at 5.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    public enum VariableDiscriminator
    {
        None,
        RamVariable,
        NetworkVariable,
        RemoteVariable,
        ServiceVariable,
        EmptyVariable
    }
}
