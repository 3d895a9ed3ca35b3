using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer;

using System;

/// <summary>
/// Потребитель сообщений(ошибок, предупреждений, прочих сообщений)
/// </summary>
public interface IMessageAdapter : IMessageStreamOut {
    /// <summary>
    /// Записать сообщение об ошибке/исключении
    /// </summary>
    /// <param name="exception">Исключение</param>
    /// <param name="message">Дополнительное сообщение пользователю</param>
    void WriteMessage(Exception exception, string message = null);

    /// <summary>
    /// Записать информационное сообщение
    /// </summary>
    /// <param name="message">Информационное сообщение</param>
    void WriteInformationMessage(string message);
}
