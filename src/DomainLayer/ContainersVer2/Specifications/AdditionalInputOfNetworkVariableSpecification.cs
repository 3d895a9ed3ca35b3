/*
 * Decides whether a network variable gets the input flag. It does when any visualization reference
 * to it does something other than read, or when its mapped parameter is editable or has no
 * mapping. The repository given to the constructor is the only state. It is queried only when the
 * visualization references do not already settle the result.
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
    /// у входной сетевой переменно
    /// </summary>
    internal sealed class AdditionalInputOfNetworkVariableSpecification : ISpecification<BaseVariableInfo>
    {
        #region Fields

        private readonly IMappingParameterRepository _mappingParameterRepository;

        #endregion

        #region Constructors

        internal AdditionalInputOfNetworkVariableSpecification(IMappingParameterRepository mappingParameterRepository)
        {
            _mappingParameterRepository = mappingParameterRepository;
        }

        #endregion

        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is NetworkVariableInfo))
                return false;
            var visualizationReferences = variableInfo.GetReferences().OfType<VariableReferenceFromVisualization>().ToList();
            // Both branches reduce to "some visualization reference is not a pure read, or the
            // parameter is editable". With no references, Any would be false anyway, so only the
            // lookup decides.
            var result = visualizationReferences.Count == 0
                ? IsParameterEditable(variableInfo.UniqueId)
                : visualizationReferences.Any(item => item.ReferenceAction != ReferenceAction.Read) || IsParameterEditable(variableInfo.UniqueId);
            return result;
        }

        private bool IsParameterEditable(Guid variableUId)
        {
            var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
            // A variable with no mapped parameter counts as editable, so it is treated as an
            // input.
            return parameter == null || parameter.IsEditable;
        }
    }
}
