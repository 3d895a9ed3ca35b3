using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Создаёт компилятор
/// </summary>
public interface ICompilerFactory
{
    /// <summary>
    /// Создаёт компилятор
    /// </summary>
    /// <param name="view">Вьюшка редактора</param>
    /// <param name="deviceDescription">Описание устройства</param>
    /// <param name="isUpdatesIndicators">Обновлять индикаторы устройства во время компиляции</param>
    BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true);
}
