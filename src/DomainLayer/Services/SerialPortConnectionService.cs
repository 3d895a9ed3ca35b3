/*
 * Talks Modbus RTU to a device over its serial port, using the device's own address as the slave
 * address. The password, clock and file methods create their own master and open the port. In
 * finally they dispose that master and close the port again. The parameter read and write methods
 * open the port only through the TryOpenPort inside CreateModbusMaster. Identification opens the
 * port, tries the serial discovering services in order and closes the port afterwards. IO, access
 * and invalid-operation errors in the password and clock methods become DeviceOfflineException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using Modbus.Device;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.Cryptography;
using Owen.MxProtocolCommon.DataConverters;
using Owen.MxProtocolCommon.Services;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Реализует связь по последовательному порту с устройством
/// </summary>
[Serializable]
public sealed class SerialPortConnectionService : BaseConnectionService, IConnectToDeviceService
{
    /// <summary>
    /// Read and write timeout in milliseconds. It is used when CreateModbusMaster gets -1 or
    /// WriteFileByModbus gets 0.
    /// </summary>
    private const int DefaultTimeout = 1500;

    public override async Task<bool> IdentificationDeviceAsync(Device device, CancellationToken cancellationToken)
    {
        try
        {
            // The port is opened once for all discovering services. The finally block closes it on
            // success, on failure and on an exception alike.
            device.OpenPort();
            foreach (IDiscoveringDeviceService service in device.GetSerialPortDiscoveringServices())
            {
                // The first service that recognizes the device stops the loop and is handed to
                // PutSerialPortDiscoveringServiceToTop.
                if (await service.DiscoverDeviceAsync(device, cancellationToken).WithAggregatedExceptions())
                {
                    device.PutSerialPortDiscoveringServiceToTop(service);
                    return true;
                }
            }
        }
        finally
        {
            device.ClosePort();
        }

        return false;
    }

    public override bool IdentificationDevice(Device device)
    {
        try
        {
            // Uses TryOpenPort rather than OpenPort. Any stops at the first service that
            // recognizes the device, and no service is reordered.
            device.TryOpenPort();
            return device.GetSerialPortDiscoveringServices().Any(item => item.DiscoverDevice(device));
        }
        finally
        {
            device.ClosePort();
        }
    }

    public override BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device,
        DeviceDescription deviceDescription)
    {
        // Services are asked lazily in order. First throws InvalidOperationException when none of
        // them returns a switching service.
        return device.GetSerialPortDiscoveringServices()
            .Select(item => item.DetectSwitchingDeviceService(device, deviceDescription))
            .First(item => item != null);
    }

    public override Task<TValue> ReadParameter<TValue>(Device device, ushort register, ushort dataLength, IModbusValueConverter<TValue> converter,
        CancellationToken token = default)
    {
        // This method neither disposes the master nor closes the port; the port is opened only
        // inside CreateModbusMaster.
        var connection = CreateModbusConnection(device);
        var master = CreateModbusMaster(device);
        return connection.ReadParameter(master, register, dataLength, converter, token);
    }

    public override Task WriteParameter<TValue>(TValue data, ushort register, IModbusValueConverter<TValue> converter, Device device, CancellationToken token = default)
    {
        var connection = CreateModbusConnection(device);
        var master = CreateModbusMaster(device);
        return connection.WriteParameter(data, master, register, converter, token);
    }

    public override Task WriteParameter(byte[] data, ushort register, Device device, CancellationToken token = default)
    {
        var connection = CreateModbusConnection(device);
        var master = CreateModbusMaster(device);
        return connection.WriteParameter(data, master, register, token);
    }

    public override async Task WriteFileByModbus(Device device, Stream stream, ushort fileAddress,
        Action<int>? progressReporter, string password, CancellationToken token, int timeout = default)
    {
        // A timeout of 0 becomes 1500 ms and any other value passes through; for example, 8000
        // stays 8000. The finally block disposes this master and closes the port once the transfer
        // ends or fails.
        var master = CreateModbusMaster(device, timeout == default ? DefaultTimeout : timeout);
        var connection = CreateModbusConnection(device);
        try
        {
            device.OpenPort();
            using var memory = new MemoryStream();
            // The copy uses an 81920-byte buffer and observes the token, so a cancellation during
            // the copy stops before any data is written.
            await stream.CopyToAsync(memory, 81920, token);
            var buffer = memory.ToArray();
            await connection.WriteFile(buffer, master, fileAddress, password, token, progressReporter);
        }
        finally
        {
            master.Dispose();
            device.TryClosePort();
        }
    }

    public override string GetConnectionName(Device device)
    {
        return device.PortName;
    }

    public override async Task<bool> IsPasswordMatch(string password, Device device, CancellationToken cancellationToken)
    {
        IModbusMaster master = CreateModbusMaster(device, DefaultTimeout);
        try
        {
            device.OpenPort();
            ModbusConnection connection = CreateModbusConnection(device);
            return await IsPasswordMatch(password, connection, master, cancellationToken);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            throw new DeviceOfflineException(Resources.DeviceOfflineReconnectAndRepeatOperation, e);
        }
        finally
        {
            master.Dispose();
            device.TryClosePort();
        }
    }

    public override async Task<RealDateTime> ReadDateTimeAsync(Device device, TimeContainer container, CancellationToken cancellationToken)
    {
        IModbusMaster master = CreateModbusMaster(device, DefaultTimeout);
        try
        {
            device.OpenPort();
            var service = CreateTimeContainer(CreateModbusConnection(device), container);
            var time = await service.GetTime(master);
            return new RealDateTime(time.DateTime, time.TimeZoneOffset);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            // Unlike IsPasswordMatch, the offline exception for clock failures has an empty
            // message. The cause is kept as the inner exception.
            throw new DeviceOfflineException(string.Empty, e);
        }
        finally
        {
            master.Dispose();
            device.TryClosePort();
        }
    }

    public override async Task WriteDateTimeAsync(RealDateTime dateTime, Device device, TimeContainer container, CancellationToken cancellationToken)
    {
        IModbusMaster master = CreateModbusMaster(device, DefaultTimeout);
        try
        {
            device.OpenPort();

            var service = CreateTimeContainer(CreateModbusConnection(device), container);
            var time = new MxTime(dateTime.Date, dateTime.TimeZone);
            await service.SetTime(master, time);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            throw new DeviceOfflineException(string.Empty, e);
        }
        finally
        {
            master.Dispose();
            device.TryClosePort();
        }
    }

    public override IModbusMaster CreateModbusMaster(Device device, int timeout = -1)
    {
        // The port is opened before the RTU master is wrapped around device.SerialPort. A timeout
        // of -1 means 1500 ms.
        device.TryOpenPort();

        var master = ModbusSerialMaster.CreateRtu(device.SerialPort);
        master.Transport.WriteTimeout = timeout == -1 ? DefaultTimeout : timeout;
        master.Transport.ReadTimeout = timeout == -1 ? DefaultTimeout : timeout;
        return master;
    }

    public override ModbusConnection CreateModbusConnection(Device device)
    {
        // The slave address comes from the device's AddressDevice, cast to byte, and the same
        // value is used for tunnel requests.
        return new ModbusConnection((byte) device.AddressDevice, new MxDesCrypter());
    }

    public override PrmTunnelRequest CreatePrmTunnelRequest(IEnumerable<byte> data, ushort packageNumber, Device device)
    {
        return new PrmTunnelRequest(data, packageNumber, (byte) device.AddressDevice);
    }

    public override void Disconnect(Device device)
    {
        // Closes the port only when it is open; otherwise nothing happens.
        if (device.SerialPort.IsOpen)
            device.TryClosePort();
    }
}
