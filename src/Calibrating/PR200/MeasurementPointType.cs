namespace ProgramRelayFBD.Calibrating.PR200;

/// <summary>
/// Values are ordered Minimum = 0, then Middle, then Maximum.
/// </summary>
public enum MeasurementPointType
{
    /// <summary>
    /// Минимальная точка, соответствует минимальному масштабному значению сигнала
    /// </summary>
    Minimum = 0,

    /// <summary>
    /// Момент перехода через среднее значение масштаба
    /// </summary>
    Middle,

    /// <summary>
    /// Максимальная точка, соответствует максимальному масштабному значению сигнала
    /// </summary>
    Maximum
}
