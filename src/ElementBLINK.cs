/*
 * Implements a diagram block of type FB.BLINK with two time settings, TimeOn and TimeOff, each
 * with its own scale, held in the nested PropertyElementBLINK. The element is saved through
 * ElementBlinkSnapshot: CreateSnapshot reads the property's values and scales, and FromSnapshot
 * rebuilds the element and its property from them. When compiled, BuildToProgram registers the
 * block, runs its block method with two callback arguments, and posts the returned counts to two
 * value shapes that CreateValueShapes adds hidden and SimulationOutput makes visible.
 * GetValueToBuilder answers the builder's requests, and each property change rewrites the Th and
 * Tl text primitives with the scaled times.
 */
using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using System.Globalization;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Параметры блока BLINK.
    /// </summary>
    [Serializable]
    public sealed class ElementBLINK : ElementBlock, IBuilderContract, ICycleTimeArbiter
    {
        /// <summary>
        /// Names of the two text primitives that GetTextPrimitiveTh and GetTextPrimitiveTl look up
        /// in Primitives; CreateNonSerializedObjects gives the legacy primitive fields these names
        /// so the lookups find them.
        /// </summary>
        internal const string NAME_TH = "textPrimitiveTh";
        internal const string NAME_TL = "textPrimitiveTl";

        #region Fields

        /// <summary>
        /// Read only in CreateNonSerializedObjects, which sets their names; label text is otherwise
        /// reached through Primitives by name.
        /// </summary>
        [Obsolete]
        private AutoTextPrimitive textPrimitiveTh;
        [Obsolete]
        private AutoTextPrimitive textPrimitiveTl;

        /// <summary>
        /// Count labels shown under the block during simulation; they are not serialized, so they
        /// stay null until CreateValueShapes runs, which is why BuildToProgram and SimulationOutput
        /// check them for null.
        /// </summary>
        [NonSerialized]
        private ShapeValue _shapeCountLo;
        [NonSerialized]
        private ShapeValue _shapeCountHi;

        /// <summary>
        /// Static, so every BLINK instance shares one list, built lazily on first access and
        /// returned as the same instance on every call.
        /// </summary>
        [NonSerialized]
        static List<string> _loadVariableFbNames;
        [NonSerialized]
        private static List<string> listNameVariableFB;
        
        #endregion

        /// <summary>
        /// Two entries that use the same resource keys as the display names of TimeOn and TimeOff.
        /// </summary>
        public override List<string> StoreVariableFbNames
        {
            get
            {
                if (listNameVariableFB == null)
                {
                    listNameVariableFB = new List<string>
                    {
                        Properties.Resources.String78
                        ,Properties.Resources.String79
                    };
                }
                return listNameVariableFB;
            }
        }

        public override List<string> LoadVariableFbNames
        {
            get
            {
                if (_loadVariableFbNames == null)
                {
                    _loadVariableFbNames = new List<string>
                    {
                        Properties.Resources.String78
                        ,Properties.Resources.String79
                    };
                }
                return _loadVariableFbNames;
            }
        }

        #region Constructors

        public ElementBLINK()
        {
        }

        /// <summary>
        /// Конструктор вызывается при создании.
        /// </summary>
        /// <param name="title">Название компонента.</param>
        public ElementBLINK(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(0, 0), false, Owen.ProgrammableRelay.FB.BLINK)
        {
            descriptor = Properties.Resources.String89;
            groupName = Properties.Resources.String90;
            // A new element starts with both times at zero, within the range 0 to 4233600.
            property = new PropertyElementBLINK(this);
        }

        /// <summary>
        /// Unlike the public constructor, the property is built from the snapshot, so its values
        /// and scales come from the saved element.
        /// </summary>
        private ElementBLINK(ElementBlinkSnapshot snapshot, ElementBaseDirector buildDirector)
             : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
            groupName = Properties.Resources.String90;
            property = new PropertyElementBLINK(this, snapshot);
        }
        /// <summary>
        /// Hides the base CreateSnapshot; it stores TimeOn.Value and TimeOff.Value as float beside
        /// their scales, and the snapshot constructor of PropertyElementBLINK feeds these back in
        /// the same order.
        /// </summary>
        internal new ElementBlinkSnapshot CreateSnapshot()
        {
            var property = (PropertyElementBLINK)Property;
            return new ElementBlinkSnapshot(
                CreateElementBlockSnapshot(),
                Convert.ToSingle(property.TimeOn.Value),
                property.ScaleTimeOn,
                Convert.ToSingle(property.TimeOff.Value),
                property.ScaleTimeOff);
        }

        /// <summary>
        /// The private constructor already creates the snapshot-based property, so
        /// InitializeBySnapshot only has to restore the base element state.
        /// </summary>
        internal static ElementBLINK FromSnapshot(ElementBlinkSnapshot snapshot)
        {
            var element = new ElementBLINK(
                snapshot,
                (ElementBaseDirector)FunctionalBlocksDirector.From<ElementBLINK>());

            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        #endregion
        /// <summary>
        /// After base insertion finishes, the first IFormView among the main view's parents
        /// triggers OnPropertyChanged so the Th and Tl labels show the current times; with no
        /// drawing, view or form, the labels are not refreshed here.
        /// </summary>
        public override async Task OnInsertedElement(IInitializeElementService initializeElementService)
        {
            await TaskExtension.WithAggregatedExceptions(base.OnInsertedElement(initializeElementService));

            var form = Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
            if (form != null)
                ((PropertyBase) Property).OnPropertyChanged(form);
        }

        #region Override Methods

        /// <summary>
        /// Runs after the base recreates its non-serialized objects, and renames legacy primitives
        /// so name lookups by NAME_TH and NAME_TL succeed.
        /// </summary>
        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();

            if (textPrimitiveTh != null)
            {
                if (textPrimitiveTh.Name != NAME_TH)
                    textPrimitiveTh.Name = NAME_TH;
            }
            if (textPrimitiveTl != null)
            {
                if (textPrimitiveTl.Name != NAME_TL)
                    textPrimitiveTl.Name = NAME_TL;
            }
        }

        internal override void CreateValueShapes(NNodeList shapes, FormatValue formatValue, INServiceProvider serviceProvider)
        {
            base.CreateValueShapes(shapes, formatValue, serviceProvider);

            // The shapes take the main primitive's X and width, sit at the block's bottom edge and
            // are 4 units high; the second is moved down 3 units, so the two rectangles overlap by
            // 1.
            var rect = GetMainPrimitiveWidth();
            rect = new NRectangleF(rect.X, Bounds.Bottom, rect.Width, 4);
            _shapeCountLo = CreatePinShape(rect, Color.OrangeRed, VariableType.TCNT, formatValue, serviceProvider);
            rect.Translate(0, 3);
            _shapeCountHi = CreatePinShape(rect, Color.OrangeRed, VariableType.TCNT, formatValue, serviceProvider);
            // Both shapes are transparent, left-aligned and hidden until SimulationOutput shows
            // them.
            foreach (var shape in new ShapeValue[] { _shapeCountLo, _shapeCountHi })
            {
                shape.Style.FillStyle = new NColorFillStyle(Color.Transparent);
                shape.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Left;
                shape.AlignmentValue = System.Windows.Forms.HorizontalAlignment.Left;
                shape.Visible = false;
                shapes.Add(shape);
            }
        }

        public override void SimulationOutput(ProgramCode program, ICompiler compiler,
            Owen.Compiling.ISynchronizationContext context)
        {
            // The visibility change is posted to the synchronization context, so it runs on that
            // context and not inline; base output follows immediately.
            context.Post(() =>
            {
                if (_shapeCountLo != null)
                {
                    _shapeCountLo.Visible = true;
                }
                if (_shapeCountHi != null)
                {
                    _shapeCountHi.Visible = true;
                }
            });
            base.SimulationOutput(program, compiler, context);
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            // The builder returns the block's id in the program, which the block method call below
            // needs.
            int idFB = (int)BuilderFactory.Builders[TypeFB].Invoke(program, this);

            uint time = 0;
            Action<uint> actionToPost = null;
            // In simulator mode the current simulator time is captured once, and the callback adds
            // intermediate simulator points at the intervals the block reports; otherwise time is
            // 0 and the callback is null.
            if (compiler.GetSimulatorModeEnabled())
            {
                time = compiler.GetSimulatorTime();
                actionToPost = interval => compiler.AddIntermediateSimulatorPoint(interval, time);
            }

            var argLo = new CallbackValue<uint>();
            var argHi = new CallbackValue<uint>();
            Methods.Blocks[TypeFB].Invoke(program, idFB, time, argLo, argHi, actionToPost);

            // The posted lambda reads argLo and argHi when it runs, not when it is posted.
            if (_shapeCountLo != null && _shapeCountHi != null)
            {
                context.Post(() =>
                {
                    var prop = (PropertyElementBLINK)Property;
                    // Both labels use one unit: the smaller ordinal of the two scales selects the
                    // ScaleTimeCycle member at that position, for example ordinals 1 and 2 pick
                    // index 1. Each count is divided by that member's numeric value with uint
                    // division, which truncates, so 2500 / 1000 shows 2.
                    var scale = (ScaleTimeCycle)Enum.GetValues(typeof(ScaleTimeCycle)).GetValue(Math.Min((int)prop.ScaleTimeOn, (int)prop.ScaleTimeOff));
                    var scaleName = Enum.GetName(typeof(ScaleTimeCycle), scale);
                    var attribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(typeof(ScaleTimeCycle).GetField(scaleName), typeof(MyDescriptionAttribute));
                    _shapeCountLo.SetNewText($"Tl = {argLo.Argument / (uint)scale} {attribute.Description}");
                    _shapeCountHi.SetNewText($"Th = {argHi.Argument / (uint)scale} {attribute.Description}");
                });
            }
        }

        /// <summary>
        /// Unknown names throw NotSupportedException with the formatted resource message.
        /// </summary>
        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            switch (nameProperty)
            {
            case "TimeOn":
                return ((PropertyElementBLINK)Property).TimeOn.Value;
            case "TimeOff":
                return ((PropertyElementBLINK)Property).TimeOff.Value;
            // Both storage slots default to Timer; each linked store element switches the slot at
            // its property's IndexVariable to Variable, and an index outside 0 to 1 throws
            // IndexOutOfRangeException.
            case "Storages":
                var result = new StorageType[] { StorageType.Timer, StorageType.Timer };
                var elementsLink = GetLinkedElements().OfType<ElementStoreFB>().Select(el => el.Property);
                foreach (ElementLoadFB.PropertyElementLoadFB item in elementsLink.Select(prop => prop as ElementLoadFB.PropertyElementLoadFB))
                {
                    result[item.IndexVariable] = StorageType.Variable;
                }
                return result;

            default:
                throw new NotSupportedException(string.Format(Properties.Resources.String473, nameProperty));
            }
        }

        public int IdFB => (int)TypeFB;
        
        /// <summary>
        /// Takes the shorter of the two times in milliseconds, for example 500 ms on and 2000 ms
        /// off gives 500; a zero time gives 0.
        /// </summary>
        public uint GetSimulatorMinCycleTime()
        {
            var prop = (PropertyElementBLINK) this.Property;
            return Math.Min(prop.TimeOn.GetValueMs(), prop.TimeOff.GetValueMs());
        }

        /// <summary>
        /// Returns null if no child has that name or the child is not an AutoTextPrimitive;
        /// UpdateValueTh dereferences the result, so the primitive must exist.
        /// </summary>
        private AutoTextPrimitive GetTextPrimitiveTh() => this.Primitives.GetChildByName(NAME_TH) as AutoTextPrimitive;

        private AutoTextPrimitive GetTextPrimitiveTl() => this.Primitives.GetChildByName(NAME_TL) as AutoTextPrimitive;

        #endregion

        /// <summary>
        /// Property-grid object for the element; each time is a ValuePropertyScale whose scale is
        /// kept in step by the scale setters.
        /// </summary>
        [Serializable]
        public class PropertyElementBLINK : PropertyElement
        {
            #region Fields
            private ValuePropertyScale timeOn;
            private TimeScale scaleTimeOn;
            private ValuePropertyScale timeOff;
            private TimeScale scaleTimeOff;
            #endregion

            #region ТРЕВОГА!!! Истинное время импульсов

            /// <summary>
            /// Setting the scale also rescales TimeOn, so TimeOn must already exist; the
            /// parameterless constructor leaves it null.
            /// </summary>
            [MyCategory("String80")]
            [MyDisplayName("String81")]
            [TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.EnumTypeStandartValuesConverter))]
            
            public TimeScale ScaleTimeOn
            {
                get { return scaleTimeOn; }
                set
                {
                    scaleTimeOn = value;
                    TimeOn.SetScale(value);
                }
            }
            /// <summary>
            /// With ShouldSerialize returning false, ComponentModel reports the value as never
            /// changed, so the grid never shows it as modified and designer serialization skips it.
            /// </summary>
            private bool ShouldSerializeScaleTimeOn() { return false; }

            /// <summary>
            /// The external name matches the key that GetValueToBuilder handles.
            /// </summary>
            [MyCategory("String80")]
            [MyDisplayName("String78")]
            [MyDescription("String82")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ExternalProperty("TimeOn")]
            public ValuePropertyScale TimeOn
            {
                get { return this.timeOn; }
                set
                {
                    this.timeOn = value;
                }
            }
            private bool ShouldSerializeTimeOn() { return false; }

            [MyCategory("String83")]
            [MyDisplayName("String81")]
            [TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.EnumTypeStandartValuesConverter))]
            public TimeScale ScaleTimeOff
            {
                get => scaleTimeOff;
                set
                {
                    scaleTimeOff = value;
                    TimeOff.SetScale(value);
                }
            }
            private bool ShouldSerializeScaleTimeOff() { return false; }

            [MyCategory("String83")]
            [MyDisplayName("String79")]
            [MyDescription("String84")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ExternalProperty("TimeOff")]
            public ValuePropertyScale TimeOff
            {
                get { return this.timeOff; }
                set { this.timeOff = value; }
            }
            private bool ShouldSerializeTimeOff() { return false; }

            #endregion

            public PropertyElementBLINK()
            {
            }

            internal PropertyElementBLINK(Element element) : base(element)
            {
                // Initial value 0, lower bound 0, upper bound 4233600.
                timeOn = new ValuePropertyScale(0f, 0f, 4233600f /*70560 * 60*/);
                timeOff = new ValuePropertyScale(0f, 0f, 4233600f /*70560 * 60*/);
            }

            internal PropertyElementBLINK(Element element, ElementBlinkSnapshot elementBlinkSnapshot)
                : base(element, elementBlinkSnapshot.ElementBlockSnapshot.ElementSnapshot)
            {
                timeOn = 
                    new ValuePropertyScale(
                        elementBlinkSnapshot.TimeOn,
                        0f,
                        4233600f /*70560 * 60*/);

                timeOff = 
                    new ValuePropertyScale(
                        elementBlinkSnapshot.TimeOff,
                        0f,
                        4233600f /*70560 * 60*/);

                // Scales are assigned only after both values exist, because each scale setter
                // calls SetScale on its value.
                this.ScaleTimeOn = elementBlinkSnapshot.TimeOnScale;
                this.ScaleTimeOff = elementBlinkSnapshot.TimeOffScale;
            }

            #region Реализация интерфейса событий

            /// <summary>
            /// The label shows the scaled TimeOn plus a unit suffix for Sec, Min, Hour or Day; any
            /// other scale gets no suffix. A current-culture string longer than 7 characters
            /// switches to the "#.#E+00" format, so 12345.67 (8 characters) becomes "1.2E+04".
            /// </summary>
            void UpdateValueTh()
            {
                var element = ParentElement as ElementBLINK;
                if (element != null)
                {
                    float value = (float)TimeOn.GetValueScale();
                    string postfix = "";
                    switch (ScaleTimeOn)
                    {
                        case TimeScale.Sec:
                            postfix = Properties.Resources.String85;
                            break;
                        case TimeScale.Min:
                            postfix = Properties.Resources.String86;
                            break;
                        case TimeScale.Hour:
                            postfix = Properties.Resources.String87;
                            break;
                        case TimeScale.Day:
                            postfix = Properties.Resources.String88;
                            break;
                    }
                    string strValue = value.ToString(CultureInfo.CurrentCulture);
                    element.GetTextPrimitiveTh().Text = strValue.Length > 7
                        ? $"{value:#.#E+00}{postfix}" : (strValue + postfix);
                }
            }

            /// <summary>
            /// Same formatting as UpdateValueTh, applied to TimeOff and the Tl primitive.
            /// </summary>
            void UpdateValueTl()
            {
                var element = ParentElement as ElementBLINK;
                if (element != null)
                {
                    float value = (float)TimeOff.GetValueScale();
                    string postfix = "";
                    switch (ScaleTimeOff)
                    {
                        case TimeScale.Sec:
                            postfix = Properties.Resources.String85;
                            break;
                        case TimeScale.Min:
                            postfix = Properties.Resources.String86;
                            break;
                        case TimeScale.Hour:
                            postfix = Properties.Resources.String87;
                            break;
                        case TimeScale.Day:
                            postfix = Properties.Resources.String88;
                            break;
                    }
                    string strValue = value.ToString(CultureInfo.CurrentCulture);
                    element.GetTextPrimitiveTl().Text = strValue.Length > 7
                        ? $"{value:#.#E+00}{postfix}" : (strValue + postfix);
                }
            }

            /// <summary>
            /// Both labels are refreshed before the base handling runs.
            /// </summary>
            public override void OnPropertyChanged(IFormView mainForm)
            {
                UpdateValueTh();
                UpdateValueTl();
                base.OnPropertyChanged(mainForm);
            }

            /// <summary>
            /// The value objects are cloned so the copy's times change independently; scales are
            /// written to the fields directly, bypassing the setters and their SetScale calls.
            /// </summary>
            public override object Clone()
            {
                PropertyElementBLINK prop = base.Clone() as PropertyElementBLINK;
                prop.timeOff = timeOff.Clone() as ValuePropertyScale;
                prop.scaleTimeOff = scaleTimeOff;
                prop.timeOn = timeOn.Clone() as ValuePropertyScale;
                prop.scaleTimeOn = scaleTimeOn;
                return prop;
            }
            #endregion

            [Obsolete]
            protected override void OnDeserialized(StreamingContext context)
            {
                // After binary deserialization both loaded times get an upper bound of 4233600
                // before base handling runs.
                timeOn.MaxValue = 4233600f;
                timeOff.MaxValue = 4233600f;
                base.OnDeserialized(context);
            }
        }
    }
}
