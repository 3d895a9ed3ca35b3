namespace ProgramRelayFBD.DomainLayer
{
    using Owen.General;
    using Owen.ProgrammableRelay;

    /// <summary>
    /// A discrete (digital) input or output: its variable holds one bit, so such pins can be packed into a bit mask.
    /// </summary>
    internal sealed class DiscreteInputOutputVariableSpecification : ISpecification<IInputOutputDescription>
    {
        public bool IsSatisfied(IInputOutputDescription description)
        {
            return description.PinType == InOutPinType.Digital;
        }
    }
}
