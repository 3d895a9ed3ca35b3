/*
 * Stores a module variable's index, data type and owning module id, and converts it to and from
 * ModuleVariableInfoSnapshot.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.Models;
using Owen.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{

    public class ModuleVariableInfoStoreModel
    {
        public Guid ExtensionModuleUId { get; init; }
        public int VariableIndex { get; init; }
        /// <summary>
        /// Holds the VariableType as its integer. CreateVariableSnapshot restores it with
        /// Enum.ToObject, which also accepts undefined numbers.
        /// </summary>
        public int DataType { get; init; }

        internal static ModuleVariableInfoStoreModel From(ModuleVariableInfoSnapshot snapshot) => new ModuleVariableInfoStoreModel()
        {
            VariableIndex = snapshot.VariableIndex,
            DataType = (int)snapshot.DataType,
            ExtensionModuleUId = snapshot.ExtensionModuleUId
        };
        public ModuleVariableInfoSnapshot CreateVariableSnapshot() => new(
            VariableIndex,
            (VariableType)Enum.ToObject(typeof(VariableType), DataType),
            ExtensionModuleUId);
    }
}
