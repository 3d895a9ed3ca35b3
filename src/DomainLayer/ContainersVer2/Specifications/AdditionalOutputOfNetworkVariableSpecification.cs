/*
 * Decides whether a network variable gets the output flag. Every visualization reference must only
 * read it, with none also passing, and its mapped parameter must exist and be marked non-editable.
 * For a given repository answer, the result is exactly the negation of
 * AdditionalInputOfNetworkVariableSpecification's result for the same network variable.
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
    /// у выходной сетевой переменной
    /// </summary>
    public sealed class AdditionalOutputOfNetworkVariableSpecification : ISpecification<BaseVariableInfo>
    {
        #region Fields

        private readonly IMappingParameterRepository _mappingParameterRepository;

        #endregion

        #region Constructors

        public AdditionalOutputOfNetworkVariableSpecification(IMappingParameterRepository mappingParameterRepository)
        {
            _mappingParameterRepository = mappingParameterRepository;
        }

        #endregion

        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is NetworkVariableInfo))
                return false;

            var visualizationReferences = variableInfo.GetReferences().OfType<VariableReferenceFromVisualization>().ToList();
            // With visualization references, the repository is queried only when all of them read.
            // One Write reference returns false at once.
            var result = visualizationReferences.Count == 0
                ? IsParameterNonEditable(variableInfo.UniqueId)
                : visualizationReferences.All(item => item.ReferenceAction == ReferenceAction.Read) &&
                  IsParameterNonEditable(variableInfo.UniqueId);
            return result;
        }

        private bool IsParameterNonEditable(Guid variableUId)
        {
            var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
            // A missing parameter makes this false, so an unmapped network variable never gets the
            // output flag.
            return parameter != null && !parameter.IsEditable;
        }
    }
}
