using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST
{
    /// <summary>
    /// Repository for structured text functions keyed by unique id.
    /// </summary>
    public interface IFunctionRepository
    {
        /// <summary>
        /// Сохраняет функцию
        /// </summary>
        void Store(Function function);

        /// <summary>
        /// Проверяет наличие функции с данным уникальным идентификатором
        /// </summary>
        /// <param name="id">Уникальный идентификатор</param>
        /// <returns>Признак существования элемента в репозитории</returns>
        bool Contains(Guid id);

        /// <summary>
        /// Загружает все функции
        /// </summary>
        /// <returns>Перечисление функций</returns>
        IEnumerable<Function> LoadAll();
        
        /// <summary>
        /// Загружает по уникальному идентификатору
        /// </summary>
        /// <param name="functionUId">Уникальный идентификатор</param>
        /// <returns>Функция или null, если в репозиторий отсутствует данная функция</returns>
        Function LoadById(Guid functionUId);
        
        /// <summary>
        /// Удаление всех функций
        /// </summary>
        void Clear();

        /// <summary>
        /// Удаляет по уникальному идентификатору
        /// </summary>
        /// <param name="id">Уникальный идентификатор</param>
        void RemoveById(Guid id);
    }
}
