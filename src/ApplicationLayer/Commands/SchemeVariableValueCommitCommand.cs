/*
 * Commits a value entered on the scheme into a variable's simulation value, resolving the variable
 * in the given ProgramCode through its descriptor. It then releases the frozen selection state of
 * the element the value came from; Cancel only releases that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    /// <summary> Команда подтверждения значения переменной для отображаемого параметра (Отладка/Симулятор). </summary>
    internal sealed class SchemeVariableValueCommitCommand : BaseVariableValueCommitCommand
    {
        private readonly byte[] _newValue;
        private readonly IVariableDescriptor _variableInfo;
        private readonly ISelectionStyleableElement _selectionStyleableElement;

        internal override IVariableDescriptor VariableInfo => _variableInfo;

        public SchemeVariableValueCommitCommand(
            IEnumerable<byte> newValue,
            IVariableDescriptor variableInfo,
            ISelectionStyleableElement selectionStyleableElement)
        {
            // ToArray snapshots the sequence at construction, so later changes to a lazy source do
            // not alter what Execute writes; a null newValue throws here.
            _newValue = newValue.ToArray();
            _variableInfo = variableInfo ?? throw new ArgumentNullException(nameof(variableInfo));
            _selectionStyleableElement = selectionStyleableElement;
        }

        public override void Execute(ProgramCode program)
        {
            var variable = _variableInfo.GetVariable(program);
            // A descriptor that does not resolve in this program throws instead of skipping, and
            // the element then stays frozen because DefreezeState is never reached.
            if (variable == null)
            {
                throw new InvalidOperationException(Properties.Resources.VariableNotFound);
            }
            variable.SetSimulationValue(_newValue);
            _selectionStyleableElement.DefreezeState();
        }

        public override void Cancel()
        {
            // Cancelling writes nothing and only releases the element, the same end state that a
            // successful Execute reaches.
            _selectionStyleableElement.DefreezeState();
        }
    }
}
