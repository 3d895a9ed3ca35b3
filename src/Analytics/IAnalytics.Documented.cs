using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.Analytics;

/// <summary>
/// Интерфейс отправки сообщений в службу статистики
/// </summary>
public interface IAnalytics
{
    /// <summary>
    /// Произвести первоначальную настройку сервиса
    /// </summary>
    Task Setup();
    /// <summary>
    ///  Отправить информацию о событии
    /// </summary>
    /// <param name="category">категория события</param>
    /// <param name="data">строка с информацией о событии</param>
    Task SendEvent(string category, string data);

    /// <summary>
    /// Отправить информационное сообщение
    /// </summary>
    /// <param name="e">Исключение</param>
    Task SendExceptionInfo(Exception e);
}
