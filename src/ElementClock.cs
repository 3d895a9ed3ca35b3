using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.Factories;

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
            property = new PropertyElementClock(this, true);
        }

        protected ElementClock(ElementClockSnapshot snapshot, bool usingMask)
            : base(snapshot.ElementBlockSnapshot, FunctionalBlocksDirector.From<ElementClock>())
        {
            property = new PropertyElementClock(this, snapshot, usingMask);
        }

        internal ElementClockSnapshot CreateSnapshot()
        {
            var property = (PropertyElementClock)Property;
            return new ElementClockSnapshot(CreateElementBlockSnapshot(),
                (ValuePropertyClock)property.TimeOn.Clone(), (ValuePropertyClock)property.TimeOff.Clone());
        }

        internal static ElementClock FromSnapshot(ElementClockSnapshot snapshot)
        {
            var element = new ElementClock(snapshot, true);
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        /// <summary>
        /// Код блока: упакованные времена включения и выключения, затем сам блок. На стек кладётся состояние выхода в
        /// текущее время: при симуляции это время симулятора.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var property = (PropertyElementClock)Property;
            program.AddConstantBlockToCode(BitConverter.GetBytes(property.TimeOn.ConvertToInt32()));
            program.AddConstantBlockToCode(BitConverter.GetBytes(property.TimeOff.ConvertToInt32()));
            program.AddFunctionalBlockToCode(TypeFB);
            var isOn = IsOn(GetCurrentDateTime());
            program.Stack.PushValue(BitConverter.GetBytes(isOn ? 1 : 0), () => ToString());
        }

        /// <summary>
        /// Включён ли выход в заданное время.
        /// </summary>
        internal virtual bool IsOn(DateTime now)
        {
            var property = (PropertyElementClock)Property;
            var mask = property.TimeOn.Mask;
            var current = Pack(now, mask);
            var on = Pack(property.TimeOn.Date, mask);
            var off = Pack(property.TimeOff.Date, mask);
            return on <= off
                ? current >= on && current < off
                : current >= on || current < off;
        }

        /// <summary>
        /// Время в порядке значимости полей (месяц, день, час, минута, секунда); поля, снятые в маске, равны нулю.
        /// </summary>
        private static uint Pack(DateTime time, ValuePropertyClock.UseMask mask)
        {
            return new ValuePropertyClock(time, true) { Mask = mask }.ConvertToInt32() & 0x03FFFFFF;
        }

        private DateTime GetCurrentDateTime()
        {
            return Drawing?.GetMainView()?.GetServiceOfType(typeof(DrawingSimulationService)) is DrawingSimulationService { Enabled: true } simulation
                ? simulation.GetCurrentDateTime()
                : DateTime.Now;
        }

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
            private bool ShouldSerializeTimeOff() => false;

            public PropertyElementClock()
            {
            }

            internal PropertyElementClock(Element element, bool usingMask)
                : base(element)
            {
                var today = DateTime.Today;
                timeOn = new ValuePropertyClock(today, usingMask);
                timeOff = new ValuePropertyClock(today, usingMask);
            }

            internal PropertyElementClock(Element element, ElementClockSnapshot snapshot, bool usingMask)
                : base(element, snapshot.ElementBlockSnapshot.ElementSnapshot)
            {
                timeOn = (ValuePropertyClock)snapshot.TimeOn.Clone();
                timeOff = (ValuePropertyClock)snapshot.TimeOff.Clone();
                timeOn.UsingMask = usingMask;
                timeOff.UsingMask = usingMask;
            }

            /// <summary>
            /// Надписи блока показывают заданные времена.
            /// </summary>
            public override void OnPropertyChanged(IFormView mainForm)
            {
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
                var result = (PropertyElementClock)base.Clone();
                result.timeOn = (ValuePropertyClock)timeOn.Clone();
                result.timeOff = (ValuePropertyClock)timeOff.Clone();
                return result;
            }
        }
    }
}
