using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// A variable source that can also ask the user to pick a variable, preferring the given type.
/// </summary>
public interface IExternalVisualizationHost : IVariableSource {
    /// <summary>
    /// Открыть диалоговое окно для выбора переменной.
    /// </summary>
    /// <param name="preferVariableType">Предпочитаемый тип переменной.</param>
    /// <param name="current">Текущаяя переменная.</param>
    /// <returns>Возвращенная переменная.</returns>
    IVariableDescriptor SelectVariable(VariableType preferVariableType, IVariableDescriptor current);
}
