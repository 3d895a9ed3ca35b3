using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Инерфейс для сервиса по определению типа переменной для дополнительной ссылки на переменную из логического контейнера.
/// </summary>
public interface IDetermineAdditionalVariableTypeService
{
    /// <summary>
    /// Получить тип переменной по ссылке на нее в форме <see cref="VariableReferenceFromContainer"/>.
    /// </summary>
    /// <param name="reference">Ссылка на переменную.</param>
    /// <returns>Тип переменной.</returns>
    VariableType GetByReferenceFromContainer(VariableReferenceFromContainer reference);
}
