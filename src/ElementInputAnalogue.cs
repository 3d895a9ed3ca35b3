/*
 * Extends the input element for analog inputs, which can work in analog measuring mode or in a
 * discrete mode with logic thresholds. Each setting is held twice. The nested
 * PropertyInputAnalogue holds a typed value that the property grid edits, and a named device
 * Parameter holds the same value as a string, which GetConfigurationParameters returns. Every
 * property setter writes through to its Parameter, and UpdatePropertyValues copies all of them at
 * once after creation or loading. The input type is not stored in the property object; it is read
 * from the first port's line type, and changing it retypes both the port and the variable. Only
 * the parameters for the current mode are exported, and the grid likewise hides properties tagged
 * for another mode or sensor type.
 */
using System;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.ProgrammableRelay.Attributes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>Аналоговый входной элемент.</summary>
    [Serializable]
    public sealed class ElementInputAnalogue : ElementInput, IConfigurationParameters
    {
#nullable enable

        /// <summary>
        /// Device configuration parameters that all share one parameter index. Their Value strings
        /// mirror the typed values in the property object.
        /// </summary>
        private readonly Parameter f_tau; //Постоянная времени фильтра
        private readonly Parameter in_m; //Тип входа
        private readonly Parameter ain_l; // Нижняя граница измерения
        private readonly Parameter ain_h; // Верхняя граница измерения
        private readonly Parameter a_0l; // Порог логического 0
        private readonly Parameter a_1l; // Порог логической 1
        private readonly Parameter a_res; // Сопротивление токового входа
        private readonly Parameter in_t; // Тип датчика
        private readonly Parameter dot; // Выбор десятичной точки

        public ElementInputAnalogue(){}

        private ElementInputAnalogue(string title, string description, int indexInput, int parameterIndex,
            NPointF pointTopLeft, ElementBaseDirector buildDirector) : base(title, description, indexInput, pointTopLeft,
            buildDirector)
        {
            // Each parameter pairs a device code with its value type, the shared index and a
            // resource description. The same list is repeated in the snapshot constructor, so both
            // lists must be changed together.
            f_tau = new Parameter("F.tAu",
                typeof(float), parameterIndex, Resources.String277, false);
            in_m = new Parameter("in.m",
                typeof(TypeInputEnum), parameterIndex, Resources.String270, false);
            ain_l = new Parameter("ain.l",
                typeof(float), parameterIndex, Resources.String271, false);
            ain_h = new Parameter("ain.h",
                typeof(float), parameterIndex, Resources.String272, false);
            a_0l = new Parameter("A.0L",
                typeof(float), parameterIndex, Resources.String273, false);
            a_1l = new Parameter("A.1L",
                typeof(float), parameterIndex, Resources.String274, false);
            a_res = new Parameter("A.rES",
                typeof(float), parameterIndex, Resources.String329, false);
            in_t = new Parameter("in-t",
                typeof(EnumTypeSensor), parameterIndex, Resources.String308, false);
            dot = new Parameter("dot",
                typeof(byte), parameterIndex, Resources.String343, false);
        }

        /// <summary>
        /// Passes the descriptor's title and description to the main constructor, and the analog
        /// input index becomes the parameter index of every device parameter.
        /// </summary>
        private ElementInputAnalogue(InOutDescription inputDescription, int indexInput, int indexAnaloqueInput, NPointF pointTopLeft,
            ElementBaseDirector buildDirector) :
            this(inputDescription.Title, inputDescription.Description, indexInput, indexAnaloqueInput, pointTopLeft, buildDirector)
        {}

        /// <summary>Создает элемент по снимку и строителю.</summary>
        /// <param name="snapshot">Снимок элемента.</param>
        /// <param name="buildDirector">Строитель.</param>
        public ElementInputAnalogue(ElementInputAnalogSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementInputSnapshot, buildDirector)
        {
            defaultValue = 0;
            // The parameter index comes from the snapshot, which CreateSnapshot fills from
            // in_m.Index, so a loaded element keeps the parameter index it was saved with.
            var parameterIndex = snapshot.ParameterIndex;
            f_tau = new Parameter("F.tAu",
                typeof(float), parameterIndex, Resources.String277, false);
            in_m = new Parameter("in.m",
                typeof(TypeInputEnum), parameterIndex, Resources.String270, false);
            ain_l = new Parameter("ain.l",
                typeof(float), parameterIndex, Resources.String271, false);
            ain_h = new Parameter("ain.h",
                typeof(float), parameterIndex, Resources.String272, false);
            a_0l = new Parameter("A.0L",
                typeof(float), parameterIndex, Resources.String273, false);
            a_1l = new Parameter("A.1L",
                typeof(float), parameterIndex, Resources.String274, false);
            a_res = new Parameter("A.rES",
                typeof(float), parameterIndex, Resources.String329, false);
            in_t = new Parameter("in-t",
                typeof(EnumTypeSensor), parameterIndex, Resources.String308, false);
            dot = new Parameter("dot",
                typeof(byte), parameterIndex, Resources.String343, false);
        }

        /// <summary>Создает элемент по дескриптору входного сигнала.</summary>
        /// <param name="inputDescription">Дескриптор входного сигнала.</param>
        /// <param name="indexInput">Индекс входа.</param>
        /// <param name="indexAnaloqueInput">Параметр.</param> 
        /// <param name="pointTopLeft">Точка элемента.</param> 
        public static ElementInputAnalogue Create(InOutDescription inputDescription, int indexInput, int indexAnaloqueInput,
            NPointF pointTopLeft, ElementBaseDirector buildDirector)
        {
            var result = new ElementInputAnalogue(inputDescription, indexInput, indexAnaloqueInput, pointTopLeft, buildDirector) { defaultValue = 0 };
            var property = new PropertyInputAnalogue(result);
            // The variable type comes from the new property's InputType. That value is read from
            // the first port and falls back to analogue when there are no ports.
            result._variableInfo = result.CreateInputVariableInfo(PropertyInputAnalogue.GetVariableType(property.InputType));
            // Initialize runs before the property object is attached. UpdatePropertyValues then
            // copies every default value into the device parameters.
            result.Initialize();
            result.property = property;
            result.UpdatePropertyValues(property);
            return result;
        }

        /// <summary>Создает элемент по его снимку.</summary>
        /// <param name="snapshot">Снимок элемента.</param>
        internal static ElementInputAnalogue FromSnapshot(ElementInputAnalogSnapshot snapshot)
        {
            // On load, the variable type comes from the saved input type and is passed both to the
            // director and to the variable info.
            var variableType = PropertyInputAnalogue.GetVariableType(snapshot.InputType);
            var directorBuilder = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName,
                snapshot.ElementInputSnapshot.ElementSnapshot.FontSize, null, variableType);
            var result = new ElementInputAnalogue(snapshot, directorBuilder);
            // The property object takes its values and limits from the snapshot rather than from
            // the defaults.
            var propertyInput = new PropertyInputAnalogue(result, snapshot);

            result._variableInfo = result.CreateInputVariableInfo(variableType);
            result.InitializeBySnapshot(snapshot.ElementInputSnapshot.ElementSnapshot);
            result.property = propertyInput;
            // The device parameters are refreshed from the loaded values, so a reloaded element
            // exports what was saved.
            result.UpdatePropertyValues(propertyInput);
            return result;
        }

        /// <summary>Создает снимок элемента.</summary>
        internal ElementInputAnalogSnapshot CreateSnapshot()
        {
            // The cast relies on Property being the PropertyInputAnalogue assigned by Create or
            // FromSnapshot.
            var property = (PropertyInputAnalogue) Property;

            // Value properties are stored as floats through Convert.ToSingle, and the dot position
            // is stored as an int. The parameter index is taken from in_m, which shares it with
            // every other parameter.
            return new ElementInputAnalogSnapshot(
                new ElementInputSnapshot(
                CreateElementSnapshot(),
                indexInput),
                Convert.ToSingle(property.FilterValue.Value),
                Convert.ToSingle(property.MinimumMeasuring.Value),
                Convert.ToSingle(property.MaximumMeasuring.Value),
                Convert.ToSingle(property.Level0.Value),
                Convert.ToSingle(property.Level1.Value),
                Convert.ToSingle(property.ResistanceInput.Value),
                property.TypeSensor,
                Convert.ToInt32(property.DotValue.Value),
                in_m.Index,
                property.InputType);
        }

        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            var property = (PropertyInputAnalogue)Property;
            // Analog mode exports the filter, input type, range, resistance, sensor type and dot.
            // Discrete mode exports only the filter, the input type and the two logic thresholds.
            return property.InputType == TypeInputEnum.Analogue ?
                new [] { f_tau, in_m, ain_l, ain_h, a_res, in_t, dot } :
                new[] { f_tau, in_m, a_0l, a_1l };
        }

        public void ValidateParameters(IDeviceCommunication deviceCommunication) {}

        /// <summary>
        /// The variable info is keyed by the input index, not by the parameter index, and is named
        /// with the current title.
        /// </summary>
        private BaseVariableInfo CreateInputVariableInfo(VariableType variableType) => new InputVariableInfo(indexInput) { NameVariable = title, TypeVariable = variableType };

        /// <summary>
        /// Enums are written with format D, which gives their numeric code. Value properties are
        /// written through their own ToString.
        /// </summary>
        private void UpdatePropertyValues(PropertyInputAnalogue pr)
        {
            in_m.Value = pr.InputType.ToString("D");
            ain_l.Value = pr.MinimumMeasuring.ToString();
            ain_h.Value = pr.MaximumMeasuring.ToString();
            a_0l.Value = pr.Level0.ToString();
            a_1l.Value = pr.Level1.ToString();
            f_tau.Value = pr.FilterValue.ToString();
            a_res.Value = pr.ResistanceInput.ToString();
            in_t.Value = pr.TypeSensor.ToString("D");
            dot.Value = pr.DotValue.ToString();
        }

        protected override void OnDeserialized()
        {
            // Rebuilds the non-serialized variable info from the property's InputType, which in
            // turn reads the current ports.
            _variableInfo = CreateInputVariableInfo(PropertyInputAnalogue.GetVariableType(((PropertyInputAnalogue)Property).InputType));
        }

        /// <summary>Аналоговый входной элемент.</summary>
        [Serializable]
        public class PropertyInputAnalogue : PropertyElement
        {
#region Property Wrappers

            /// <summary>Тип входа.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String257))]
            [MyDescription(nameof(Resources.String270))]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            public TypeInputEnum InputType
            {
                get
                {
                    // The input type comes from the first port's line type. A discrete line means
                    // a discrete input, any other line means analogue, and with no ports the
                    // result is analogue.
                    if (element.Ports is not null && element.Ports.ChildrenCount(null) > 0) {
                        var portFirstInput = (PortConnection)element.Ports.GetChildAt(0);
                        return portFirstInput.TypeLine == VariableType.Discret ? TypeInputEnum.Discret : TypeInputEnum.Analogue; 
                    }
 
                    return TypeInputEnum.Analogue;
                }

                set
                {
                    var element = (ElementInputAnalogue)ParentElement;
                    // When the element has no port, the setter changes nothing.
                    if (element.Ports is not null && element.Ports.ChildrenCount(null) > 0)
                    {
                        var portInput = (PortConnection)element.Ports.GetChildAt(0);
                        // The type cannot be changed while the port has plugs attached. The user
                        // gets a warning and the old value stays.
                        if (portInput.Plugs is not null && portInput.Plugs.Count > 0)
                        {
                            MessageBoxEx.Show(Resources.String198, Resources.String160, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
                            return;
                        }
                        // Listeners are notified with the old type before the port, the variable
                        // and the in.m parameter are updated.
                        OnPropertyVariableTypeChanging(nameof(InputType), InputType);

                        var typeVariable = GetVariableType(value);
                        // The port line, the variable info and the device parameter are switched
                        // together so that all three agree on the type.
                        portInput.TypeLine = typeVariable;
                        element._variableInfo.TypeVariable = typeVariable;
                        element.in_m.Value = value.ToString("D");
                    }
                }
            }

            /// <summary>
            /// Under the component model's ShouldSerialize convention, returning false marks the
            /// value as not needing to be persisted. The same holds for every ShouldSerialize
            /// method below.
            /// </summary>
            private bool ShouldSerializeInputType() => false;

            /// <summary>Тип датчика.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String308))]
            [MyDescription(nameof(Resources.String336))]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            [ModeLead(TypeInputEnum.Analogue)]
            public EnumTypeSensor TypeSensor
            {
                get => typeSensor;
                set
                {
                    // The value is always stored locally. Only when the parent is an analog input
                    // is it also copied to in_t as a numeric code.
                    typeSensor = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.in_t.Value = value.ToString("D");
                }
            }

            private bool ShouldSerializeTypeSensor() => false;

            /// <summary>Минимально измеряемая величина.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String268))]
            [MyDescription(nameof(Resources.String271))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            public ValuePropertyEx MinimumMeasuring
            {
                get => minMeasuring;
                set
                {
                    // After the value is stored, the minimum becomes the lower bound of the
                    // maximum. For example, setting the minimum to 4 makes 4 the smallest allowed
                    // maximum.
                    minMeasuring = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.ain_l.Value = value.ToString();
                    maxMeasuring.MinValue = value.Value;
                }
            }

            private bool ShouldSerializeMinimumMeasuring() => false;

            /// <summary>Максимально измеряемая величина.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String269))]
            [MyDescription(nameof(Resources.String272))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            public ValuePropertyEx MaximumMeasuring
            {
                get => maxMeasuring;
                set
                {
                    // Mirrors the minimum: after the value is stored, the maximum becomes the
                    // upper bound of the minimum. For example, a maximum of 20 caps the minimum at
                    // 20.
                    maxMeasuring = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.ain_h.Value = value.ToString();
                    minMeasuring.MaxValue = value.Value;
                }
            }

            private bool ShouldSerializeMaximumMeasuring() => false;

            /// <summary>Уровень 0.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String275))]
            [MyDescription(nameof(Resources.String273))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Discret)]
            public ValuePropertyEx Level0
            {
                get => level0;
                set
                {
                    // The discrete-mode threshold is copied to A.0L as text. No ordering against
                    // Level1 is checked here.
                    level0 = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.a_0l.Value = value.ToString();
                }
            }

            private bool ShouldSerializeLevel0() => false;

            /// <summary>Уровень 1.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String276))]
            [MyDescription(nameof(Resources.String274))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Discret)]
            public ValuePropertyEx Level1
            {
                get => level1;
                set
                {
                    // The discrete-mode threshold is copied to A.1L as text. No ordering against
                    // Level0 is checked here.
                    level1 = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.a_1l.Value = value.ToString();
                }
            }

            private bool ShouldSerializeLevel1() => false;

            /// <summary>Постоянная времени фильтра.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String277))]
            [MyDescription(nameof(Resources.String337))]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx FilterValue
            {
                get => filterValue;
                set
                {
                    // The filter has no ModeLead attribute, so it is shown in both modes, which
                    // matches its place in both exported lists.
                    filterValue = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.f_tau.Value = value.ToString();
                }
            }

            private bool ShouldSerializeFilterValue() => false;

            /// <summary>Сопротивление токового входа.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String330))]
            [MyDescription(nameof(Resources.String329))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            [TypeSensor(EnumTypeSensor.Current)]
            [DeviceBrowsable(ContainersVersion = PRVersion.None)]
            public ValuePropertyEx ResistanceInput
            {
                get => resistanceInput;
                set
                {
                    // In the grid this property is shown only in analogue mode with a current
                    // sensor. It is still exported in every analogue configuration, whatever the
                    // sensor type.
                    resistanceInput = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.a_res.Value = value.ToString();
                }
            }

            private bool ShouldSerializeResistanceInput() => false;

            /// <summary>Выбор десятичной точки.</summary>
            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String343))]
            [MyDescription(nameof(Resources.String344))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            [TypeSensor(EnumTypeSensor.Current)]
            public ValuePropertyEx DotValue
            {
                get => dotValue;
                set
                {
                    // Has the same grid visibility as the resistance: it is shown only in analogue
                    // mode with a current sensor and is exported in every analogue configuration.
                    dotValue = value;
                    if (ParentElement is ElementInputAnalogue element)
                        element.dot.Value = value.ToString();
                }
            }

            private bool ShouldSerializeDotValue() => false;
#endregion

            /// <summary>Создает экземпляр класса PropertyInputAnalogue.</summary>
            public PropertyInputAnalogue(){}

            /// <summary>Создает экземпляр класса PropertyInputAnalogue.</summary>
            public PropertyInputAnalogue(ElementInputAnalogue element): base(element)
            {
                // Defaults are: minimum 0 (allowed up to 1), maximum 1 (allowed from 0),
                // thresholds 5 and 10, resistance 50 within 1 to 1000, dot 0 within 0 to 3, and a
                // current sensor.
                filterValue = new ValuePropertyEx(0f);
                minMeasuring = new ValuePropertyEx(0f, float.MinValue, 1f);
                maxMeasuring = new ValuePropertyEx(1f, 0f, float.MaxValue);
                level0 = new ValuePropertyEx(5.0f);
                level1 = new ValuePropertyEx(10.0f);
                resistanceInput = new ValuePropertyEx(50f, 1f, 1000f);
                dotValue = new ValuePropertyEx(0, 0, 3);
                typeSensor = EnumTypeSensor.Current;
            }

            internal PropertyInputAnalogue(ElementInputAnalogue element, ElementInputAnalogSnapshot elementSnapshot) : base(element, elementSnapshot.ElementInputSnapshot.ElementSnapshot)
            {
                filterValue = new ValuePropertyEx(elementSnapshot.FilterValue);
                // Each loaded bound is capped by the other loaded bound.
                minMeasuring = new ValuePropertyEx(elementSnapshot.MinMeasuring, float.MinValue, elementSnapshot.MaxMeasuring);
                maxMeasuring = new ValuePropertyEx(elementSnapshot.MaxMeasuring, elementSnapshot.MinMeasuring, float.MaxValue);
                level0 = new ValuePropertyEx(elementSnapshot.Level0);
                level1 = new ValuePropertyEx(elementSnapshot.Level1);
                // Resistance and dot keep their fixed limits of 1 to 1000 and 0 to 3, whatever the
                // saved data holds.
                resistanceInput = new ValuePropertyEx(elementSnapshot.ResistanceInput, 1f, 1000f);
                dotValue = new ValuePropertyEx(elementSnapshot.DotValue, 0,  3);
                typeSensor = elementSnapshot.SensorType;
            }


            internal sealed override bool IsBrowsableProperty(System.Reflection.PropertyInfo prInfo)
            {
                // A property is shown only when the base allows it and, where it carries these
                // tags, its ModeLead matches the current input type and its TypeSensor matches the
                // current sensor. For example, ResistanceInput needs analogue mode and a current
                // sensor.
                var modeLeadAtr = (ModeLeadAttribute) Attribute.GetCustomAttribute(prInfo, typeof(ModeLeadAttribute));
                var typeSensorAtr = (TypeSensorAttribute) Attribute.GetCustomAttribute(prInfo, typeof(TypeSensorAttribute));
                return base.IsBrowsableProperty(prInfo) &&
                       (modeLeadAtr == null || modeLeadAtr.TypeLead == InputType) &&
                       (typeSensorAtr == null || typeSensorAtr.TypeSensor == typeSensor);
            }

            /// <summary>
            /// Maps the input mode to a variable type: discrete maps to discrete, and every other
            /// mode maps to analog.
            /// </summary>
            internal static VariableType GetVariableType(TypeInputEnum inputModeType)
            {
                return inputModeType == TypeInputEnum.Discret ? VariableType.Discret : VariableType.Analog;
            }

            /// <summary>
            /// Backing values edited through the grid. The device parameters receive only string
            /// copies of them.
            /// </summary>
            private ValuePropertyEx minMeasuring;
            private ValuePropertyEx maxMeasuring;
            private ValuePropertyEx level0;
            private ValuePropertyEx level1;
            private ValuePropertyEx filterValue;
            private ValuePropertyEx resistanceInput;
            private EnumTypeSensor typeSensor;
            private  ValuePropertyEx dotValue;
        }
    }
}
