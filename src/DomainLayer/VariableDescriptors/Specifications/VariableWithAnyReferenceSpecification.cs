using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    using Owen.General;
    using Owen.ProgrammableRelay;

    /// <summary>
    /// Спецификация удовлетворяет любую переменную, которая содержит 
    /// хотя бы одну ссылку на переменную
    /// </summary>
    internal sealed class VariableWithAnyReferenceSpecification: 
        ISpecification<IVariableDescriptor>
    {
        /// <summary>
        /// Stateless, so one shared instance serves all callers.
        /// </summary>
        internal static ISpecification<IVariableDescriptor> Instance { get; }
            = new VariableWithAnyReferenceSpecification();

        private VariableWithAnyReferenceSpecification()
		{
		}

        /// <summary>
        /// Satisfied by any descriptor with at least one reference, whether internal or external.
        /// </summary>
        public bool IsSatisfied(IVariableDescriptor entity)
            => entity.GetReferences().Any();
    }
}
