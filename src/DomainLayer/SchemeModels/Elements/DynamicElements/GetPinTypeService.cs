/*
 * Resolves a pin's VariableType from a parameter value: the dependency must hold exactly one match
 * whose Value equals it ignoring case (Single throws otherwise), and that match's ToType is parsed
 * case-insensitively as a VariableType name, with an unparsable name giving NotSupportedException.
 */
using System;
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements
{
    internal sealed class GetPinTypeService
    {
        public VariableType GetByParameterValue(string value, VariableTypeExtension dependencyOnParameter)
        {
            var match = dependencyOnParameter.Matches.Single(m => string.Equals(m.Value, value, StringComparison.InvariantCultureIgnoreCase));
            if (!Enum.TryParse(match.ToType, true, out VariableType pinType))
            {
                throw new NotSupportedException(string.Format(Resources.NotSupportedDynamicInputType, match.ToType));
            }
            return pinType;
        }
    }
}
