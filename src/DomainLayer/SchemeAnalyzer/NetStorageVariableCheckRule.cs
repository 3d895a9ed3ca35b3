using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using Nevron.Dom;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Правило для проверки элементов переменных.
    /// </summary>
    abstract class NetStorageVariableCheckRule : BaseRule
    {
        #region Ctor

        /// <summary>
        ///     Конструктор.
        /// </summary>
        /// <param name="nextRule">Следующее правило.</param>
        protected NetStorageVariableCheckRule(BaseRule nextRule)
            : base(nextRule)
        {
        }

        /// <summary>
        ///     Проверяет, не выходит ли регистр хранилища за рамки MinRegister и RegisterCount, заданных в
        ///     модели;
        /// </summary>
        /// <param name="element">Текущий элемент.</param>
        /// <param name="netVariable">Переменная сетевого элемента.</param>
        /// <param name="minRegister">Первый допустимый регистр хранилища.</param>
        /// <param name="registerCount">Количество регистров хранилища.</param>
        /// <exception cref="CompilerException">
        ///     Ошибка компилятора.
        /// </exception>
        protected void CheckIfWithinStorageBounds(Element element, NetworkVariableInfo netVariable, int minRegister,
            int registerCount)
        {
            uint register = netVariable.VariableModel.Register;

            // A float takes two registers; for example, register 10 holds the value in 10 and 11.
            uint endRegister = netVariable.TypeVariable == VariableType.Float ? register + 1 : register;
            // With minRegister 100 and registerCount 16, a float at register 115 ends at 116 and
            // fails, since the last register is 115.
            if (register < minRegister || endRegister >= registerCount + minRegister)
            {
                // The message shows the last valid start: for example, 100 + 16 - 2 = 114 for a
                // float, or 115 for any other type.
                int offset = netVariable.TypeVariable == VariableType.Float ? 2 : 1;
                throw new CompilerException(
                    $"{string.Format(Resources.NetworkElementVariableModbusRangeError, minRegister, registerCount + minRegister - offset)}", new List<INNode>() { element });
            }
        }

        #endregion
    }
}
