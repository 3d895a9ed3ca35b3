using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс для подписки на интересующие события.
/// </summary>
public interface IEventHandlerSubscriber {
    /// <summary>
    /// Подписаться на события.
    /// </summary>
    IEnumerable<IDisposable> RegisterEventHandlers();
}
