/*
 * Implements a timer block of type FB.TOF that derives from ElementTimerTP and keeps one time
 * setting, TimeImpulse, with its scale in the nested PropertyElementTOF. InitializeElement sets
 * the descriptor, block type and a default property, and FromSnapshot restores the element from
 * ElementTofSnapshot and then replaces its property with one built from the snapshot.
 * BuildToProgram registers the block, runs its block method with one callback argument, and posts
 * the scaled count to the inherited count shape. Property changes rewrite the inherited NAME_T
 * text primitive.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using Owen.General;
using Simulator;

namespace ProgramRelayFBD
{
    [Serializable]
    public sealed class ElementTimerTOF : ElementTimerTP, IBuilderContract
    {
        /// <summary>
        /// Static and built lazily, so all TOF instances share one single-entry list that uses the
        /// same resource as TimeImpulse's display name.
        /// </summary>
        [NonSerialized]
        private static List<string> listNameVariableFB;

        public override List<string> StoreVariableFbNames
        {
            get
            {
                if (listNameVariableFB == null)
                {
                    listNameVariableFB = new List<string> { Properties.Resources.String123 };
                }
                return listNameVariableFB;
            }
        }

        [NonSerialized]
        static List<string> _loadVariableFbNames;
        public override List<string> LoadVariableFbNames
        {
            get
            {
                if (_loadVariableFbNames == null)
                {
                    _loadVariableFbNames = new List<string> { Properties.Resources.String123 };
                }
                return _loadVariableFbNames;
            }
        }

        #region Constructors
        public ElementTimerTOF()
            : base()
        {
        }
        public ElementTimerTOF(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector)
        {
        }

        /// <summary>
        /// Only passes the block snapshot to the base; FromSnapshot sets the property afterwards.
        /// </summary>
        private ElementTimerTOF(
            ElementTofSnapshot snapshot,
            ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
        }

        /// <summary>
        /// Stores the raw TimeImpulse value as float with its scale; PropertyElementTOF's snapshot
        /// constructor reads them back.
        /// </summary>
        public ElementTofSnapshot CreateSnapshot()
        {
            var property = (PropertyElementTOF)Property;
            return new ElementTofSnapshot(
                CreateElementBlockSnapshot(),
                Convert.ToSingle(property.TimeImpulse.Value),
                property.ScaleTime);
        }

        internal static ElementTimerTOF FromSnapshot(ElementTofSnapshot snapshot)
        {
            var element = new ElementTimerTOF(
                snapshot,
                (ElementBaseDirector)FunctionalBlocksDirector.From<ElementTimerTOF>());

            // Whatever property exists after InitializeBySnapshot is replaced by one built from
            // the snapshot, so the saved time and scale win.
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            element.property = new PropertyElementTOF(element, snapshot);

            return element;
        }
        #endregion
        /// <summary>
        /// Overrides the base initialization without calling it: it sets the TOF descriptor and
        /// block type and a property with a zero time.
        /// </summary>
        public override void InitializeElement()
        {
            descriptor = Properties.Resources.String125;
            typeFB = Owen.ProgrammableRelay.FB.TOF;
            property = new PropertyElementTOF(this);
        }
        
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            int idFB = (int)BuilderFactory.Builders[TypeFB].Invoke(program, this);

            // Same simulator handling as other blocks: time captured once and intermediate points
            // added through the callback; outside simulator mode it uses 0 and null.
            uint time = 0;
            Action<uint> actionToPost = null;
            if (compiler.GetSimulatorModeEnabled())
            {
                time = compiler.GetSimulatorTime();
                actionToPost = interval => compiler.AddIntermediateSimulatorPoint(interval, time);
            }

            var arg = new CallbackValue<uint>();
            Methods.Blocks[TypeFB].Invoke(program, idFB, time, arg, actionToPost);
            // shapeCount is inherited and may be null; the posted lambda reads arg when it runs.
            if (shapeCount != null)
            {
                context.Post(() =>
                {
                    var prop = (PropertyElementTOF)Property;
                    // ScaleTime's ordinal selects the ScaleTimeCycle member at that position; the
                    // count is divided by its numeric value with truncating uint division, so 2500
                    // / 1000 shows 2.
                    var scale = (ScaleTimeCycle)Enum.GetValues(typeof(ScaleTimeCycle)).GetValue((int)prop.ScaleTime);
                    var scaleName = Enum.GetName(typeof(ScaleTimeCycle), scale);
                    var attribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(typeof(ScaleTimeCycle).GetField(scaleName), typeof(MyDescriptionAttribute));
                    shapeCount.SetNewText($"T = {arg.Argument / (uint)scale} {attribute.Description}");
                });
            }
        }

        internal override Owen.ProgrammableRelay.FunctionalBlockInstance CreateAlternateBlock(ProgramCode program, bool isShareData)
        {
            // TofBuilder builds the alternate block.
            return TofBuilder.CreateAlternateBlock(program, isShareData, this);
        }

        /// <summary>
        /// Reports every device as compatible, with a null error.
        /// </summary>
        public override bool CheckCompatibility(DeviceDescription description, out string error)
        {
            error = null;
            return true;
        }

        /// <summary>
        /// The impulse time in milliseconds; a zero time gives 0.
        /// </summary>
        public override uint GetSimulatorMinCycleTime()
        {
            return ((PropertyElementTOF)this.Property).TimeImpulse.GetValueMs();
        }

        /// <summary>
        /// Only "Time" is served, returning the raw value; any other name throws
        /// NotSupportedException.
        /// </summary>
        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            switch (nameProperty)
            {
            case "Time":
                return ((PropertyElementTOF)Property).TimeImpulse.Value;
            default:
                throw new NotSupportedException(string.Format(Properties.Resources.String473, nameProperty));
            }
        }

        public int IdFB => (int)TypeFB;

        /// <summary>
        /// Looks up the inherited NAME_T primitive; it returns null if that primitive is missing,
        /// and UpdateValueT dereferences the result without a check.
        /// </summary>
        private AutoTextPrimitive GetTimePrimitive() => this.Primitives.GetChildByName(NAME_T) as AutoTextPrimitive;

        [Serializable]
        internal class PropertyElementTOF : PropertyElement
        {
            #region Fields
            private ValuePropertyScale timeImpulse;
            private TimeScale scaleTime;
            #endregion

            #region Public Properties

            #region ScaleTime

            [MyCategory("String55")]
            [MyDisplayName("String81")]
            [TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.EnumTypeStandartValuesConverter))]
            public TimeScale ScaleTime
            {
                // Setting the scale also rescales TimeImpulse, so TimeImpulse must already exist.
                get { return scaleTime; }
                set
                {
                    scaleTime = value;
                    TimeImpulse.SetScale(value);
                }
            }

            #endregion

            /// <summary>
            /// Returning false makes ComponentModel report the value as never changed, so the grid
            /// shows no modification and designer serialization skips it.
            /// </summary>
            private bool ShouldSerializeScaleTime() { return false; }

            #region TimeImpulse

            [MyCategory("String55")]
            [MyDisplayName("String123")]
            [MyDescription("String124")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyScale TimeImpulse
            {
                get { return this.timeImpulse; }
                set
                {
                    this.timeImpulse = value;
                    
                }
            }

            #endregion
            
            private bool ShouldSerializeTimeImpulse() { return false; }

            #endregion
            
            public PropertyElementTOF()
                : base()
            {
            }

            internal PropertyElementTOF(Element element) : base(element)
            {
                // Initial value 0, lower bound 0, upper bound 4147200.
                timeImpulse = new ValuePropertyScale(0f, 0f, 4147200f);
            }

            internal PropertyElementTOF(Element element, ElementTofSnapshot elementTofSnapshot) : base(element, elementTofSnapshot.ElementBlockSnapshot.ElementSnapshot)
            {
                timeImpulse =
                    new ValuePropertyScale(
                        elementTofSnapshot.ImpulseTime,
                        0f,
                        4147200f);

                // The scale is applied after timeImpulse is built, because the setter calls
                // SetScale on it.
                this.ScaleTime = elementTofSnapshot.TimeScale;
            }

            #region Реализация интерфейса событий

            /// <summary>
            /// Formats the scaled impulse time with a Sec, Min, Hour or Day suffix; other scales
            /// get none. A current-culture string longer than 7 characters uses the "#.#E+00"
            /// format, so 12345.67 becomes "1.2E+04".
            /// </summary>
            void UpdateValueT()
            {
                var element = ParentElement as ElementTimerTOF;
                if (element != null)
                {
                    float value = (float)timeImpulse.GetValueScale();
                    string postfix = "";
                    switch (ScaleTime)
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
                    element.GetTimePrimitive().Text = strValue.Length > 7
                        ? $"{value:#.#E+00}{postfix}" : (strValue + postfix);
                }
            }

            public override void OnPropertyChanged(IFormView mainForm)
            {
                UpdateValueT();
                base.OnPropertyChanged(mainForm);
            }

            /// <summary>
            /// Clones the value object so the copy's time is independent; the scale is written to
            /// the field directly, bypassing the setter.
            /// </summary>
            public override object Clone()
            {
                PropertyElementTOF prop = base.Clone() as PropertyElementTOF;
                prop.timeImpulse = timeImpulse.Clone() as ValuePropertyScale;
                prop.scaleTime = scaleTime;
                return prop;
            }
            #endregion

            protected override void OnDeserialized(StreamingContext context)
            {
                // After binary deserialization the loaded time gets an upper bound of 4233600
                // before base handling runs.
                timeImpulse.MaxValue = 4233600f;
                base.OnDeserialized(context);
            }
        }
    }
}
