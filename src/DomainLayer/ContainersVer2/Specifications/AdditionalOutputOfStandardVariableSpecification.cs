/*
 * Gives a plain variable the output flag only when it has at least one visualization reference and
 * every one of them only reads. A variable with no visualization references, or with one that
 * writes, gets false. Other reference kinds play no part.
 */
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация выставляющая признаки ввода и вывода
    /// у выходного информационного регистра
    /// </summary>
    public sealed class AdditionalOutputOfStandardVariableSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is VariableInfo))
                return false;

            var visualizationReferences = variableInfo.GetReferences().OfType<VariableReferenceFromVisualization>().ToList();
            if (visualizationReferences.Count > 0)
                return visualizationReferences.All(item => item.ReferenceAction == ReferenceAction.Read);
            return false;
        }
    }
}
