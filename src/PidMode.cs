using Owen.ExternalInterfaces;
namespace ProgramRelayFBD;

/// <summary>
/// Режим регулирования ПИД-регулятора
/// </summary>
public enum PidMode {
    /// <summary>
    /// Нагреватель
    /// </summary>
    [MyDescription("String613")] 
    Heater,
    /// <summary>
    /// Холодильник
    /// </summary>
    [MyDescription("String614")] 
    Cooler 
}
