/*
 * Specification over BaseVariableInfo whose IsSatisfied throws NotSupportedException for every
 * entity, so it cannot filter any variable.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    using Owen.General;

    public sealed class LinkToLogicContainerAsSimpleWithParamSpecification : ISpecification<BaseVariableInfo>
	{
		#region Implementation of ISpecification<BaseVariableInfo>

        /// <inheritdoc />
        public bool IsSatisfied(BaseVariableInfo entity) => throw new NotSupportedException();

        #endregion
	}
}
