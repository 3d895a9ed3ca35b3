/*
 * Common base for stored external variable references: it holds the bound variable's id, and each
 * subclass returns a constant Discriminator (1 for container references, 2 for master Modbus
 * ones).
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences
{
    public abstract class BaseExternalVariableReferenceStoreModel : IDiscriminator
    {
        public Guid BindingVariableUniqueId { get; init; }

        public abstract int Discriminator { get; }
    }
}
