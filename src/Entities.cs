using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD;

/// <summary>
/// Обработчик события при изменении следующих значений: индекс устройства, адрес устройства, режим вызова макровставки.
/// </summary>
/// <param name="source">Источник события</param>
/// <param name="args">Параметры события</param>
public delegate void ValueChangedEventHandler(object source, EventArgs args);

/// <summary>
/// Перечень скалирования единиц для параметров Программируемого реле
/// </summary>
public enum ScaleTimeCycle {
    /// <summary>
    /// Милисекунда
    /// </summary>
    [MyDescription("String199")]
    Ms = 1,
    /// <summary>
    /// Секунда
    /// </summary>
    [MyDescription("String129")]
    Sec = 1000,
    /// <summary>
    /// Минута
    /// </summary>
    [MyDescription("String130")]
    Min = 1000 * 60,
    /// <summary>
    /// Час
    /// </summary>
    [MyDescription("String131")]
    Hour = 1000 * 60 * 60
}

/// <summary>
/// Типы панелей статистики
/// </summary>
public enum TypeStatusPanel {
    /// <summary>
    /// ОЗУ (память программы)
    /// </summary>
    Ram,
    /// <summary>
    /// ПЗУ (память программы)
    /// </summary>
    Rom,
    /// <summary>
    /// ЭНОЗУ (память программы)
    /// </summary>
    Retain,
    /// <summary>
    /// Стек
    /// </summary>
    Stack,
    /// <summary>
    /// Переменные
    /// </summary>
    Variable,
    /// <summary>
    /// Функциональные блоки
    /// </summary>
    FunctionalBlock,
    /// <summary>
    /// ЭНОЗУ (память системы)
    /// </summary>
    SystemRetain,
    /// <summary>
    /// ОЗУ (память системы)
    /// </summary>
    SystemRam,
    /// <summary>
    /// ОЗУ визуализации
    /// </summary>
    VisualizationRam
}

/// <summary>
/// Флаги для переключения видимости панелей статистики на панели статистики
/// </summary>
[Flags]
public enum VisibledStatusPanel {
    /// <summary>
    /// Ни одна панель
    /// </summary>
    None = 0,
    /// <summary>
    /// Показать панели (ОЗУ (память программы))
    /// </summary>
    Ram = 1,
    /// <summary>
    /// Показать панели (ПЗУ (память программы))
    /// </summary>
    Rom = 2,
    /// <summary>
    /// Показать панели (ЭНОЗУ (память программы))
    /// </summary>
    Retain = 4,
    /// <summary>
    /// Показать панели (Размер стека)
    /// </summary>
    Stack = 8,
    /// <summary>
    /// Показать панели (количество переменных)
    /// </summary>
    Variable = 16,
    /// <summary>
    /// Показать панели (количество функциональных блоков)
    /// </summary>
    FunctionalBlock = 32,
    /// <summary>
    /// Показать панели (ЭНОЗУ (память системы))
    /// </summary>
    SystemRetain = 64,
    /// <summary>
    /// Показать панели (ОЗУ (память системы))
    /// </summary>
    SystemRam = 128,
    /// <summary>
    /// Показать панели (ОЗУ визуализации)
    /// </summary>
    VisualizationRam = 256,
    /// <summary>
    /// Все панели
    /// </summary>
    All = 4095
}

/// <summary>
/// Режим сохранения значений переменных при смене прошивки
/// </summary>
public enum StoreMode {
    /// <summary>
    /// Перед загрузкой
    /// </summary>
    [MyDescription("String662")]
    BeforeLoading,
    /// <summary>
    /// После загрузки
    /// </summary>
    [MyDescription("String663")]
    AfterLoading
}

/// <summary>
/// Типы входов
/// </summary>
public enum TypeInputEnum {
    /// <summary>
    /// Аналоговый
    /// </summary>
    [MyDescription("String256")]
    Analogue,
    /// <summary>
    /// Дискретный
    /// </summary>
    [MyDescription("String255")]
    Discret
}

/// <summary>
/// Типы выходов
/// </summary>
public enum TypeOutputEnum {
    /// <summary>
    /// Нет
    /// </summary>
    [Browsable(false)]
    None = -1,
    /// <summary>
    /// Дискретный
    /// </summary>
    [MyDescription("String255")]
    Discret = 0,
    /// <summary>
    /// Аналоговый (напряжение)
    /// </summary>
    [MyDescription("String314")]
    AnalogueVoltage,
    /// <summary>
    /// Аналоговый (ток)
    /// </summary>
    [MyDescription("String315")]
    AnalogueCurrent
}

/// <summary>
/// Типы входов-выходов
/// </summary>
public enum PortType {
    /// <summary>
    /// Входы
    /// </summary>
    Input,
    /// <summary>
    /// Выходы
    /// </summary>
    Output
}

/// <summary>
/// Перечень скалирования единиц для параметра "Временная ось"
/// </summary>
public enum TimeScale {
    /// <summary>
    /// Секунда
    /// </summary>
    [MyDescription("String129")]
    Sec,
    /// <summary>
    /// Минута
    /// </summary>
    [MyDescription("String130")]
    Min,
    /// <summary>
    /// Час
    /// </summary>
    [MyDescription("String131")]
    Hour,
    /// <summary>
    /// День
    /// </summary>
    [MyDescription("String132")]
    Day
}

/// <summary>
/// Перечень дискриптеров параметров
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "IdentifierTypo")]
public static class ParameterNames {
    /// <summary>
    /// Each value is a parameter descriptor string and must stay exactly as written, including the
    /// mixed case (AdC, dAc, dEb, Ain) and the hyphen in "in-t" where the others use a dot.
    /// Renaming a constant is harmless, but editing a value changes which descriptor it names.
    /// </summary>
    public const string DSel = "d.sel";
    public const string IN_T = "in-t";
    public const string IN_M = "in.m";
    public const string F_TAU = "f.tau";
    public const string PLC_L = "plc.l";
    public const string A_RES = "a.res";
    public const string POU = "pou";
    public const string A_INN = "A.inn";
    /// <summary>
    /// The ADC group differs only in its last letter, and ADC_D uses a lowercase "d" while the rest
    /// use uppercase. Keep that case as it is.
    /// </summary>
    public const string ADC_A = "AdC.A";
    public const string ADC_B = "AdC.B";
    public const string ADC_C = "AdC.C";
    public const string ADC_D = "AdC.d";
    public const string ADC_E = "AdC.E";
    /// <summary>
    /// "dAc" and "AdC" are separate prefixes that differ only in letter order and case. Do not
    /// merge them.
    /// </summary>
    public const string DAC_A = "dAc.A";
    public const string DAC_B = "dAc.B";
    public const string CDM_A = "CDM.A";
    public const string CDM_B = "CDM.B";
    public const string CDM_C = "CDM.C";
    public const string AIN_L = "Ain.L";
    public const string AIN_H = "Ain.H";
    public const string DEB = "dEb";
    public const string A_OUT = "A.out";
}
