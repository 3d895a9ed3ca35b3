namespace ProgramRelayFBD.Behaviors;

/// <summary>
/// Стратегия записи коррекции часов для устройства
/// </summary>
internal interface IClockCorrectionStrategy
{
    /// <summary>
    /// Writes the clock deviation to the device as a float value.
    /// </summary>
    void WriteCorrection(Device device, float deviation);
}
