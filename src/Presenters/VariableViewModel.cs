using System;
using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// One row of the variables watch list: the variable, its simulated value and its type. A value
    /// typed by the user is kept pending until the simulator commits it before its next step.
    /// </summary>
    internal sealed class VariableViewModel : BaseViewModel, IVariableDescriptorContainer
    {
        private BaseVariableInfo _infoVariable;
        private BaseVariable _variable;
        private object _newValue;
        private bool _hasNewValue;
        private bool _isModified;

        internal VariableViewModel(BaseVariableInfo infoVariable, ProgramCode program)
        {
            _infoVariable = infoVariable ?? throw new ArgumentNullException(nameof(infoVariable));
            Bind(program);
        }

        /// <summary>
        /// Raised when the user has typed a new value for the variable.
        /// </summary>
        internal event EventHandler ValueChanged;

        /// <summary>
        /// The watched variable; choosing another one binds the row to it in the current program.
        /// </summary>
        public BaseVariableInfo InfoVariable
        {
            get => _infoVariable;
            set
            {
                if (ReferenceEquals(_infoVariable, value))
                    return;
                _infoVariable = value ?? throw new ArgumentNullException(nameof(value));
                _hasNewValue = false;
                Bind(Program);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(VariableType));
            }
        }

        /// <summary>
        /// The value typed by the user while it waits to be committed, else the simulated value of
        /// the variable; nothing while no program is simulated. A value that the variable's type cannot take is refused
        /// (the converter's exception), as the simulator would refuse it when committing it.
        /// </summary>
        public object Value
        {
            get => _hasNewValue ? _newValue : _variable?.ValueSimulator;
            set
            {
                VariableValueConverter.Instance.ConvertTo(value, VariableType);
                _newValue = value;
                _hasNewValue = true;
                OnPropertyChanged();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public VariableType VariableType => _infoVariable.TypeVariable;

        /// <summary>
        /// The user's value was written to the variable in the current step.
        /// </summary>
        internal bool IsModified
        {
            get => _isModified;
            set => _isModified = value;
        }

        /// <summary>
        /// Program whose variable the row shows.
        /// </summary>
        internal ProgramCode Program { get; private set; }

        /// <summary>
        /// Shows the variable of <paramref name="program"/>; with no program, or for a service variable that no element of
        /// a scheme reads (its value is taken through that scheme's simulation), the row shows no value.
        /// </summary>
        internal void Bind(ProgramCode program)
        {
            Program = program;
            _variable = program == null || _infoVariable is ServiceVariableInfo service && service.GetService(typeof(DrawingSimulationService)) == null
                ? null : _infoVariable.GetRealVariable(program);
        }

        /// <summary>
        /// The watched variable, which the variable picker of the row starts from.
        /// </summary>
        public IEnumerable<IVariableDescriptor> GetVariableDescriptors() => new IVariableDescriptor[] { _infoVariable };

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor) =>
            InfoVariable = (BaseVariableInfo)variableDescriptor;

        /// <summary>
        /// Whether the row shows <paramref name="variable"/>.
        /// </summary>
        internal bool Shows(BaseVariable variable) => ReferenceEquals(_variable, variable);

        /// <summary>
        /// Shows the variable's value again, once the simulator has written it.
        /// </summary>
        internal void RefreshValue() => OnPropertyChanged(nameof(Value));

        /// <summary>
        /// Writes the pending value to the simulated variable.
        /// </summary>
        internal void CommitNewValue()
        {
            if (!_hasNewValue)
                return;
            if (_variable == null)
                throw new InvalidOperationException(Properties.Resources.VariableNotFound);

            _variable.SetSimulationValue(VariableValueConverter.Instance.ConvertFrom(_newValue, VariableType));
            _hasNewValue = false;
            _isModified = true;
            OnPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Drops the pending value; the row shows the variable's value again.
        /// </summary>
        internal void CancelNewValue()
        {
            _hasNewValue = false;
            OnPropertyChanged(nameof(Value));
        }
    }
}
