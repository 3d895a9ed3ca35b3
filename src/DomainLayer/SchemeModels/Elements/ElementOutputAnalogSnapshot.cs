/*
 * Immutable snapshot of an analog output element built on an ElementOutputSnapshot. It holds the
 * parameter index, output type, discrete mode, PWM period and minimum impulse as unsigned 16-bit
 * values, and an execution order.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementOutputAnalogSnapshot
    {
        public ElementOutputSnapshot ElementOutputSnapshot { get; private set; }

        public int ParameterIndex { get; private set; }

        public TypeInputEnum OutputType { get; private set; }

        public ModeDiscreteOutput DiscreteModeType { get; private set; }

        public ushort PwmPeriod { get; private set; }

        public ushort PwmMinImpulse { get; private set; }

        /// <summary>
        /// This OrderExecution is stored separately from the one inside ElementOutputSnapshot; the
        /// constructor does not copy or compare the two.
        /// </summary>
        public int OrderExecution { get; private set; }

        public ElementOutputAnalogSnapshot(ElementOutputSnapshot elementSnapshot, int parameterIndex, TypeInputEnum outputType, ModeDiscreteOutput discreteModeType, ushort pwmPeriod, ushort pwmMinImpulse, int orderExecution)
        {
            ElementOutputSnapshot = elementSnapshot;
            ParameterIndex = parameterIndex;
            OutputType = outputType;
            DiscreteModeType = discreteModeType;
            PwmPeriod = pwmPeriod;
            PwmMinImpulse = pwmMinImpulse;
            OrderExecution = orderExecution;
        }
    }
}
