using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Фабрика для инвертирования зависимостей
/// </summary>
public interface IDeviceSettingsPresenterFactory
{
    /// <summary>
    /// Создать <see cref="DeviceSettingsPresenter"/>
    /// </summary>
    /// <param name="mainForm">Форма</param>
    /// <param name="eventAggregator">Агрегатор событий</param>
    DeviceSettingsPresenter Create(IFormView mainForm,  IShowProgressForm showProgressForm,  CommandProcessor.IEventAggregator eventAggregator = null);
}
