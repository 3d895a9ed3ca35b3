/*
 * Entity, identified by a Guid, describing how one variable is exposed: name, path, optional min
 * and max bounds, visibility, edit and archive flags, mapping type and enum labels. It can be
 * created new with a fresh Guid, rebuilt from a MappingParameterSnapshot, or duplicated under a
 * new Guid and name. CreateSnapshot gives the reverse of the snapshot constructor and also records
 * the owning variable's id. The mapping type must stay compatible with DataType. The MappingType
 * setter throws on a mismatch, while ChangeVariableTypeWithMappingTypeCorrection resets the
 * mapping instead.
 */
using System;
using System.Collections.Generic;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    public class MappingParameter : Entity<Guid>
    {
        private readonly Guid _uniqueId;
        private object _minValue;
        private object _maxValue;
        private MappingTypeEnum _mappingType;
        public string Path { get; set; }
        public string Name { get; set; }
        public object MinValue
        {
            get { return _minValue; }
            set
            {
                // Only null or a boxed primitive is accepted. For example, 5u or 1.5f pass, but
                // "5", 5m (decimal) or an enum value throw.
                if ((value != null) && !value.GetType().IsPrimitive) { throw new ArgumentException("value"); }

                _minValue = value;
            }
        }

        public object MaxValue
        {
            get { return _maxValue; }
            set
            {
                if ((value != null) && !value.GetType().IsPrimitive) { throw new ArgumentException("value"); }

                _maxValue = value;
            }
        }

        public bool IsVisible { get; set; } = true;

        public bool IsEditable { get; set; } = true;

        public bool IsArchivable { get; set; }

        /// <summary>
        /// Тип
        /// </summary>
        public MappingTypeEnum MappingType
        {
            get => _mappingType;
            set
            {
                // The check uses the current DataType, so DataType must be set before MappingType.
                // The snapshot constructor and AsDuplicate keep this order because the private
                // constructor sets DataType before their assignments run.
                if (!EnforceVariableAndMappingTypesInvariant(DataType, value)) { throw new InvalidOperationException(); }
                _mappingType = value;
            }
        }

        public VariableType DataType { get; private set; }

        public List<string> EnumValues { get; set; }

        /// <summary>
        /// Конструирует экземпляр с заданным уникалаьным идентификатором.
        /// </summary>
        /// <param name="uniqueId">Уникальный идентификатор.</param>
        /// <param name="name">Имя.</param>
        /// <param name="dataType">Тип данных.</param>
        /// <param name="minValue">Нижняя граница значения.</param>
        /// <param name="maxValue">Верхняя граница значения.</param>
        private MappingParameter(
            Guid uniqueId,
            string name,
            VariableType dataType,
            object minValue = null,
            object maxValue = null)
        {
            // An empty Guid is rejected, so a snapshot with a default EntityUniqueId cannot be
            // restored.
            if (uniqueId == default) { throw new ArgumentNullException("uniqueId"); }

            _uniqueId = uniqueId;
            Name = name;
            MinValue = minValue;
            MaxValue = maxValue;
            DataType = dataType;
        }

        internal MappingParameter(string name, VariableType dataType, object minValue = null, object maxValue = null)
            : this(Guid.NewGuid(), name, dataType, minValue, maxValue)
        {
        }

        internal MappingParameter(MappingParameterSnapshot snapshot)
            : this(snapshot.EntityUniqueId, snapshot.Name, snapshot.VariableType, snapshot.MinValue, snapshot.MaxValue)
        {
            IsVisible = snapshot.IsVisible;
            IsEditable = snapshot.IsEditable;
            IsArchivable = snapshot.IsArchivable;
            MappingType = snapshot.MappingType;
            Path = snapshot.Path;
            EnumValues = snapshot.EnumValues;
        }

        /// <summary>
        /// The copy gets a new identity and the given name. EnumValues is assigned by reference, so
        /// the original and the duplicate share one list.
        /// </summary>
        internal static MappingParameter AsDuplicate(MappingParameter other, string name)
        {
            return new MappingParameter(Guid.NewGuid(), name, other.DataType, other.MinValue, other.MaxValue)
            {
                IsVisible = other.IsVisible,
                IsEditable = other.IsEditable,
                IsArchivable = other.IsArchivable,
                MappingType = other.MappingType,
                Path = other.Path,
                EnumValues = other.EnumValues,
            };
        }

        /// <summary>
        /// variableInfoUId links the snapshot to its variable, which lets
        /// MappingParameterStoreModel remove all of a variable's snapshots at once.
        /// </summary>
        internal MappingParameterSnapshot CreateSnapshot(Guid variableInfoUId)
        {
            return new MappingParameterSnapshot()
            {
                EntityUniqueId = _uniqueId,
                Name = Name,
                MinValue = MinValue,
                MaxValue = MaxValue,
                IsVisible = IsVisible,
                IsEditable = IsEditable,
                IsArchivable = IsArchivable,
                MappingType = MappingType,
                VariableType = DataType,
                VariableInfoUniqueId = variableInfoUId,
                Path = Path,
                EnumValues = EnumValues,
            };
        }

        protected override Guid GetUniqueAttribute() => _uniqueId;


        internal object GetMinValueByDataType() => GetMinValueByDataType(DataType);

        /// <summary>
        /// Values are boxed, so callers receive object. FloatingPoint gives float.MinValue, the
        /// most negative finite float. Any type not listed throws NotSupportedException.
        /// </summary>
        internal static object GetMinValueByDataType(VariableType dataType)
        {
            return dataType switch
            {
                VariableType.UnsignedInteger => 0u,
                VariableType.UnsignedShortInteger => 0u,
                VariableType.FloatingPoint => float.MinValue,
                VariableType.Boolean => false,
                _ => throw new NotSupportedException()
            };
        }

        internal object GetMaxValueByDataType() => GetMaxValueByDataType(DataType);

        /// <summary>
        /// Same supported types as the minimum lookup. Other types throw NotSupportedException.
        /// </summary>
        internal static object GetMaxValueByDataType(VariableType dataType)
        {
            return dataType switch
            {
                VariableType.UnsignedInteger => 65535u,
                VariableType.UnsignedShortInteger => ushort.MaxValue,
                VariableType.FloatingPoint => float.MaxValue,
                VariableType.Boolean => true,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// The backing field is reset directly rather than through the setter, because the setter
        /// would test against the old DataType. For example, switching to FloatingPoint with any
        /// non-default mapping clears the mapping to default.
        /// </summary>
        internal void ChangeVariableTypeWithMappingTypeCorrection(VariableType dataType)
        {
            if (!EnforceVariableAndMappingTypesInvariant(dataType, MappingType))
            {
                _mappingType = default;
            }
            DataType = dataType;
        }

        /// <summary>
        /// The rule depends on the declared order of MappingTypeEnum. UnsignedInteger allows
        /// anything up to DecHighByte plus NotMapped; FloatingPoint allows only the default; every
        /// other type allows anything up to DecHighByte.
        /// </summary>
        static bool EnforceVariableAndMappingTypesInvariant(VariableType variableType, MappingTypeEnum mappingType)
        {
            return variableType switch
            {
                VariableType.UnsignedInteger => mappingType <= MappingTypeEnum.DecHighByte ||
                                                mappingType == MappingTypeEnum.NotMapped,
                VariableType.FloatingPoint => mappingType == default,
                _ => mappingType <= MappingTypeEnum.DecHighByte
            };
        }


    }
}
