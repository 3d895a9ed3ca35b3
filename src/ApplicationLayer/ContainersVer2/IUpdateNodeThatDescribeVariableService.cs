using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для обновления <see cref="NodeThatDescribeVariable"/> в соответствии
/// с информацией в ссылке <see cref="VariableReferenceFromContainer"/>.
/// </summary>
public interface IUpdateNodeThatDescribeVariableService {
    /// <summary>
    /// Обновить значение у <see cref="NodeThatDescribeVariable"/>.
    /// </summary>
    /// <param name="node">Узел для обновления.</param>
    /// <param name="reference">Ссылка на переменную, значение из которой нужно скопировать.</param>
    /// <returns>Обновленный узел.</returns>
    NodeThatDescribeVariable UpdateByReferenceFromContainer(NodeThatDescribeVariable node, VariableReferenceFromContainer reference);
}
