/*
 * Weekly-clock block that adds a day mask to the clock element. The days live in
 * PropertyElementClockWeek as a ValuePropertyWeek; snapshots carry them as a Week value, and the
 * block's inputs append them as one uint after the base inputs. Restoring from a snapshot goes
 * through the private constructor and then through InitializeBySnapshot with the innermost element
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Недельные часы: выход включён в заданные дни недели с времени включения до времени выключения; времена задают
    /// только время суток.
    /// </summary>
    [Serializable]
    public sealed class ElementClockWeek : ElementClock
    {
        /// <summary>
        /// Дни недели.
        /// </summary>
        [Flags]
        public enum Week
        {
            /// <summary>
            /// Flag bits, one per day; a mask such as Monday | Friday equals 0x11 and selects those
            /// two days.
            /// </summary>
            Monday = 0x01,
            Tuesday = 0x02,
            Environment = 0x04,
            Thursday = 0x08,
            Friday = 0x10,
            Saturday = 0x20,
            Sunday = 0x40
        }

        public ElementClockWeek()
        {
        }

        /// <summary>
        /// Блок из библиотеки устройства: работает во все дни недели.
        /// </summary>
        public ElementClockWeek(string title, FB typeFB)
            : base(title, typeFB)
        {
            // All seven bits are set, which gives 0x7F, or 127, as the days input.
            property = new PropertyElementClockWeek(this, Week.Monday | Week.Tuesday | Week.Environment | Week.Thursday | Week.Friday | Week.Saturday | Week.Sunday);
        }

        private ElementClockWeek(ElementClockWeekSnapshot snapshot)
            : base(snapshot.ElementClockSnapshot, false)
        {
            property = new PropertyElementClockWeek(this, snapshot);
        }

        internal new ElementClockWeekSnapshot CreateSnapshot()
        {
            // The new modifier hides the base CreateSnapshot, so a caller holding the base type
            // gets only the base snapshot. Here the base snapshot is wrapped with the days cast
            // back to Week.
            return new ElementClockWeekSnapshot(base.CreateSnapshot(), (Week)((PropertyElementClockWeek)Property).Days.Value);
        }

        internal static ElementClockWeek FromSnapshot(ElementClockWeekSnapshot snapshot)
        {
            var element = new ElementClockWeek(snapshot);
            // InitializeBySnapshot runs after construction and receives the innermost element
            // snapshot.
            element.InitializeBySnapshot(snapshot.ElementClockSnapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        /// <summary>
        /// Входы блока: упакованные времена суток включения и выключения и дни недели.
        /// </summary>
        protected override IEnumerable<uint> GetInputs()
        {
            // The days are the last input; with every day set, this extra input is 127.
            return base.GetInputs().Concat(new[] { Convert.ToUInt32(((PropertyElementClockWeek)Property).Days.Value) });
        }

        /// <summary>
        /// Свойства недельных часов: времена суток и дни недели.
        /// </summary>
        [Serializable]
        public sealed class PropertyElementClockWeek : PropertyElementClock
        {
            private ValuePropertyWeek days;

            [MyCategory("String55")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [Editor(typeof(MaskWeekEditor), typeof(UITypeEditor))]
            public ValuePropertyWeek Days
            {
                get => days;
                set => days = value;
            }
            /// <summary>
            /// Returning false makes the property grid treat Days as never changed from its
            /// default, so it is not shown in bold and designer serialization skips it.
            /// </summary>
            private bool ShouldSerializeDays() => false;

            public PropertyElementClockWeek()
            {
            }

            internal PropertyElementClockWeek(Element element, Week week)
                : base(element, false)
            {
                days = new ValuePropertyWeek(week);
                // Only the time of day is compared.
                TimeOn.Mask = TimeOff.Mask = ValuePropertyClock.UseMask.second | ValuePropertyClock.UseMask.minute | ValuePropertyClock.UseMask.hour;
            }

            /// <summary>
            /// This constructor restores the times from the snapshot and does not apply the
            /// time-of-day mask that the other constructor sets.
            /// </summary>
            internal PropertyElementClockWeek(Element element, ElementClockWeekSnapshot snapshot)
                : base(element, snapshot.ElementClockSnapshot, false)
            {
                days = new ValuePropertyWeek(snapshot.Week);
            }

            public override object Clone()
            {
                var result = (PropertyElementClockWeek)base.Clone();
                // Days is cloned too, so the copy does not share a ValuePropertyWeek instance with
                // the original.
                result.days = (ValuePropertyWeek)days.Clone();
                return result;
            }
        }
    }
}
