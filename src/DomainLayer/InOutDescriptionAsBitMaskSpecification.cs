/*
 * Decides whether an input/output description is handled as a bit mask.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using Owen.General;
    using Owen.ProgrammableRelay;

    internal sealed class InOutDescriptionAsBitMaskSpecification : ISpecification<IInputOutputDescription>
    {
        public static ISpecification<IInputOutputDescription> Instance { get; } = new InOutDescriptionAsBitMaskSpecification();

        private readonly DiscreteInputOutputVariableSpecification _discreteInputOutputOutVariableSpecification;

        private InOutDescriptionAsBitMaskSpecification()
        {
            _discreteInputOutputOutVariableSpecification = new DiscreteInputOutputVariableSpecification();
        }

        public bool IsSatisfied(IInputOutputDescription description)
        {
            // A set UsedBitMask value, true or false, is returned as it is; only when it is null
            // does the discrete variable specification decide.
            return description.UsedBitMask ?? _discreteInputOutputOutVariableSpecification.IsSatisfied(description);
        }
    }
}
