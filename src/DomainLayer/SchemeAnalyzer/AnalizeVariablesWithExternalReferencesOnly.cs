/*
 * Analyzer link in a chain: when the specification accepts the variable, it wraps the variable in
 * an ElementThatContainsUnusedVariables, appends that element to the end of the program data and
 * yields it. It then hands the same variable to the next link, if there is one, and yields that
 * link's results. Being an iterator, it does nothing until it is enumerated.
 */
using System.Collections.Generic;
using System.Threading;
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    public sealed class AnalizeVariablesWithExternalReferencesOnly : IAnalizeVariableService
    {
        private readonly IAnalizeVariableService _next;
        private readonly ISpecification<BaseVariableInfo> _specification;

        public AnalizeVariablesWithExternalReferencesOnly(ISpecification<BaseVariableInfo> nonCompiledSpecification, IAnalizeVariableService next = null)
        {
            _specification = nonCompiledSpecification;
            _next = next;
        }

        public IEnumerable<IBuildingElement> Analize(BaseVariableInfo variableInfo, ProgramCode program, DataCompiler data, CancellationToken cancellationToken)
        {
            if (_specification.IsSatisfied(variableInfo))
            {
                // Cancellation is checked only on this branch, just before an element is added.
                cancellationToken.ThrowIfCancellationRequested();
                var element = new ElementThatContainsUnusedVariables(variableInfo);
                data.AddElementToProgramEnd(element);
                yield return element;
            }

            if (_next == null) yield break;

            foreach (var variable in _next?.Analize(variableInfo, program, data, cancellationToken)) yield return variable;
        }
    }
}
