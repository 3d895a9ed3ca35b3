namespace ProgramRelayFBD.ApplicationLayer;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Interfaces;
using DomainLayer;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

/// <summary>
/// Представляет класс, предназначенный для выполнения сервиса обновления прошивки устройства
/// </summary>
/// <remarks>
/// Класс предназначен для выполнения сервиса обновления прошивки устройства
/// </remarks>
public class UpdateDeviceFirmwareService
{
    /// <summary>
    /// Picks the packaged firmware for a device and writes it to working or unresponsive units.
    /// </summary>
    private readonly IFirmwareRepository _firmwareRepository;
    private readonly IWriteFirmwareService _writeFirmwareService;
    private readonly IMessageStreamOut _messageStreamOut;

    /// <summary>
    /// Инициализирует новый объект <see cref="UpdateDeviceFirmwareService"/>
    /// </summary>
    /// <param name="firmwareRepository">репозиторий прошивок</param>
    /// <param name="writeFirmwareService">сервис записи прошивки</param>
    /// <param name="messageStreamOut">вывод сообщений в какой то поток</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="firmwareRepository"/> либо <paramref name="writeFirmwareService"/> является пустой ссылкой
    /// </exception>
    public UpdateDeviceFirmwareService(IFirmwareRepository firmwareRepository,
        IWriteFirmwareService writeFirmwareService, IMessageStreamOut messageStreamOut)
    {
        _firmwareRepository = firmwareRepository ?? throw new ArgumentNullException(nameof(firmwareRepository));
        _writeFirmwareService =
            writeFirmwareService ?? throw new ArgumentNullException(nameof(writeFirmwareService));
        _messageStreamOut = messageStreamOut;
    }

    /// <summary>
    /// Обновляет подключенное устройство определенным образом
    /// </summary>
    /// <param name="deviceDescription">устройство подключенное к сети</param>
    /// <param name="showProgrammingViewService">объект отображения прошивания</param>
    /// <returns>true - обновлено, false - необходимо обновление</returns>
    public async Task<bool> UpdateConnectedDevice(DeviceDescription deviceDescription,
        IShowProgrammingViewService showProgrammingViewService, IDevice device)
    {
        var firmware = _firmwareRepository.LoadByDeviceDescription(deviceDescription);

        // Every path needs the firmware file from the package; without it updating is not
        // supported.
        if (firmware is null)
        {
            throw new NotSupportedException(Properties.Resources.FirmwareFileIsMissingInPackage);
        }
            
        // Null for the version here means the prompt is shown without a target version.
        if (_writeFirmwareService.ShowPromptMessage(deviceDescription.Name, null) is false)
        {
            // The user declined the update.
            return false;
        }

        if (await _writeFirmwareService.WriteFirmware(firmware, _messageStreamOut, showProgrammingViewService,
                Properties.Resources.FirmwareUpdateMessageUserInitiated, device,
                deviceDescription.Name) is false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Обновляет прошивку устройства при записи пользовательской программы, если это необходимо
    /// </summary>
    public async Task<bool> UpdateWhenWriteUserProgram(IDevice device, DeviceDescription deviceDescription,
        IShowProgrammingViewService showProgrammingViewService)
    {
        var firmware = _firmwareRepository.LoadByDeviceDescription(deviceDescription);

        if (firmware is null)
        {
            throw new NotSupportedException(Properties.Resources.FirmwareFileIsMissingInPackage);
        }

        // The packaged version is compared against the device to decide whether a write is needed
        // at all.
        var firmwareVersion = firmware.Version;

        // A device that needs no update counts as success so that writing the user program can
        // continue.
        if (await _writeFirmwareService.ShouldNotWriteFirmware(firmwareVersion, device, deviceDescription.Name))
        {
            return true;
        }

        // The prompt is shown only when the output stream asks for prompts; otherwise the firmware
        // is written without asking.
        if (_messageStreamOut.IsPrompt &&
            _writeFirmwareService.ShowPromptMessage(deviceDescription.Name, firmwareVersion.ToVersion().ToString()) is false)
        {
            return false;
        }

        if (await _writeFirmwareService.WriteFirmware(firmware, _messageStreamOut, showProgrammingViewService,
                Properties.Resources.FirmwareUpdateMessageUserInitiated, device,
                deviceDescription.Name) is false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Обновляет устройство, которое мертво
    /// </summary>
    /// <param name="deviceDescription">устройство подключенное к сети</param>
    /// <param name="showProgrammingViewService">объект отображения прошивания</param>
    /// <returns>true - обновлено, false - необходимо обновление</returns>
    /// <exception cref="NotSupportedException">
    /// Семейство устройства не поддерживает запись прошивки в неработающее устройство либо файл прошивки отсутствует в пакете
    /// </exception>
    public async Task<bool> UpdateDeadDevice(DeviceDescription deviceDescription,
        IShowProgrammingViewService showProgrammingViewService)
    {
        // This device family cannot take firmware when it does not respond, so the call fails
        // before the firmware is loaded.
        if (deviceDescription.DeviceFamily is Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System)
        {
            throw new NotSupportedException();
        }
            
        var firmware = _firmwareRepository.LoadByDeviceDescription(deviceDescription);
            
        if (firmware is null)
        {
            throw new NotSupportedException(Properties.Resources.FirmwareFileIsMissingInPackage);
        }

        // No IDevice is passed because the unit does not answer; the write goes through the
        // dead-device path with its own message.
        return await _writeFirmwareService.WriteFirmwareToDeadDevice(firmware, _messageStreamOut, showProgrammingViewService,
            Properties.Resources.FirmwareUpdateMessageOldDevices);
    }
}
