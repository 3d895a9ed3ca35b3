using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// The variables watch list of one scheme: the watched variables bound to the program that the
    /// simulator runs, and the values the user types for them.
    /// </summary>
    internal sealed class VariablesWatchViewModel : IVariablesWatchViewModel
    {
        /// <summary>
        /// Column of the grid that shows the value.
        /// </summary>
        private const int ValueColumnIndex = 1;

        private ProgramCode _program;
        private IDisposable _valueChangedHandler;

        /// <summary>
        /// The thread of the grid that shows the list, on which the rows report their new values.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public VariablesWatchViewModel()
        {
            SourceVariables = new SourceList<VariableViewModel>();
            AddNewVariableViewModel();
        }

        /// <summary>
        /// Raised when the user has typed a new value for a watched variable.
        /// </summary>
        internal event EventHandler<VariableViewModel> VariableViewModelValueChanged;

        public SourceList<VariableViewModel> SourceVariables { get; }

        /// <summary>
        /// Adds an empty row, in which the user chooses the variable to watch.
        /// </summary>
        public void AddNewVariableViewModel()
        {
            Add(EmptyVariableInfo.Instance, SourceVariables.Count);
        }

        public bool IsVariableDescriptorCell(DataGridViewCell cell)
        {
            return cell?.OwningColumn?.DataPropertyName == nameof(VariableViewModel.InfoVariable);
        }

        /// <summary>
        /// The value of a variable that the user changed in this step is shown in the modified font.
        /// </summary>
        internal void SetCellStyle(DataGridViewCellStyle cellStyle, int columnIndex, VariableViewModel variableViewModel,
            Font defaultFont, Font modifiedFont)
        {
            cellStyle.Font = columnIndex == ValueColumnIndex && variableViewModel?.IsModified == true
                ? modifiedFont
                : defaultFont;
        }

        internal void ResetModifiedVariables()
        {
            foreach (var variableViewModel in SourceVariables)
            {
                variableViewModel.IsModified = false;
            }
        }

        /// <summary>
        /// Empties the list but for the row to choose a variable in; the program that was simulated is gone.
        /// </summary>
        internal void Reset()
        {
            _program = null;
            _valueChangedHandler?.Dispose();
            _valueChangedHandler = null;
            foreach (var variableViewModel in SourceVariables)
            {
                variableViewModel.ValueChanged -= OnVariableValueChanged;
            }
            SourceVariables.Clear();
            AddNewVariableViewModel();
        }

        /// <summary>
        /// Fills the list with <paramref name="variableDescriptors"/>, bound to the variables of
        /// <paramref name="program"/>.
        /// </summary>
        internal void InitializeVariables(IEnumerable<BaseVariableInfo> variableDescriptors, ProgramCode program)
        {
            Reset();
            _program = program;
            SourceVariables.ToList().ForEach(item => item.Bind(program));
            // The simulator writes the variables on its own thread; each watched one shows its new value.
            _valueChangedHandler = DomainEvents.RegisterHandler<VariableValueChangedEvent>(ev =>
                _context?.Post(_ => SourceVariables.Where(item => item.Shows(ev.Variable)).ToList().ForEach(item => item.RefreshValue()), null));
            AddVariableDescriptors(variableDescriptors);
        }

        /// <summary>
        /// Adds the variables that the list does not watch yet.
        /// </summary>
        internal void AddVariableDescriptors(IEnumerable<BaseVariableInfo> variableDescriptors)
        {
            foreach (var variableDescriptor in variableDescriptors)
            {
                // The row to choose a variable in stays the last one.
                if (SourceVariables.All(item => item.InfoVariable.UniqueId != variableDescriptor.UniqueId))
                    Add(variableDescriptor, SourceVariables.Count(item => !(item.InfoVariable is EmptyVariableInfo)));
            }
        }

        private void Add(BaseVariableInfo variableDescriptor, int index)
        {
            var variableViewModel = new VariableViewModel(variableDescriptor, _program);
            variableViewModel.ValueChanged += OnVariableValueChanged;
            SourceVariables.Insert(index, variableViewModel);
        }

        private void OnVariableValueChanged(object sender, EventArgs e)
        {
            var variableViewModel = (VariableViewModel)sender;
            // A row whose variable was chosen after the program was bound is bound now.
            if (variableViewModel.Program != _program)
                variableViewModel.Bind(_program);
            VariableViewModelValueChanged?.Invoke(this, variableViewModel);
        }
    }
}
