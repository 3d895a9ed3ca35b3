namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Процессор обработки комманд
/// </summary>
public interface ICommandProcessor<in TCommand> {
    /// <summary>
    /// Обработать комманду
    /// </summary>
    void Handle(TCommand command);
}

/// <summary>
/// Процессор обработки комманд
/// </summary>
public interface ICommandProcessor<in TCommand, out TResult> {
    /// <summary>
    /// Обработать комманду
    /// </summary>
    TResult Handle(TCommand command);
}
