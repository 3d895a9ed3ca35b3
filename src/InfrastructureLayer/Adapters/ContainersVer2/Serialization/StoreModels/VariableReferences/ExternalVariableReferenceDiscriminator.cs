/*
 * External variable reference kinds, numbered from None at 0 to ReferenceFromMasterModbus at 2.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences
{
    public enum ExternalVariableReferenceDiscriminator
    {
        None,
        ReferenceFromContainer,
        ReferenceFromMasterModbus
    }
}
