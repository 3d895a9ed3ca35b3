/*
 * Stores a scheme element that reads a variable from an extension module: its element data, module
 * identity, serialized model data, variable info and an optional type extension. The type
 * extension is flattened into its name and its match list. CreateElementSnapshot rebuilds the
 * extension from these and combines it with the element and variable snapshots into a
 * ModuleInputElementSnapshot.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using Owen.General;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class ModuleInputElementStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; }
        public int InputVariableIndex { get; init; }
        public string ModuleName { get; init; }
        public string Company { get; init; }
        public Guid ExtensionModuleUId { get; init; }
        /// <summary>
        /// Null when the snapshot had no type extension. It is the only switch for rebuilding one,
        /// so an extension whose Name was null also comes back as null.
        /// </summary>
        public string VariableTypeExtensionName { get; init; }
        /// <summary>
        /// The list reference is taken over from the extension as it is, in both directions.
        /// </summary>
        public List<VariableTypeExtension.ValueToType> ValueToTypes { get; init; }
        public string ModelSerializedData { get; init; }
        public ModuleVariableInfoStoreModel VariableModel { get; init; }
        public override int Discriminator => 35;

        internal static ModuleInputElementStoreModel From(ModuleInputElementSnapshot snapshot) => new ModuleInputElementStoreModel() { 
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            InputVariableIndex = snapshot.InputVariableIndex,
            ModuleName = snapshot.ModuleName,
            Company = snapshot.Company,
            ModelSerializedData = snapshot.ModelSerializedData,
            ExtensionModuleUId = snapshot.ExtensionModuleUId,
            VariableTypeExtensionName = snapshot.TypeExtension?.Name,
            ValueToTypes = snapshot.TypeExtension?.Matches,
            VariableModel = ModuleVariableInfoStoreModel.From(snapshot.VariableInfoSnapshot)
        };

        public ModuleInputElementSnapshot CreateElementSnapshot() => new(
            ElementModel.CreateElementSnapshot(),
            InputVariableIndex,
            ModuleName,
            Company,
            ExtensionModuleUId,
            VariableTypeExtensionName is null ? null : new VariableTypeExtension() { Name = VariableTypeExtensionName, Matches = ValueToTypes },
            ModelSerializedData,
            VariableModel.CreateVariableSnapshot());
    }
}
