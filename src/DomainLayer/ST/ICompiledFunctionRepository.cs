using System;

namespace ProgramRelayFBD.DomainLayer.ST
{
    /// <summary>
    /// Stores compiled functions keyed by the unique id of their source function.
    /// </summary>
    public interface ICompiledFunctionRepository
    {
        /// <summary>
        /// Загружает по компилированной функции
        /// </summary>
        CompiledFunction LoadByUniqueId(Guid functionId);

        /// <summary>
        /// Сохраняет компилиированную функцию
        /// </summary>
        void Store(CompiledFunction function);
    }
}
