namespace ProgramRelayFBD.Calibrating;

/// <summary>
/// View часть для управления аналоговыми входами
/// </summary>
internal interface IPageAnalogInput
{
    /// <summary>
    /// Тип поляризации напряжения на датчике
    /// </summary>
    EnumTypeSensor TypeSensor { get; }

    /// <summary>
    /// Включенные каналы
    /// </summary>
    int[] Channels { get; }

    /// <summary>
    /// Топологическое сопротивление датчика, Ом
    /// </summary>
    float Resistor { get; }

    /// <summary>
    /// Значение сигнала в мин. масштабном значении
    /// </summary>
    float MinSignal { get; }

    /// <summary>
    /// Значение сигнала в макс. масштабном значении
    /// </summary>
    float MaxSignal { get; }

    /// <summary>
    /// Нижнее значение отображаемой физической величины датчика в нормированных единицах:
    /// 1В, 2В, 5В, 20мА, 0-1В, 0-2В, 0-5В,
    /// 0-20мА, 4-20мА - на соотвествующих каналах
    /// </summary>
    float[] MinRealValue { get; }
}
