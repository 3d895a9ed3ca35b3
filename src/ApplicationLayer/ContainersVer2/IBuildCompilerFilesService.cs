using System.Threading.Tasks;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса для создания файлов компилятора (container settings и proj.cs).
/// </summary>
public interface IBuildCompilerFilesService
{
    /// <summary>
    /// Выполнить построение файлов, нужных для компилятора.
    /// </summary>
    /// <param name="builderFacade">Фасад построения для определения состояния связей компилятора (подключилось ли что-либо)
    /// и выдачи событий.</param>
    /// <param name="program">Программа пользователя.</param>
    /// <param name="compiler">ВПС компилятора.</param>
    /// <param name="containerRepository">Репозиторий с контейнерами.</param>
    /// <param name="programBuilder">Построитель файла проект.</param>
    /// <param name="consistencyService">Обработчик поведения в случае непредвиденных обстоятельств.</param>
    /// <param name="parameterDescriptorRepo">Репозиторий с <see cref="IParameterDescriptorRepository"/>.</param>
    Task BuildProgram(IContainersVer2BuilderFacade builderFacade, ProgramCode program, ICompiler compiler,
        IContainerRepository containerRepository, IProgramBuilder programBuilder, ISetupConsistenceData consistencyService,
        IParameterDescriptorRepository parameterDescriptorRepo);
}
