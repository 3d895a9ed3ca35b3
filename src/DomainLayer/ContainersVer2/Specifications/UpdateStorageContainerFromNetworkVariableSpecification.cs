/*
 * Decides whether a network variable should update its storage container. It must have an internal
 * reference that writes it, and its mapped parameter must be editable or absent. The repository is
 * required at construction and is consulted only for internal references that write.
 */
using System;
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация выставляющая признаки ввода и вывода
    /// у входной сетевой переменной
    /// </summary>
    public sealed class UpdateStorageContainerFromNetworkVariableSpecification : ISpecification<BaseVariableInfo>
    {
        #region Fields

        private readonly IMappingParameterRepository _mappingParameterRepository;

        #endregion

        #region Constructors

        internal UpdateStorageContainerFromNetworkVariableSpecification(IMappingParameterRepository mappingParameterRepository)
        {
            // Rejecting null here means IsSatisfied can query the repository without a check.
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        }

        #endregion

        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is NetworkVariableInfo))
                return false;

            var internalReferences = variableInfo.GetReferences().Where(item => item.IsInternal());
            // The editability check does not depend on the reference but sits inside the lambda.
            // So the repository is queried once per writing internal reference until one passes,
            // and never when there are none.
            var result = internalReferences.Any(item => item.ReferenceAction == ReferenceAction.Write && IsParameterEditable(variableInfo.UniqueId));

            return result;
        }

        private bool IsParameterEditable(Guid variableUId)
        {
            var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
            // No mapped parameter counts as editable, the same rule as the network input
            // specification.
            return parameter == null || parameter.IsEditable;
        }
    }
}
