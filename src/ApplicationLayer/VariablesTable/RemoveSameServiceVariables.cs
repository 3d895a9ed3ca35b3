/*
 * Merges service variables that share one VariableDescriptor. In each group the first variable is
 * kept. Every other member first has its ICopyVariableReferenceTo references copied onto the kept
 * one, then is removed from the manager.
 */
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal sealed class RemoveSameServiceVariables
    {
        public void RemoveFromVariableTable(IVariableManager variableManager)
        {
            var duplicatedVariables = FindSameServiceVariables(variableManager.GetVariables());
            foreach (var (mainVariable,duplicateVariables) in duplicatedVariables)
            {
                foreach (var duplVariable in duplicateVariables)
                {
                    var serviceReferences = duplVariable.GetReferences().OfType<ICopyVariableReferenceTo>();
                    foreach (var serviceReference in serviceReferences)
                        serviceReference.CopyTo(mainVariable);
                    
                    variableManager.Remove(duplVariable);
                }
            }
        }

        /// <summary>
        /// GroupBy reads the whole list when enumeration starts, so removals in the caller's loop
        /// can't change the groups. Groups keep source order, so the kept variable is the first in
        /// GetVariables order. A group of one yields an empty duplicate list and changes nothing.
        /// </summary>
        private static IEnumerable<(BaseVariableInfo, IEnumerable<BaseVariableInfo>)> FindSameServiceVariables(IEnumerable<BaseVariableInfo> variableInfos)
        {
            foreach (var variabledescriptors in variableInfos.OfType<ServiceVariableInfo>().GroupBy(item => item.VariableDescriptor))
                yield return (variabledescriptors.ElementAt(0), variabledescriptors.Skip(1));
        }
    }
}
