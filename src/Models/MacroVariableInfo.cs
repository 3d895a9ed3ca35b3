using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// Виртуальная переменная подпрограммы
    /// </summary>
    internal sealed class MacroVariableInfo : BaseVariableInfo
    {
        /// <summary>
        /// Тип переменной
        /// </summary>
        private VariableType _typeVariable;

        /// <summary>
        /// Переменная программы, получаемая при симуляции
        /// </summary>
        private readonly BaseVariable _simulateVariable;

        /// <summary>
        /// Имя переменной
        /// </summary>
        private string _nameVariable;

        /// <summary>
        /// Создать виртуальную переменную
        /// </summary>
        public MacroVariableInfo()
            : base(Guid.NewGuid())
        {
            // This runs before any type is set, so the template starts with the default
            // _typeVariable.
            this._simulateVariable
                = new DeviceVariable(
                    new VariableTemplate(
                        this._typeVariable, StorageType.NotSet));
        }

        /// <summary>
        /// Виртуальная ли переменная
        /// </summary>
        /// <remarks>TRUE, если виртуальный</remarks>
        public override bool IsVirtual
        {
            get { return true; }
        }

        /// <summary>
        /// Статичная
        /// </summary>
        public override bool IsRetain
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Получить переменную программы, видимую при симуляции
        /// </summary>
        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            return this._simulateVariable;
        }

        /// <summary>
        /// Создать клон с новым Id
        /// </summary>
        /// <returns>Клон</returns>
        public override BaseVariableInfo CloneWithNewId()
        {
            // Macro variables cannot be cloned.
            throw new NotSupportedException();
        }

        protected override VariableType GetVariableType()
        {
            return _typeVariable;
        }

        protected override void SetVariableType(VariableType variableType)
        {
            _typeVariable = variableType;
        }

        protected override bool OnTypeVariableChanging(VariableType newValue)
        {
            // The current simulation value is converted through the old type before retyping, so
            // the value carries over to the new type.
            var simulationValue = VariableValueConverter.Instance.ConvertTo(
                this._simulateVariable.ValueSimulator, this._typeVariable);
            this._simulateVariable.Template.ValueType = newValue;
            this._simulateVariable.SetSimulationValue(VariableValueConverter.Instance.ConvertFrom(
                    simulationValue, newValue));
            return true;
        }

        protected override void SetNameVariable(string value)
        {
            _nameVariable = value;
        }

        protected override string GetNameVariable()
        {
            return _nameVariable;
        }
    }
}
