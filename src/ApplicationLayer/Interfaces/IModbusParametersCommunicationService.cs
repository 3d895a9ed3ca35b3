/*
 * Reads and writes device parameters at a ushort address. The generic pair converts values through
 * an IModbusValueConverter<T>; the non-generic read picks its result by a runtime Type and returns
 * object, and the non-generic write sends raw bytes. Tokens are optional.
 */
using Owen.MxProtocolCommon.DataConverters;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

/// <summary>
/// Интерфейс для передачи данных о параметрах устройства по протоколу Modbus
/// </summary>
internal interface IModbusParametersCommunicationService
{
    Task<T> ReadParameter<T>(ushort address, int dataLength, IModbusValueConverter<T> converter, CancellationToken token = default);
    Task WriteParameter<T>(ushort address, T data, IModbusValueConverter<T> converter, CancellationToken token = default);
    Task<object> ReadParameter(ushort address, int dataLength, Type parameterType, CancellationToken token = default);
    Task WriteParameter(ushort address, byte[] data, CancellationToken token = default);
}
