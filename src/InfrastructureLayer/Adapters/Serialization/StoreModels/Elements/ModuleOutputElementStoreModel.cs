/*
 * Stores a scheme element that writes a variable to an extension module and rebuilds a
 * ModuleOutputElementSnapshot from it. The stored data is the element data, output variable index,
 * module identity, serialized model data, execution order, bit-mask flag and variable info.
 * Element data and variable info convert through their own store models, and the remaining values
 * copy across unchanged.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{

    public class ModuleOutputElementStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; }
        public int OutputVariableIndex { get; init; }
        public string ModuleName { get; init; }
        public string Company { get; init; }
        public Guid ExtensionModuleUId { get; init; }
        public string ModelSerializedData { get; init; }
        public int ExecutionOrder { get; init; }
        /// <summary>
        /// Nullable, so the unset state survives alongside true and false.
        /// </summary>
        public bool? UsedBitMask { get; init; }
        public ModuleVariableInfoStoreModel VariableModel { get; init; }
        public override int Discriminator => 36;

        internal static ModuleOutputElementStoreModel From(ModuleOutputElementSnapshot snapshot) => new ModuleOutputElementStoreModel()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            ModuleName = snapshot.ModuleName,
            Company = snapshot.Company,
            ExtensionModuleUId = snapshot.ExtensionModuleUId,
            OutputVariableIndex = snapshot.OutputVariableIndex,
            ModelSerializedData = snapshot.ModelSerializedData,
            ExecutionOrder = snapshot.ExecutionOrder,
            UsedBitMask = snapshot.UsedBitMask,
            VariableModel = ModuleVariableInfoStoreModel.From(snapshot.VariableInfoSnapshot)
        };

        /// <summary>
        /// The arguments follow the snapshot constructor's order, in which OutputVariableIndex
        /// comes before the module name, not the order in which From assigns them.
        /// </summary>
        public ModuleOutputElementSnapshot CreateElementSnapshot() => new(
            ElementModel.CreateElementSnapshot(),
            OutputVariableIndex,
            ModuleName,
            Company,
            ExtensionModuleUId,
            ModelSerializedData,
            ExecutionOrder,
            UsedBitMask,
            VariableModel.CreateVariableSnapshot());
    }
}
