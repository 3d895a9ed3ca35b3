/*
 * Links a parameter location in a container to a program variable; as a value object, two entries
 * are equal when both the location and the variable are equal by their own equality.
 */
using System.Collections.Generic;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class ParameterToVariableEntry : ValueObject<ParameterToVariableEntry>
    {
        public ParameterLocation ParameterLocation { get; }
        public BaseVariable Variable { get; }

        public ParameterToVariableEntry(ParameterLocation parameterLocation, BaseVariable variable)
        {
            ParameterLocation = parameterLocation;
            Variable = variable;
        }

        protected override IEnumerable<object?> GetEqualityAttributes()
        {
            yield return ParameterLocation;
            yield return Variable;
        }
    }
}
