using System;
using System.Collections.Generic;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Интерфейс коллекции экземпляров макровставок
/// </summary>
public interface IMacroInstanceCollection
{
    /// <summary>
    /// Добавляет макро в коллекцию
    /// </summary>
    /// <param name="macroId">Guid макрос</param>
    /// <param name="instance">Макрос</param>
    void AddInstance(Guid macroId, Macro instance);

    /// <summary>
    /// Возвращает все Guids макросов, для которых были созданы экземпляры
    /// </summary>
    IEnumerable<Guid> GetAllInstanceIds();

    /// <summary>
    /// Возвращает макрос по Guid
    /// </summary>
    /// <param name="macroId">Guid макрос</param>
    Macro GetInstance(Guid macroId);

    /// <summary>
    /// Удаляет экземляр макроса по Guid
    /// </summary>
    /// <param name="macroId">Guid макрос</param>
    void RemoveInstance(Guid macroId);

    /// <summary>
    /// Очищает список всех экземпляров макросов. 
    /// </summary>
    void RemoveAllInstances();
}
