/*
 * Flattens an analog input snapshot for storage. The nested ElementInputSnapshot is split into its
 * element part and its Index, the enum settings are stored as plain integers, and the numeric
 * sensor and filter values are copied unchanged. CreateElementSnapshot reverses this, nesting the
 * element and index again and turning the integers back into enums.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an analog input of the device with its sensor and filter settings. Discriminator 5 is written to the file and picks this type on load.
    /// </summary>
    public class ElementInputAnalogStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Holds the element part of the nested input snapshot; the index from that snapshot is
        /// kept separately in Index.
        /// </summary>
        public ElementStoreModel ElementModel { get; init; } = null!;

        public int Index { get; init; }

        public float FilterValue { get; init; }

        public float MinMeasuring { get; init; }

        public float MaxMeasuring { get; init; }

        public float Level0 { get; init; }

        public float Level1 { get; init; }

        public float ResistanceInput { get; init; }

        /// <summary>
        /// Integer form of the EnumTypeSensor value; InputType likewise holds a TypeInputEnum as an
        /// integer.
        /// </summary>
        public int SensorType { get; init; }

        public int DotValue { get; init; }

        public int ParameterIndex { get; init; }

        public int InputType { get; init; }

        public override int Discriminator => 5;

        internal static ElementInputAnalogStoreModel From(ElementInputAnalogSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementInputSnapshot.ElementSnapshot),
            Index = snapshot.ElementInputSnapshot.Index,
            FilterValue = snapshot.FilterValue,
            MinMeasuring = snapshot.MinMeasuring,
            MaxMeasuring = snapshot.MaxMeasuring,
            Level0 = snapshot.Level0,
            Level1 = snapshot.Level1,
            ResistanceInput = snapshot.ResistanceInput,
            SensorType = (int)snapshot.SensorType,
            DotValue = snapshot.DotValue,
            ParameterIndex = snapshot.ParameterIndex,
            InputType = (int)snapshot.InputType
        };

        /// <summary>
        /// Enum.ToObject does not check that a stored number is a defined member, so an unknown
        /// number loads as an undefined enum value instead of failing.
        /// </summary>
        public ElementInputAnalogSnapshot CreateElementSnapshot() => new(new ElementInputSnapshot(ElementModel.CreateElementSnapshot(), Index), FilterValue, MinMeasuring, MaxMeasuring, Level0, Level1, ResistanceInput,
            (EnumTypeSensor)Enum.ToObject(typeof(EnumTypeSensor), SensorType), DotValue, ParameterIndex, (TypeInputEnum)Enum.ToObject(typeof(TypeInputEnum), InputType));
    }
}
