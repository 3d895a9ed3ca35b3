using System;

namespace  ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Фасад установщика модулей данных
/// </summary>
public interface IAddOnsInstallerFacade {
    /// <summary>
    /// Показать курсор ожидания
    /// </summary>
    IDisposable CreateWaitCursor();
}
