using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервист изменения параметров проекта в зависимости от указанной целевой прошивки
/// </summary>
public interface IChangeTargetPlatformService {
    /// <summary>
    /// Изменяет проект по списку правил
    /// </summary>
    /// <param name="rules">Правила</param> 
    /// <param name="deviceDescription">Описание устройства</param> 
    /// <param name="project">Текущий проект</param> 
    void ChangeByRules(IEnumerable<IChangeTargetPlatformRule> rules, DeviceDescription deviceDescription,
        DrawingDocument project);
}
