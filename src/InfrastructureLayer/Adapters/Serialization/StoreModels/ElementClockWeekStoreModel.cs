using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a weekly clock block: the clock's model and the days of the week as the enum's number. Discriminator 28
    /// is written to the file and picks this type on load.
    /// </summary>
    public class ElementClockWeekStoreModel : BaseElementStoreModel
    {
        public ElementClockStoreModel ElementClockModel { get; init; } = null!;

        public int Week { get; init; }

        public override int Discriminator => 28;

        internal static ElementClockWeekStoreModel From(ElementClockWeekSnapshot snapshot) => new()
        {
            ElementClockModel = ElementClockStoreModel.From(snapshot.ElementClockSnapshot),
            Week = (int)snapshot.Week
        };

        public ElementClockWeekSnapshot CreateElementSnapshot() =>
            new(ElementClockModel.CreateElementSnapshot(), (ElementClockWeek.Week)Enum.ToObject(typeof(ElementClockWeek.Week), Week));
    }
}
