namespace ProgramRelayFBD.DomainLayer
{
    using System.Collections.Generic;
    using System.Linq;
    using Owen.General;
    using Owen.ProgrammableRelay;

    /// <summary>
    /// Every input and every output of the device has its own variable index: none is negative and no two inputs
    /// (or two outputs) share one. The indexes are given when the device targets are loaded.
    /// </summary>
    internal sealed class InOutDescriptionVariableIndexSpecification : ISpecification<DeviceDescription>
    {
        public static ISpecification<DeviceDescription> Instance { get; } = new InOutDescriptionVariableIndexSpecification();

        private InOutDescriptionVariableIndexSpecification()
        {
        }

        public bool IsSatisfied(DeviceDescription description)
        {
            return HasOwnIndexes(description.InputDescriptions) && HasOwnIndexes(description.OutputDescriptions);
        }

        private static bool HasOwnIndexes(IEnumerable<IInputOutputDescription> descriptions)
        {
            var indexes = descriptions.Select(item => item.VariableIndex).ToList();

            return indexes.All(index => index >= 0) && indexes.Distinct().Count() == indexes.Count;
        }
    }
}
