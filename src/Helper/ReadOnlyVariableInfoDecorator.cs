using System.ComponentModel;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Представляет класс "только для чтения", информации о переменной.
    /// </summary>
    internal sealed class ReadOnlyVariableInfoDecorator : VariableInfoBaseDecorator
    {
        private readonly BaseVariableInfo _variableInfo;

        /// <inheritdoc/>
        /// <param name="variableInfo">Экземпляр класса информации о переменной.</param>
        public ReadOnlyVariableInfoDecorator(BaseVariableInfo variableInfo)
        {
            _variableInfo = variableInfo;
        }

        /// <inheritdoc/>
        [Browsable(false)]
        public override BaseVariableInfo InfoVariable => _variableInfo;
    }
}
