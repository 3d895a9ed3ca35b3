using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.ApplicationLayer;

using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Запись пользовательской программы во все устройства
/// </summary>
public interface IBuildEnvironment {
    /// <summary>
    /// Выполняет компиляцию и запись пользовательской программы
    /// </summary>
    /// <param name="compiler">Компилятор</param>
    /// <param name="programmingController">Контроллер для связи с ядром</param>
    /// <param name="deviceDescription">Информация об устройстве</param>
    /// <param name="programmingView">Представление для связи с ядром</param>
    /// <param name="configurationParameters">Список конфигурационных параметров программы</param>
    /// <param name="messenger">Потребитель сообщений</param>
    Task<bool> WriteUserProgram(
        BaseCompiler compiler,
        IProgrammingController programmingController,
        IProgrammingView programmingView,
        DeviceDescription deviceDescription,
        IEnumerable<IConfigurationParameters> configurationParameters,
        IMessageStreamOut messenger);
}
