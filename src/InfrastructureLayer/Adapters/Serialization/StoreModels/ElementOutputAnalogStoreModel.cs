/*
 * Flattens an analog output snapshot for storage and rebuilds it. The nested ElementOutputSnapshot
 * is split into the element, its Index and its own execution order, and the mode and type enums
 * are kept as integers.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an analog output of the device with its mode and pulse settings. Discriminator 6 is written to the file and picks this type on load.
    /// </summary>
    public class ElementOutputAnalogStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public int Index { get; init; }

        /// <summary>
        /// Execution order of the nested output part. It is stored apart from OrderExecution, which
        /// comes from the analog output snapshot itself, and the two are never merged.
        /// </summary>
        public int OutputOrderExecution { get; init; }

        public int ParameterIndex { get; init; }

        public int OutputType { get; init; }

        public int DiscreteModeType { get; init; }

        /// <summary>
        /// The PWM settings are unsigned 16-bit values, 0 to 65535, copied without change in both
        /// directions.
        /// </summary>
        public ushort PwmPeriod { get; init; }

        public ushort PwmMinImpulse { get; init; }

        public int OrderExecution { get; init; }

        public override int Discriminator => 6;

        internal static ElementOutputAnalogStoreModel From(ElementOutputAnalogSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementOutputSnapshot.ElementSnapshot),
            Index = snapshot.ElementOutputSnapshot.Index,
            OutputOrderExecution = snapshot.ElementOutputSnapshot.OrderExecution,
            ParameterIndex = snapshot.ParameterIndex,
            OutputType = (int)snapshot.OutputType,
            DiscreteModeType = (int)snapshot.DiscreteModeType,
            PwmPeriod = snapshot.PwmPeriod,
            PwmMinImpulse = snapshot.PwmMinImpulse,
            OrderExecution = snapshot.OrderExecution
        };

        /// <summary>
        /// OutputType is read back as TypeInputEnum and DiscreteModeType as ModeDiscreteOutput.
        /// Numbers not defined in those enums are kept as they are rather than rejected.
        /// </summary>
        public ElementOutputAnalogSnapshot CreateElementSnapshot() => new(new ElementOutputSnapshot(ElementModel.CreateElementSnapshot(), Index, OutputOrderExecution), ParameterIndex,
            (TypeInputEnum)Enum.ToObject(typeof(TypeInputEnum), OutputType), (ModeDiscreteOutput)Enum.ToObject(typeof(ModeDiscreteOutput), DiscreteModeType),
            PwmPeriod, PwmMinImpulse, OrderExecution);
    }
}
