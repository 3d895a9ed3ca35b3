/*
 * Stores a PID-with-valve snapshot by nesting a full PidElementStoreModel for the controller part
 * and adding the valve values. CreateElementSnapshot rebuilds the inner PID snapshot first and
 * then the outer one.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a PID controller driving a valve. Discriminator 31 is written to the file and picks this type on load.
    /// </summary>
    public class PidWithValveElementStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// The nested model keeps its own Discriminator of 30, while this outer type reports 31.
        /// </summary>
        public PidElementStoreModel PidElementModel { get; init; } = null!;

        public float PorogSpValue { get; init; }

        public float TsmValue { get; init; }

        public float TimpValue { get; init; }

        public float YluftValue { get; init; }

        public int OutputType { get; init; }

        public override int Discriminator => 31;

        internal static PidWithValveElementStoreModel From(PidWithValveElementSnapshot snapshot) => new()
        {
            PidElementModel = PidElementStoreModel.From(snapshot.PidElementSnapshot),
            PorogSpValue = snapshot.PorogSpValue,
            TsmValue = snapshot.TsmValue,
            TimpValue = snapshot.TimpValue,
            YluftValue = snapshot.YluftValue,
            OutputType = (int)snapshot.OutputType
        };

        /// <summary>
        /// OutputType is the Pid.OutputType enum, written with its full namespace here, and it
        /// comes back through Enum.ToObject without a range check.
        /// </summary>
        public PidWithValveElementSnapshot CreateElementSnapshot() => new(PidElementModel.CreateElementSnapshot(), PorogSpValue, TsmValue, TimpValue, YluftValue, (ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid.OutputType)Enum.ToObject(typeof(ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid.OutputType), OutputType));
    }
}
