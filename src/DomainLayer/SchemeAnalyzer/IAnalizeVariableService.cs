using Owen.Compiling;
using Owen.ProgrammableRelay;
using System.Collections.Generic;
using System.Threading;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    /// Finds the elements that depend on one variable.
    /// </summary>
    public interface IAnalizeVariableService
    {
        /// <summary>
        /// Анализ переменной
        /// </summary>
        /// <param name="variableInfo">переменная которую мы анализируем</param>
        /// <param name="program">программа актуальная</param>
        /// <param name="data">данные актуальные</param>
        /// <returns>все элементы за которыми одна переменная</returns>
        IEnumerable<IBuildingElement> Analize(BaseVariableInfo variableInfo, ProgramCode program, DataCompiler data, CancellationToken cancellationToken);
    }
}
