using System.Threading;
using System.Threading.Tasks;
using Owen.MxProtocolCommon.DataConverters;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Аппликативный сервис соединения с устройством.
/// </summary>
public interface IConnectToDeviceService
{
    /// <summary>
    /// Чтить значение параметра.
    /// </summary>
    Task<TValue> ReadParameter<TValue>(Device device, ushort register, ushort dataLength,
        IModbusValueConverter<TValue> converter,
        CancellationToken token = default);
}
