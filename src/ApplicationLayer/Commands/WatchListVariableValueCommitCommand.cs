/*
 * Commit command for the watch list, where Execute and Cancel forward to the VariableViewModel
 * that holds the pending value. Equality comes from that view model's variable descriptor.
 */
using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    /// <summary> Команда подтверждения значения переменной для отображаемого параметра (Отображение и изменение параметров). </summary>
    internal sealed class WatchListVariableValueCommitCommand : BaseVariableValueCommitCommand
    {
        private readonly VariableViewModel _variableViewModel;

        /// <summary>
        /// The descriptor that the base Equals and GetHashCode use is read from the view model on
        /// each call, not captured at construction.
        /// </summary>
        internal override IVariableDescriptor VariableInfo => _variableViewModel.InfoVariable;

        public WatchListVariableValueCommitCommand(VariableViewModel variableViewModel)
        {
            if (variableViewModel == null)
            {
                throw new ArgumentNullException(nameof(variableViewModel));
            }
            _variableViewModel = variableViewModel;
        }

        public override void Execute(ProgramCode program)
        {
            // The view model commits its own pending value; the program argument is not consulted.
            _variableViewModel.CommitNewValue();
        }

        public override void Cancel()
        {
            _variableViewModel.CancelNewValue();
        }
    }
}
