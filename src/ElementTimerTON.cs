/*
 * Turns the TP timer element into the FB.TimerOn block. InitializeElement swaps in that block type
 * and a PropertyElementTON. Its TimeImpulse and ScaleTime feed the time label on the shape, the
 * snapshot built by CreateSnapshot, the value handed to the builder under the Time name, and the
 * simulator's minimum cycle time. BuildToProgram gets the block's offset from the builder factory,
 * runs the simulator routine with the simulator cycle time, and posts the counter text update to
 * the UI synchronization context.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using Owen.ExternalInterfaces.TypeConverters;
using Compiling = Owen.Compiling;

namespace ProgramRelayFBD;

[Serializable]
public class ElementTimerTON : ElementTimerTP, IBuilderContract
{
    /// <summary>
    /// Property-grid settings for the TON block: the impulse time and the time unit it is shown in.
    /// </summary>
    [Serializable]
    internal class PropertyElementTON :
        PropertyElement
    {
        private ValuePropertyScale timeImpulse;
        private TimeScale scaleTime;

        [MyCategory(nameof(Properties.Resources.String55))]
        [MyDisplayName(nameof(Properties.Resources.String81))]
        [TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.EnumTypeStandartValuesConverter))]
        public TimeScale ScaleTime
        {
            get => scaleTime;
            // Setting the scale also calls SetScale on TimeImpulse, so timeImpulse must already
            // exist; the snapshot constructor creates it before assigning ScaleTime for this
            // reason.
            set
            {
                scaleTime = value;
                TimeImpulse.SetScale(value);
            }
        }

        /// <summary>
        /// Returning false tells component-model consumers such as the property grid that this
        /// value needs no serialization, so it is not marked as changed.
        /// </summary>
        private bool ShouldSerializeScaleTime()
        {
            return false;
        }

        [MyCategory(nameof(Properties.Resources.String55))]
        [MyDisplayName(nameof(Properties.Resources.String126))]
        [MyDescription(nameof(Properties.Resources.String127))]
        [TypeConverter(typeof(ValueTypeConverter))]
        [ExternalProperty(nameof(Owen.General.Aliases.PropertyNames.Time))]
        public ValuePropertyScale TimeImpulse
        {
            get => timeImpulse;
            set
            {
                timeImpulse = value;
            }
        }

        private bool ShouldSerializeTimeImpulse()
        {
            return false;
        }

        public PropertyElementTON() { }

        /// <summary>
        /// The (string)null cast picks the base overload that takes a string, because a bare null
        /// would also fit the snapshot overload. The impulse time starts at 0 with bounds 0 and
        /// 4147200.
        /// </summary>
        internal PropertyElementTON(Element element)
            : base(element, (string)null)
        {
            timeImpulse = new ValuePropertyScale(0f, 0f, 4147200f);
        }

        /// <summary>
        /// The impulse time is restored first, and the snapshot's scale is then applied through the
        /// ScaleTime setter, which rescales that value.
        /// </summary>
        internal PropertyElementTON(Element element, DomainLayer.SchemeModels.Elements.Timers.ElementTonSnapshot elementTonSnapshot)
            : base(element, elementTonSnapshot.ElementBlockSnapshot.ElementSnapshot)
        {
            timeImpulse = new ValuePropertyScale(elementTonSnapshot.ImpulseTime, 0f, 4147200f);
            ScaleTime = elementTonSnapshot.TimeScale;
        }

        /// <summary>
        /// Writes the scaled impulse time plus a unit label into the element's T text primitive. It
        /// runs only when the parent is an ElementTimerTON. A scale outside the four listed cases
        /// gets an empty label.
        /// </summary>
        private void UpdateValueT()
        {
            if (ParentElement is ElementTimerTON element)
            {
                float number = timeImpulse.GetValueScale();
                string lbl = string.Empty;

                switch (ScaleTime)
                {
                    case TimeScale.Sec:
                        lbl = Properties.Resources.String85;
                        break;
                    case TimeScale.Min:
                        lbl = Properties.Resources.String86;
                        break;
                    case TimeScale.Hour:
                        lbl = Properties.Resources.String87;
                        break;
                    case TimeScale.Day:
                        lbl = Properties.Resources.String88;
                        break;
                }

                var s = number.ToString(CultureInfo.CurrentCulture);

                // Strings longer than seven characters switch to one-decimal scientific form. For
                // example, 0.0001234 prints as "0.0001234" (9 characters) and is shown as 1.2E-04,
                // while 4147200 (7 characters) is shown unchanged.
                if (s.Length > 7)
                {
                    element.GetTimePrimitive().Text = string.Format(CultureInfo.CurrentCulture, "{0:#.#E+00}{1}", number, lbl);
                }
                else
                {
                    element.GetTimePrimitive().Text = s + lbl;
                }
            }
        }

        public override void OnPropertyChanged(IFormView mainForm)
        {
            // The label is refreshed before the base handler runs.
            UpdateValueT();
            base.OnPropertyChanged(mainForm);
        }

        public override object Clone()
        {
            // The copy takes its own ValuePropertyScale from timeImpulse.Clone() instead of
            // keeping the reference set by base.Clone().
            PropertyElementTON clone = base.Clone() as PropertyElementTON;
            clone.timeImpulse = timeImpulse.Clone() as ValuePropertyScale;
            clone.scaleTime = scaleTime;
            return clone;
        }

        protected override void OnDeserialized(StreamingContext context)
        {
            //Добавлено для совместимости MaxValue в старых версиях было 0xffffff+1
            timeImpulse.MaxValue = 4233600f;
            base.OnDeserialized(context);
        }
    }

    /// <summary>
    /// Both name lists are static: they are built once on first access from the resource string
    /// that also labels TimeImpulse, and then all TON elements share them. They replace the TP
    /// lists.
    /// </summary>
    [NonSerialized]
    private static List<string> listNameVariableFB;
    public override List<string> StoreVariableFbNames
    {
        get =>
            listNameVariableFB ??= new()
                                         {
                                             Properties.Resources.String126
                                         };
    }

    [NonSerialized]
    private static List<string> _loadVariableFbNames;
    public override List<string> LoadVariableFbNames
    {
        get =>
            _loadVariableFbNames ??= new()
                                         {
                                             Properties.Resources.String126
                                         };
    }

    public ElementTimerTON() { }

    /// <summary>
    /// The base constructor registers FB.TimerPuls; the TimerOn type and the TON property come only
    /// from InitializeElement.
    /// </summary>
    public ElementTimerTON(string title, ElementBaseDirector buildDirector) : base(title, buildDirector) { }

    protected ElementTimerTON(DomainLayer.SchemeModels.Elements.Timers.ElementTonSnapshot snapshot, ElementBaseDirector buildDirector) : base(
        snapshot.ElementBlockSnapshot,
        buildDirector) { }

    /// <summary>
    /// The snapshot holds the block snapshot, TimeImpulse.Value converted to float, and the current
    /// scale. The cast throws if property is not a PropertyElementTON.
    /// </summary>
    public DomainLayer.SchemeModels.Elements.Timers.ElementTonSnapshot CreateSnapshot()
    {
        var property = (PropertyElementTON)this.property;
        return new(CreateElementBlockSnapshot(), Convert.ToSingle(property.TimeImpulse.Value), property.ScaleTime);
    }

    internal static ElementTimerTON FromSnapshot(DomainLayer.SchemeModels.Elements.Timers.ElementTonSnapshot snapshot)
    {
        var element = new ElementTimerTON(snapshot, FunctionalBlocksDirector.From<ElementTimerTON>());
        element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
        // The property is assigned after InitializeBySnapshot, so the element keeps the one built
        // from the snapshot's time and scale.
        element.property = new PropertyElementTON(element, snapshot);
        return element;
    }

    public override void InitializeElement()
    {
        descriptor = Properties.Resources.String128;
        typeFB = FB.TimerOn;
        property = new PropertyElementTON(this);
    }

    protected override void BuildToProgram(Owen.ProgrammableRelay.ProgramCode program, Owen.Compiling.ICompiler compiler,
        Owen.Compiling.ISynchronizationContext context)
    {
        // The builder returns the block's offset in the program, and the simulator routine below
        // works on that offset.
        int offset = (int)Compiling.BuilderFactory.Builders[TypeFB](program, this);

        uint cycleTime = 0;
        Action<uint> fill = null;

        // Only in simulator mode do cycleTime and the fill callback get values; fill reports
        // intermediate simulator points at that cycle time. Otherwise cycleTime stays 0 and fill
        // stays null.
        if (compiler.GetSimulatorModeEnabled())
        {
            cycleTime = compiler.GetSimulatorTime();
            fill = interval => compiler.AddIntermediateSimulatorPoint(interval, cycleTime);
        }

        var value = new Simulator.CallbackValue<uint>();
        Simulator.Methods.Blocks[TypeFB](program, offset, cycleTime, value, fill);

        // shapeCount exists only after CreateValueShapes. The posted lambda reads value.Argument
        // when the context runs it.
        if (shapeCount != null)
        {
            context.Post(() =>
            {
                var property = (this.Property as PropertyElementTON);

                // The integer value of ScaleTime indexes ScaleTimeCycle's values. The chosen
                // member's numeric value is the divisor, and its MyDescription text is the unit.
                // For example, with a member value of 1000 and an Argument of 5300, the text reads
                // "T = 5" and the unit, because integer division drops the remainder.
                var s = (ScaleTimeCycle)Enum.GetValues(typeof(ScaleTimeCycle)).GetValue((int)property.ScaleTime);
                var name = Enum.GetName(typeof(ScaleTimeCycle), s);
                MemberInfo memeber = typeof(ScaleTimeCycle).GetField(name);
                var descriptorAttribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(memeber, typeof(MyDescriptionAttribute));
                
                shapeCount.SetNewText($"T = {value.Argument / (uint)(int)s} {descriptorAttribute.Description}");
            });
        }

        string text = TypeFB.ToString() + Identificator.ToString();
    }

    internal override FunctionalBlockInstance CreateAlternateBlock(Owen.ProgrammableRelay.ProgramCode program, bool isShareData)
    {
        return TonBuilder.CreateAlternateBlock(program, isShareData, this);
    }

    /// <summary>
    /// This always reports compatibility with no error. The override is sealed, so subclasses
    /// cannot change it.
    /// </summary>
    public override sealed bool CheckCompatibility(Owen.ProgrammableRelay.DeviceDescription description, out string error)
    {
        error = null;
        return true;
    }

    /// <summary>
    /// The impulse time in milliseconds is reported as the smallest simulator cycle time this block
    /// needs.
    /// </summary>
    public override uint GetSimulatorMinCycleTime()
    {
        var p = (PropertyElementTON)property;
        return p.TimeImpulse.GetValueMs();
    }

    /// <summary>
    /// Only the Time name is answered, with the raw TimeImpulse value. Any other name throws
    /// NotSupportedException with a message from resources.
    /// </summary>
    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        if (nameProperty == nameof(Owen.General.Aliases.PropertyNames.Time))
        {
            return ((PropertyElementTON)Property).TimeImpulse.Value;
        }
        throw new NotSupportedException(string.Format(Properties.Resources.String473, nameProperty));
    }

    public int IdFB
    {
        get { return (int)TypeFB; }
    }

    /// <summary>
    /// Looks up the primitive named NAME_T; the cast fails if that child is not an
    /// AutoTextPrimitive.
    /// </summary>
    private AutoTextPrimitive GetTimePrimitive()
    {
        return (AutoTextPrimitive)Primitives.GetChildByName(NAME_T);
    }
}
