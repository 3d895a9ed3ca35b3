/*
 * One link in a chain of variable analyzers. For a variable it lazily yields the extra logic
 * elements from every registered generator service, then, if a next analyzer was given, everything
 * that analyzer yields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    public sealed class AnalizeVariablesWithReferences : IAnalizeVariableService
    {
        private readonly IAnalizeVariableService _next;
        private readonly List<IGenerateAdditionalLogicElementsService> _generateElementsServices;

        /// <summary>
        /// The generators are copied to a list once, so a lazy source is enumerated only here.
        /// Passing no next analyzer ends the chain at this link.
        /// </summary>
        public AnalizeVariablesWithReferences(IEnumerable<IGenerateAdditionalLogicElementsService> generateElementsServices, IAnalizeVariableService next = null)
        {
            _generateElementsServices = generateElementsServices.ToList();
            _next = next;
        }

        public IEnumerable<IBuildingElement> Analize(BaseVariableInfo variableInfo, ProgramCode program, DataCompiler data, CancellationToken cancellationToken)
        {
            // Since Analize is an iterator, this check runs on the first MoveNext rather than at
            // the call, and only once.
            cancellationToken.ThrowIfCancellationRequested();
            foreach (var item in GenerateAdditionalElements(variableInfo, data))
            {
                yield return item;
            }

            if (_next == null)
            {
                yield break;
            }
            foreach (var item in _next.Analize(variableInfo, program, data, cancellationToken))
            {
                yield return item;
            }
        }

        /// <summary>
        /// The output is flattened in generator registration order, each generator's elements kept
        /// together.
        /// </summary>
        private IEnumerable<IBuildingElement> GenerateAdditionalElements(BaseVariableInfo variable, DataCompiler data)
        {
            return _generateElementsServices
                .SelectMany(item =>
                {
                    return item.Generate(variable, data);
                });
        }
    }
}
