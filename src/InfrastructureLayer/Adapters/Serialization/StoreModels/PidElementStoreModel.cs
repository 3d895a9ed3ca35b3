/*
 * Maps a PID controller snapshot to its stored form and back. The block part goes through
 * ElementBlockStoreModel, the gain and power values are copied as floats, and the PidMode is
 * stored as an integer.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a PID controller with its coefficients, power limits and mode. Discriminator 30 is written to the file and picks this type on load.
    /// </summary>
    public class PidElementStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; } = null!;

        public float KpValue { get; init; }

        public float KiValue { get; init; }

        public float KdValue { get; init; }

        /// <summary>
        /// PowerValue, PowerMin and PowerMax are copied as they are; nothing here checks that the
        /// value lies between the limits.
        /// </summary>
        public float PowerValue { get; init; }

        public float PowerMin { get; init; }

        public float PowerMax { get; init; }

        public int Mode { get; init; }

        public override int Discriminator => 30;

        internal static PidElementStoreModel From(PidElementSnapshot snapshot) => new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            KpValue = snapshot.KpValue,
            KiValue = snapshot.KiValue,
            KdValue = snapshot.KdValue,
            PowerValue = snapshot.PowerValue,
            PowerMin = snapshot.PowerMin,
            PowerMax = snapshot.PowerMax,
            Mode = (int)snapshot.Mode
        };

        /// <summary>
        /// Enum.ToObject turns the stored Mode back into PidMode without checking it, so an unknown
        /// number gives an undefined mode.
        /// </summary>
        public PidElementSnapshot CreateElementSnapshot() => new(ElementBlockModel.CreateElementSnapshot(), KpValue, KiValue, KdValue, PowerValue, PowerMin, PowerMax, (PidMode)Enum.ToObject(typeof(PidMode), Mode));
    }
}
