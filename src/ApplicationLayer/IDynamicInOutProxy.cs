using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Фабрика для создания объектов работы с устройствами входов-выходов.
/// </summary>
public interface IDynamicInOutProxy {
    /// <summary>
    /// Создать объект входа-выхода по <see cref="IExportMetadata"/>.
    /// </summary>
    IInputOutputModule GetModule(IExportMetadata exportData, IModuleHost host);

    /// <summary>
    /// Создать объект входа-выхода по имени и компании.
    /// </summary>
    IInputOutputModule GetModule(string moduleName, string companyName, IModuleHost host);
}
