namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Фабрика окружения записи пользовательской программы
/// </summary>
public interface IBuildEnvironmentFactory {
    /// <summary>
    /// Создаёт окружение записи пользовательской программы
    /// </summary>
    IBuildEnvironment CreateBuildEnvironment();
}
