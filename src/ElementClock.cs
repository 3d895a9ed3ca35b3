/*
 * A real-time clock block of the scheme, whose on and off times live in a nested property object
 * that the property grid edits. A new block starts both times at today's date; a snapshot carries
 * clones of the times and restores them with a chosen mask setting. On build, the two times are
 * packed as constants ahead of the block's code. Each property change rewrites the two time labels
 * on the block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.Factories;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Часы реального времени: выход включён с времени включения (Th) до времени выключения (Tl). Сравниваются только
    /// поля даты и времени, отмеченные в маске времени включения; время выключения раньше времени включения значит, что
    /// выход включён через полночь (конец месяца, года).
    /// </summary>
    [Serializable]
    public class ElementClock : ElementBlock
    {
        /// <summary>
        /// Имена надписей времени включения и выключения; такие же имена даёт построитель блока.
        /// </summary>
        internal const string NAME_TH = "textPrimitiveTh";
        internal const string NAME_TL = "textPrimitiveTl";

        public ElementClock()
        {
        }

        /// <summary>
        /// Блок из библиотеки устройства.
        /// </summary>
        public ElementClock(string title, FB typeFB)
            : base(title, FunctionalBlocksDirector.From<ElementClock>(), new NPointF(0, 0), false, typeFB)
        {
            // Mask use is switched on for both times of a library block.
            property = new PropertyElementClock(this, true);
        }

        /// <summary>
        /// The mask flag from the caller replaces whatever flag the saved times carried.
        /// </summary>
        protected ElementClock(ElementClockSnapshot snapshot, bool usingMask)
            : base(snapshot.ElementBlockSnapshot, FunctionalBlocksDirector.From<ElementClock>())
        {
            property = new PropertyElementClock(this, snapshot, usingMask);
        }

        internal ElementClockSnapshot CreateSnapshot()
        {
            var property = (PropertyElementClock)Property;
            // The snapshot gets clones of the times rather than the property's own fields,
            // matching the cloning done on restore.
            return new ElementClockSnapshot(CreateElementBlockSnapshot(),
                (ValuePropertyClock)property.TimeOn.Clone(), (ValuePropertyClock)property.TimeOff.Clone());
        }

        internal static ElementClock FromSnapshot(ElementClockSnapshot snapshot)
        {
            // Restored blocks always use the mask, whatever the snapshot held.
            var element = new ElementClock(snapshot, true);
            // Element-level state is applied only after the constructor has created the clock's
            // property.
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        /// <summary>
        /// Код блока: упакованные времена включения и выключения, затем сам блок. Симулятор выполняет каждый код, как
        /// его добавляют: на стеке остаётся состояние выхода в текущее время симулятора, и симулятор просит точку
        /// моделирования в момент следующего переключения.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // TimeOn goes first and TimeOff second, because that is the order GetInputs yields
            // them.
            foreach (var input in GetInputs())
            {
                // Each packed time becomes four bytes in machine byte order; on little-endian
                // hardware 0x01020304 gives 04 03 02 01.
                var value = BitConverter.GetBytes(input);
                program.AddConstantBlockToCode(value);
                // The constant runs in the simulator as soon as it is added, so the block below
                // finds both times on the stack.
                Methods.Blocks[FB.ConstantBlock](program, value);
            }
            program.AddFunctionalBlockToCode(TypeFB);
            // Outside simulator mode no callback is passed, so no intermediate simulation points
            // are asked for.
            Action<DateTime> actionToPost = null;
            if (compiler.GetSimulatorModeEnabled())
                actionToPost = compiler.AddIntermediateSimulatorPoint;
            Methods.Blocks[TypeFB](program, compiler.GetSimulatorCurrentDateTime(), actionToPost);
        }

        /// <summary>
        /// Входы блока: упакованные времена включения и выключения.
        /// </summary>
        protected virtual IEnumerable<uint> GetInputs()
        {
            var property = (PropertyElementClock)Property;
            return new[] { property.TimeOn.ConvertToInt32(), property.TimeOff.ConvertToInt32() };
        }

        /// <summary>
        /// Null when the child is missing or is not an AutoTextPrimitive; callers check for null.
        /// </summary>
        private AutoTextPrimitive GetTextPrimitive(string name) => Primitives.GetChildByName(name) as AutoTextPrimitive;

        /// <summary>
        /// Свойства часов: время включения и время выключения.
        /// </summary>
        [Serializable]
        public class PropertyElementClock : PropertyElement
        {
            private ValuePropertyClock timeOn;
            private ValuePropertyClock timeOff;

            [MyCategory("String55")]
            [MyDisplayName("String78")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [Editor(typeof(ClockEditor), typeof(UITypeEditor))]
            public ValuePropertyClock TimeOn
            {
                get => timeOn;
                set => timeOn = value;
            }
            /// <summary>
            /// By the System.ComponentModel ShouldSerialize convention, the grid treats TimeOn as
            /// never changed from its default.
            /// </summary>
            private bool ShouldSerializeTimeOn() => false;

            [MyCategory("String55")]
            [MyDisplayName("String79")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [Editor(typeof(ClockEditor), typeof(UITypeEditor))]
            public ValuePropertyClock TimeOff
            {
                get => timeOff;
                set => timeOff = value;
            }
            /// <summary>
            /// The same convention applies to TimeOff.
            /// </summary>
            private bool ShouldSerializeTimeOff() => false;

            /// <summary>
            /// Both times stay null until they are set.
            /// </summary>
            public PropertyElementClock()
            {
            }

            internal PropertyElementClock(Element element, bool usingMask)
                : base(element)
            {
                // Both times start at midnight of the current day, so they are equal until the
                // user edits them.
                var today = DateTime.Today;
                timeOn = new ValuePropertyClock(today, usingMask);
                timeOff = new ValuePropertyClock(today, usingMask);
            }

            /// <summary>
            /// The property starts from clones of the saved times, so later edits leave the
            /// snapshot as it was.
            /// </summary>
            internal PropertyElementClock(Element element, ElementClockSnapshot snapshot, bool usingMask)
                : base(element, snapshot.ElementBlockSnapshot.ElementSnapshot)
            {
                timeOn = (ValuePropertyClock)snapshot.TimeOn.Clone();
                timeOff = (ValuePropertyClock)snapshot.TimeOff.Clone();
                // This flag overrides the one cloned from the snapshot, for both times.
                timeOn.UsingMask = usingMask;
                timeOff.UsingMask = usingMask;
            }

            /// <summary>
            /// Надписи блока показывают заданные времена.
            /// </summary>
            public override void OnPropertyChanged(IFormView mainForm)
            {
                // Labels are rewritten only when the owner is a clock; the base handler runs in
                // every case.
                if (ParentElement is ElementClock element)
                {
                    var textOn = element.GetTextPrimitive(NAME_TH);
                    if (textOn != null)
                        textOn.Text = timeOn.ToString();
                    var textOff = element.GetTextPrimitive(NAME_TL);
                    if (textOff != null)
                        textOff.Text = timeOff.ToString();
                }
                base.OnPropertyChanged(mainForm);
            }

            public override object Clone()
            {
                // The base clone is completed with fresh clones of both times, so the copy and the
                // original never edit the same time objects.
                var result = (PropertyElementClock)base.Clone();
                result.timeOn = (ValuePropertyClock)timeOn.Clone();
                result.timeOff = (ValuePropertyClock)timeOff.Clone();
                return result;
            }
        }
    }
}
