/*
 * Selects retained plain variables to copy to a controller output. The variable must have at least
 * one external reference, and every external reference must only read it. Non-retained variables,
 * network variables and variables without external references yield false.
 */
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация для копирования сохраняемого информационного регистра в выход контроллера
    /// </summary>
    public sealed class CopyRetainVariableToOutputSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is VariableInfo) || !variableInfo.IsRetain)
                return false;

            var outputReferences = variableInfo.GetReferences().Where(item => item.IsExternal()).ToList();
            var result = outputReferences.Count > 0
                ? outputReferences.All(item => item.ReferenceAction == ReferenceAction.Read)
                : false;
            return result;
        }
    }
}
