using Owen.ProgrammableRelay;
using Owen.General;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс для сервиса для выбора переменной из дерева контейнеров.
/// </summary>
public interface ISelectVariableFromContainersService
{
    /// <summary>
    /// Выбрать переменную из простого контейнера.
    /// </summary>
    /// <param name="preferVariableType">Предпочитаемый тип переменной.</param>
    /// <param name="current">Текущая переменная.</param>
    /// <returns>Переменная.</returns>
    IVariableDescriptor SelectVariableFromSimpleContainer(VariableType preferVariableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> specification);

    /// <summary>
    /// Выбрать переменную из сложного контейнера.
    /// </summary>
    /// <param name="preferVariableType">Предпочитаемый тип переменной.</param>
    /// <param name="current">Текущая переменная.</param>
    /// <returns>Переменная</returns>
    IVariableDescriptor SelectVariableFromComplexContainer(VariableType preferVariableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> variableSpecification);
}
