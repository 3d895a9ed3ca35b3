/*
 * Specification over BaseVariableInfo whose IsSatisfied throws NotSupportedException for every
 * entity, so it cannot select variables.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    using Owen.General;
    using Owen.ProgrammableRelay;

    public sealed class LinkFromLogicContainerAsSimpleSpecification: ISpecification<BaseVariableInfo>
	{
        public bool IsSatisfied(BaseVariableInfo entity) => throw new NotSupportedException();
		
	}
}
