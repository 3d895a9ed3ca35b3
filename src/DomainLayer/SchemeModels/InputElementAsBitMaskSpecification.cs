/*
 * Decides whether an input dynamic element is treated as a bit mask, using the program to resolve
 * the element's variable type.
 */
using System.Collections.Generic;
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Elements.DynamicElements;

namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    internal sealed class InputElementAsBitMaskSpecification : ISpecification<BaseInputDynamicElement>
    {
        private readonly ProgramCode _program;

        public InputElementAsBitMaskSpecification(ProgramCode program)
        {
            _program = program;
        }

        public bool IsSatisfied(BaseInputDynamicElement entity)
        {
            // An explicit UsedBitMask value wins; only when it is null does the check fall back to
            // whether the variable is BOOL.
            return entity.UsedBitMask ?? GetVariableType(entity) == VariableType.BOOL;
        }

        private VariableType GetVariableType(IVariableDescriptorContainer container)
        {
            IEnumerable<BaseVariableInfo> variableDescriptors =
                container.GetVariableDescriptors().Cast<BaseVariableInfo>();

            // Single throws unless the element has exactly one descriptor; an unresolved variable
            // yields Empty, which never matches BOOL.
            return (variableDescriptors.Single().GetRealVariable(_program)?.Template.ValueType ?? VariableType.Empty);
        }
    }
}
