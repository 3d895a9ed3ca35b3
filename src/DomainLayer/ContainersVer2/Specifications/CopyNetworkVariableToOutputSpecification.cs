/*
 * Decides whether a network variable should be copied to a controller output. It needs exactly one
 * external reference that writes it, and no internal reference that does anything but read. Two or
 * more external writers throw instead of returning false.
 */
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация для копирования сетевой переменной в выход контроллера
    /// </summary>
    public sealed class CopyNetworkVariableToOutputSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is NetworkVariableInfo))
                return false;

            var references = variableInfo.GetReferences().ToList();
            var outputReferences = references.Where(item => item.IsExternal() &&
                                                            item.ReferenceAction == ReferenceAction.Write)
                .ToList();
            if (outputReferences.Count > 1)
                throw new WritingExternalReferencesMoreOneException();
            var inputReferences = references.Where(item => item.IsInternal()).ToList();
            // For example, one external write with internal references {Read, Read} gives true.
            // The same with an internal Write gives false, and no external write gives false.
            var result = outputReferences.Count == 1
                ? inputReferences.Count == 0 || inputReferences.All(item => item.ReferenceAction == ReferenceAction.Read)
                : false;
            return result;
        }
    }
}
