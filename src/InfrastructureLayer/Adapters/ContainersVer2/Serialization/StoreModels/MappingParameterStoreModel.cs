/*
 * Persists one mapping parameter as plain properties, with its two enums kept as ints and its
 * bounds as untyped objects. From copies a MappingParameterSnapshot and casts VariableType and
 * MappingType to int. CreateMappingParameterSnapshot turns the ints back into enum values and
 * converts each non-null bound to the variable's type through VariableValueConverter.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels
{
    public class MappingParameterStoreModel
    {
        public Guid UniqueId { get; init; }
        
        public string Name { get; init; }
        
        /// <summary>
        /// Typed as object because the bound's type depends on VariableType; it is stored as is and
        /// converted back on load.
        /// </summary>
        public object MinValue { get; init; }
        
        public object MaxValue { get; init; }
        
        public bool IsVisible { get; init; }
        
        public bool IsEditable { get; init; }
        
        public bool IsArchivable { get; init; }
        
        public int MappingType { get; init; }
        
        public int VariableType { get; init; }
        
        public Guid VariableInfoUniqueId { get; init; }
        
        public string Path { get; init; }
        
        /// <summary>
        /// The list is assigned, not copied, in both directions, so the store model and the
        /// snapshot share one list instance.
        /// </summary>
        public List<string> EnumValues { get; init; }
        
        internal static MappingParameterStoreModel From(MappingParameterSnapshot snapshot)
            => new ()
            {
                UniqueId = snapshot.EntityUniqueId,
                Name = snapshot.Name,
                VariableType = (int)snapshot.VariableType,
                EnumValues = snapshot.EnumValues,
                IsArchivable = snapshot.IsArchivable,
                IsEditable = snapshot.IsEditable,
                IsVisible = snapshot.IsVisible,
                MappingType = (int)snapshot.MappingType,
                MaxValue = snapshot.MaxValue,
                MinValue = snapshot.MinValue,
                Path = snapshot.Path,
                VariableInfoUniqueId = snapshot.VariableInfoUniqueId,
            };

        public MappingParameterSnapshot CreateMappingParameterSnapshot()
        {
            // Enum.ToObject returns any int as an enum value without throwing, even one that names
            // no member. The result is computed once and reused for both bounds.
            var variableType = (VariableType)Enum.ToObject(typeof(VariableType), VariableType);
            // A null bound stays null; a non-null bound goes through
            // VariableValueConverter.Instance.ConvertTo with the restored variable type.
            return new MappingParameterSnapshot()
            {
                Name = Name,
                VariableType = variableType,
                EntityUniqueId = UniqueId,
                EnumValues = EnumValues,
                IsArchivable = IsArchivable,
                IsEditable = IsEditable,
                IsVisible = IsVisible,
                MappingType = (MappingTypeEnum)Enum.ToObject(typeof(MappingTypeEnum), MappingType),
                MaxValue = MaxValue == null ? null : VariableValueConverter.Instance.ConvertTo(MaxValue, variableType),
                MinValue = MinValue == null ? null : VariableValueConverter.Instance.ConvertTo(MinValue, variableType),
                Path = Path,
                VariableInfoUniqueId = VariableInfoUniqueId,
            };
        }
    }
}
