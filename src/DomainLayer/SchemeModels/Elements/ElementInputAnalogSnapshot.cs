/*
 * Immutable snapshot of an analog input element's settings, layered on an ElementInputSnapshot:
 * filter value, measuring range, two levels, input resistance, sensor type, dot value, parameter
 * index and input type. Every value is assigned once in the constructor and exposed through
 * properties with private setters.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementInputAnalogSnapshot
    {
        public ElementInputSnapshot ElementInputSnapshot { get; private set; }

        public int ParameterIndex { get; private set; }

        public TypeInputEnum InputType { get; private set; }

        public float FilterValue { get; private set; }

        public float MinMeasuring { get; private set; }

        public float MaxMeasuring { get; private set; }

        public float Level0 { get; private set; }

        public float Level1 { get; private set; }

        public float ResistanceInput { get; private set; }

        public EnumTypeSensor SensorType { get; private set; }

        public int DotValue { get; private set; }

        /// <summary>
        /// The constructor takes parameterIndex and inputType last, unlike the property order, so
        /// positional callers must follow this signature and not the property list.
        /// </summary>
        public ElementInputAnalogSnapshot(ElementInputSnapshot elementSnapshot, float filterValue, float minMeasuring,
            float maxMeasuring, float level0, float level1, float resistanceInput, EnumTypeSensor sensorType,
            int dotValue, int parameterIndex, TypeInputEnum inputType)
        {
            ElementInputSnapshot = elementSnapshot;
            FilterValue = filterValue;
            MinMeasuring = minMeasuring;
            MaxMeasuring = maxMeasuring;
            Level0 = level0;
            Level1 = level1;
            ResistanceInput = resistanceInput;
            SensorType = sensorType;
            DotValue = dotValue;
            ParameterIndex = parameterIndex;
            InputType = inputType;
        }
    }
}
