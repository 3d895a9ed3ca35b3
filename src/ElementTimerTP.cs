/*
 * Defines the FB.TimerPuls block element. PropertyElementTP holds an impulse time with a display
 * scale; editing it rewrites the time label found by NAME_T. The same value feeds the snapshot,
 * the builder value for Time, and the simulator's minimum cycle time. During simulation,
 * CreateValueShapes adds a hidden counter shape under the block. SimulationOutput makes that shape
 * visible, and BuildToProgram posts its "T = ..." text to the UI synchronization context after
 * running the simulator routine. ElementTimerTON derives from this class and overrides its
 * property type, names and initialization.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using Nevron;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using Owen.ExternalInterfaces.TypeConverters;
using Compiling = Owen.Compiling;

namespace ProgramRelayFBD;

[Serializable]
public class ElementTimerTP : ElementBlock, IElementInitializator, IExclusiveElement, IBuilderContract, ICycleTimeArbiter
{
    /// <summary>
    /// The name by which GetTimePrimitive finds the time label. CreateNonSerializedObjects renames
    /// a primitive held in the obsolete textPrimitiveT field to this name.
    /// </summary>
    internal const string NAME_T = "textPrimitiveT";

    /// <summary>
    /// Property-grid settings for the TP block: the impulse time and the unit it is displayed in.
    /// </summary>
    [Serializable]
    internal class PropertyElementTP :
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
            // Assigning the scale also rescales timeImpulse, so the field must be set first. Both
            // constructors create it before ScaleTime is assigned.
            set
            {
                scaleTime = value;
                timeImpulse.SetScale(scaleTime);
            }
        }

        /// <summary>
        /// Returning false tells component-model consumers such as the property grid that this
        /// value needs no serialization.
        /// </summary>
        private bool ShouldSerializeScaleTime()
        {
            return false;
        }

        [MyCategory(nameof(Properties.Resources.String55))]
        [MyDisplayName(nameof(Properties.Resources.String133))]
        [MyDescription(nameof(Properties.Resources.String134))]
        [TypeConverter(typeof(ValueTypeConverter))]
        [ExternalProperty(nameof(Owen.General.Aliases.PropertyNames.Value))]
        public ValuePropertyScale TimeImpulse
        {
            get => timeImpulse;
            set { timeImpulse = value; }
        }

        private bool ShouldSerializeTimeImpulse()
        {
            return false;
        }

        public PropertyElementTP() { }

        /// <summary>
        /// The (string)null cast selects the base overload that takes a string over the snapshot
        /// one. The time starts at 0 with bounds 0 and 4233600.
        /// </summary>
        internal PropertyElementTP(Element element)
            : base(element, (string)null)
        {
            timeImpulse = new ValuePropertyScale(0f, 0f, 4233600f);
        }

        internal PropertyElementTP(Element element, DomainLayer.SchemeModels.Elements.Timers.ElementTpSnapshot elementTpSnapshot)
            : base(element, elementTpSnapshot.ElementBlockSnapshot.ElementSnapshot)
        {
            // The value is created before ScaleTime is set, because the setter calls SetScale on
            // it.
            timeImpulse = new ValuePropertyScale(elementTpSnapshot.ImpulseTime, 0f, 4233600f);
            ScaleTime = elementTpSnapshot.TimeScale;
        }

        /// <summary>
        /// Runs only when the parent is an ElementTimerTP. It writes the scaled time, formatted by
        /// NativeMethods.FormatFloat, plus a unit label into the NAME_T primitive. Any scale
        /// outside the four cases gets an empty label.
        /// </summary>
        private void UpdateValueT()
        {
            if (ParentElement is ElementTimerTP element)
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
                element.GetTimePrimitive().Text = NativeMethods.FormatFloat(number) + lbl;
            }
        }

        public override void OnPropertyChanged(IFormView mainForm)
        {
            // The time label is updated before the base handler runs.
            UpdateValueT();
            base.OnPropertyChanged(mainForm);
        }

        public override object Clone()
        {
            // The copy gets its own ValuePropertyScale from timeImpulse.Clone() rather than the
            // reference left by base.Clone().
            PropertyElementTP clone = base.Clone() as PropertyElementTP;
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
    /// Still serialized with the element; it is read only by CreateNonSerializedObjects, which
    /// renames its primitive to NAME_T.
    /// </summary>
    [Obsolete]
    protected NTextPrimitive textPrimitiveT;
    /// <summary>
    /// Not serialized and null until CreateValueShapes runs, which is why every user checks it for
    /// null.
    /// </summary>
    [NonSerialized]
    protected DomainLayer.Simulation.ShapeValue shapeCount;

    /// <summary>
    /// Static name lists, built once from the TimeImpulse resource label on first access and then
    /// shared by every TP element.
    /// </summary>
    [NonSerialized]
    private static List<string> _loadVariableFbNames;
    public override List<string> LoadVariableFbNames
    {
        get =>
            _loadVariableFbNames ??= new()
                                         {
                                             Properties.Resources.String133
                                         };
    }

    [NonSerialized]
    private static List<string> listNameVariableFB;
    public override List<string> StoreVariableFbNames
    {
        get =>
            listNameVariableFB ??= new()
                                         {
                                             Properties.Resources.String133
                                         };
    }

    public ElementTimerTP() { }

    /// <summary>
    /// Registers FB.TimerPuls and the group name; the descriptor and property are set later by
    /// InitializeElement.
    /// </summary>
    public ElementTimerTP(string title, ElementBaseDirector buildDirector) : base(title, buildDirector, new(0, 0), false, FB.TimerPuls)
    {
        groupName = Properties.Resources.String68;
    }

    protected ElementTimerTP(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot,
        buildDirector) { groupName = Properties.Resources.String68; }

    /// <summary>
    /// Restores in three steps: construct with the director, apply element-level data with
    /// InitializeBySnapshot, then replace property with one built from the snapshot's time and
    /// scale so that it is the one kept.
    /// </summary>
    internal static ElementTimerTP FromSnapshot(DomainLayer.SchemeModels.Elements.Timers.ElementTpSnapshot snapshot)
    {
        var element = new ElementTimerTP(snapshot.ElementBlockSnapshot, FunctionalBlocksDirector.From<ElementTimerTP>());
        element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
        element.property = new PropertyElementTP(element, snapshot);
        return element;
    }

    internal DomainLayer.SchemeModels.Elements.Timers.ElementTpSnapshot CreateSnapshot()
    {
        var property = (PropertyElementTP)this.property;
        // The cast throws if property is not a PropertyElementTP. The time value is converted to
        // float for the snapshot.
        return new(CreateElementBlockSnapshot(), Convert.ToSingle(property.TimeImpulse.Value), property.ScaleTime);
    }

    /// <summary>
    /// Virtual so that ElementTimerTON can install its own descriptor, block type and property.
    /// </summary>
    public virtual void InitializeElement()
    {
        descriptor = Properties.Resources.String135;
        property = new PropertyElementTP(this);
    }

    /// <summary>
    /// After the base objects are rebuilt, a legacy label primitive whose name differs from NAME_T
    /// is renamed so that GetTimePrimitive can find it.
    /// </summary>
    public override void CreateNonSerializedObjects()
    {
        base.CreateNonSerializedObjects();
        if (textPrimitiveT != null && !string.Equals(textPrimitiveT.Name, NAME_T, StringComparison.CurrentCulture))
        {
            textPrimitiveT.Name = NAME_T;
        }
    }

    /// <summary>
    /// After the base insertion finishes, the first IFormView among the main view's parents is used
    /// to fire OnPropertyChanged, which draws the initial time label. Without a drawing or a view,
    /// nothing is refreshed.
    /// </summary>
    public override async Task OnInsertedElement(DomainLayer.SchemeModels.Elements.IInitializeElementService initializeElementService)
    {
        await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();
        var view = this.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
        if (view != null)
        {
            this.Property.OnPropertyChanged(view);
        }
    }

    /// <summary>
    /// Adds a counter shape 4 units high directly below the main primitive, with the same X and
    /// width, and a transparent fill with centered text.
    /// </summary>
    internal override void CreateValueShapes(NNodeList shapes, DomainLayer.Simulation.FormatValue formatValue, INServiceProvider serviceProvider)
    {
        base.CreateValueShapes(shapes, formatValue, serviceProvider);

        var mainPrimitiveWidth = GetMainPrimitiveWidth();
        var rectangle = new NRectangleF(
            mainPrimitiveWidth.X,
            mainPrimitiveWidth.Bottom,
            mainPrimitiveWidth.Width,
            4.0f);

        shapeCount = CreatePinShape(rectangle, Color.OrangeRed, VariableType.UnsignedInteger, formatValue, serviceProvider);

        shapeCount.Style.FillStyle = new NColorFillStyle(Color.Transparent);
        shapeCount.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Center;
        shapeCount.AlignmentValue = HorizontalAlignment.Left;

        // The shape stays hidden until SimulationOutput posts it visible.
        shapeCount.Visible = false;

        shapes.Add(shapeCount);
    }

    public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Visibility is posted to the UI context before the base output runs.
        if (shapeCount != null)
        {
            context.Post(() => { shapeCount.Visible = true; });
        }

        base.SimulationOutput(program, compiler, context);
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // The builder's returned offset locates this block in the program for the simulator
        // routine.
        int offset = (int)Compiling.BuilderFactory.Builders[typeFB](program, this);

        uint cycleTime = 0;
        Action<uint> fill = null;

        // Only in simulator mode are the cycle time and the fill callback supplied; fill records
        // intermediate simulator points at that cycle time. Otherwise they stay 0 and null.
        if (compiler.GetSimulatorModeEnabled())
        {
            cycleTime = compiler.GetSimulatorTime();
            fill = interval => compiler.AddIntermediateSimulatorPoint(interval, cycleTime);
        }

        var value = new Simulator.CallbackValue<uint>();
        Simulator.Methods.Blocks[TypeFB](program, offset, cycleTime, value, fill);

        // The text update runs later on the synchronization context and reads value.Argument at
        // that time.
        if (shapeCount != null)
        {
            context.Post(() =>
            {
                var property = (PropertyElementTP)this.Property;

                // The integer value of ScaleTime indexes ScaleTimeCycle's values. The chosen
                // member's numeric value divides value.Argument, and its MyDescription text is the
                // unit. For example, a member value of 60 and an Argument of 150 give "T = 2",
                // because integer division truncates.
                var s = (ScaleTimeCycle)Enum.GetValues(typeof(ScaleTimeCycle)).GetValue((int)property.ScaleTime);
                var name = Enum.GetName(typeof(ScaleTimeCycle), s);
                MemberInfo memeber = typeof(ScaleTimeCycle).GetField(name);
                var descriptorAttribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(memeber, typeof(MyDescriptionAttribute));


                shapeCount.SetNewText($"T = {value.Argument / (uint)(int)s} {descriptorAttribute.Description}");
            });
        }

        string text = TypeFB.ToString() + Identificator.ToString();
    }

    internal override FunctionalBlockInstance CreateAlternateBlock(ProgramCode program, bool isShareData)
    {
        return TpBuilder.CreateAlternateBlock(program, isShareData, this);
    }

    /// <summary>
    /// This always reports compatibility with a null error. It is virtual, and ElementTimerTON
    /// overrides it.
    /// </summary>
    public virtual bool CheckCompatibility(Owen.ProgrammableRelay.DeviceDescription description, out string error)
    {
        error = null;
        return true;
    }

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        // Only the Time name returns the raw TimeImpulse value; any other name throws
        // NotSupportedException with a resource message.
        if (nameProperty == nameof(Owen.General.Aliases.PropertyNames.Time))
        {
            return ((PropertyElementTP)Property).TimeImpulse.Value;
        }
        throw new NotSupportedException(string.Format(Properties.Resources.String473, nameProperty));
    }

    public int IdFB
    {
        get { return (int)TypeFB; }
    }

    /// <summary>
    /// The impulse time in milliseconds is reported as the block's minimum simulator cycle time.
    /// </summary>
    public virtual uint GetSimulatorMinCycleTime()
    {
        var p = (PropertyElementTP)property;
        return p.TimeImpulse.GetValueMs();
    }

    /// <summary>
    /// Finds the child primitive named NAME_T; the cast fails if that child is not an
    /// AutoTextPrimitive.
    /// </summary>
    private AutoTextPrimitive GetTimePrimitive()
    {
        return (AutoTextPrimitive)Primitives.GetChildByName(NAME_T);
    }
}
