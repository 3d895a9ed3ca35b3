/*
 * Applies a string value to a simulation variable inside whichever program it is executed with.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.DomainLayer.Simulation;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class UpdateVariableValueCommand : BaseVariableValueCommitCommand
    {
        private readonly BaseVariableInfo _variableInfo;
        private readonly string _newValue;

        public UpdateVariableValueCommand(BaseVariableInfo variableInfo, string newValue) : base()
        {
            _variableInfo = variableInfo ?? throw new ArgumentNullException(nameof(variableInfo));
            _newValue = newValue ?? throw new ArgumentNullException(nameof(newValue));
        }

        override internal IVariableDescriptor VariableInfo => _variableInfo;
        /// <summary>
        /// Resolves the real variable in the program passed in, so the same command can target any
        /// program it runs against. A missing variable and any failure of SetSimulationValue both
        /// surface as InvalidOperationException; the latter keeps the original message and inner
        /// exception.
        /// </summary>
        public override void Execute(ProgramCode program)
        {
            var variable = _variableInfo.GetRealVariable(program) ?? throw new InvalidOperationException();

            try
            {
                variable.SetSimulationValue(_newValue);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        public override void Cancel() { }
    }
}
