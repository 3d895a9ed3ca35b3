/*
 * Talks Modbus to a device over its TCP connection. Every read, write, password check and clock
 * operation first makes sure the device's TcpManager is connected. It then builds a
 * ModbusConnection with the fixed slave address 1 and reuses the master held by TcpManager.
 * Identification tries the device's Ethernet discovering services in order. A failed connect
 * becomes DeviceOfflineException, and the clock methods also wrap IOException and
 * InvalidOperationException into it. The connection stays open after each call and is closed only
 * by Disconnect.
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
/// Связует Ethernet на рабочей станции с устройством
/// </summary>
[Serializable]
public sealed class EthernetConnectionService : BaseConnectionService, IConnectToDeviceService
{
    /// <summary>
    /// Ethernet requests and tunnel requests always use slave address 1, whatever address the
    /// device itself has.
    /// </summary>
    private const byte SlaveAddress = 1;
    /// <summary>
    /// Read and write timeout in milliseconds. It is applied when CreateModbusMaster gets -1 or
    /// WriteFileByModbus gets the default 0.
    /// </summary>
    private const int DefaultTimeout = 3500;

    public override async Task<bool> IdentificationDeviceAsync(Device device, CancellationToken cancellationToken)
    {
        foreach (var service in device.EthernetDiscoveringServices)
        {
            // The first service that recognizes the device wins and the rest are not tried. That
            // service is handed to PutEthernetDiscoveringServiceToTop before true is returned.
            // False is returned only when every service fails or the list is empty.
            if (await service.DiscoverDeviceAsync(device, cancellationToken).WithAggregatedExceptions())
            {
                device.PutEthernetDiscoveringServiceToTop(service);
                return true;
            }
        }

        return false;
    }

    public override bool IdentificationDevice(Device device)
    {
        // Any stops at the first service that recognizes the device. Unlike the async variant,
        // this one does not reorder the services.
        return device.EthernetDiscoveringServices.Any(s => s.DiscoverDevice(device));
    }

    public override BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device,
        DeviceDescription deviceDescription)
    {
        // Select is lazy, so the services are asked one at a time until one returns a non-null
        // switching service. If none does, First throws InvalidOperationException.
        return device.EthernetDiscoveringServices
            .Select(item => item.DetectSwitchingDeviceService(device, deviceDescription))
            .First(item => item != null);
    }

    public override Task WriteFileByModbus(Device device, Stream stream, ushort fileAddress,
        Action<int> progressReporter, string password, CancellationToken token, int timeout = default)
    {
        // The whole stream is buffered, so its length must fit in an int; the stream position is
        // expected to be at the start.
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        var byteFile = memory.ToArray();

        // A timeout of 0 becomes 3500 ms and any other value passes through unchanged; for
        // example, 10000 stays 10000.
        return WriteDataByModbus(byteFile, device, fileAddress, password,
            timeout == default ? DefaultTimeout : timeout, progressReporter, token);
    }

    public override string GetConnectionName(Device device)
    {
        return "IP " + device.IpAddress;
    }

    public override async Task<TValue> ReadParameter<TValue>(Device device, ushort register, ushort dataLength,
        IModbusValueConverter<TValue> converter, CancellationToken token = default)
    {
        // Connects first so that the shared master fetched below belongs to a live connection.
        await TryConnectIfNeededAsync(device, token);
        var connection = CreateModbusConnection(device);
        var master = CreateModbusMaster(device, DefaultTimeout);
        return await connection.ReadParameter(master, register, dataLength, converter, token);
    }

    public override async Task WriteParameter<TValue>(TValue data, ushort register, IModbusValueConverter<TValue> converter, Device device, CancellationToken token = default)
    {
        await TryConnectIfNeededAsync(device, token);
        var connection = CreateModbusConnection(device);
        var master = CreateModbusMaster(device, DefaultTimeout);
        await connection.WriteParameter(data, master, register, converter, token);
    }

    public override async Task WriteParameter(byte[] data, ushort register, Device device, CancellationToken token = default)
    {
        await TryConnectIfNeededAsync(device, token);
        var connection = CreateModbusConnection(device);
        var master = CreateModbusMaster(device, DefaultTimeout);
        await connection.WriteParameter(data, master, register, token);
    }

    public override ModbusConnection CreateModbusConnection(Device device)
    {
        // Each call builds a fresh connection with a new MxDesCrypter. The device argument does
        // not affect the slave address.
        return new ModbusConnection(SlaveAddress, new MxDesCrypter());
    }

    public override PrmTunnelRequest CreatePrmTunnelRequest(IEnumerable<byte> data, ushort packageNumber, Device device)
    {
        return new PrmTunnelRequest(data, packageNumber, SlaveAddress);
    }

    public override IModbusMaster CreateModbusMaster(Device device, int timeout = -1)
    {
        var master = device.TcpManager.CurrentCommunication;
        // The timeouts are written onto the shared master, so they stay in effect until this
        // method is called again. A timeout of -1 maps to 3500 ms.
        master.Transport.WriteTimeout = timeout == -1 ? DefaultTimeout : timeout;
        master.Transport.ReadTimeout = timeout == -1 ? DefaultTimeout : timeout;
        return master;
    }

    public override async Task<bool> IsPasswordMatch(string password, Device device, CancellationToken cancellationToken)
    {
        await TryConnectIfNeededAsync(device, cancellationToken);
        IModbusMaster master = CreateModbusMaster(device, DefaultTimeout);
        ModbusConnection connection = CreateModbusConnection(device);
        return await IsPasswordMatch(password, connection, master, cancellationToken);
    }

    public override async Task<RealDateTime> ReadDateTimeAsync(Device device, TimeContainer container, CancellationToken cancellationToken)
    {
        try
        {
            await TryConnectIfNeededAsync(device, cancellationToken);

            var service = CreateTimeContainer(CreateModbusConnection(device), container);
            // The master is the shared one of TcpManager, which owns it: it is not disposed here.
            var master = CreateModbusMaster(device, DefaultTimeout);
            var time = await service.GetTime(master);
            return new RealDateTime(time.DateTime, time.TimeZoneOffset);
        }
        catch (Exception e) when (e is IOException or InvalidOperationException)
        {
            // The offline exception here has an empty message, unlike the resource text used when
            // connecting fails. The original error is kept as the inner exception.
            throw new DeviceOfflineException(string.Empty, e);
        }
    }

    public override async Task WriteDateTimeAsync(RealDateTime dateTime, Device device, TimeContainer container, CancellationToken cancellationToken)
    {
        try
        {
            await TryConnectIfNeededAsync(device, cancellationToken);

            var service = CreateTimeContainer(CreateModbusConnection(device), container);
            var time = new MxTime(dateTime.Date, dateTime.TimeZone);
            var master = CreateModbusMaster(device, DefaultTimeout);
            await service.SetTime(master, time);
        }
        catch (Exception e) when (e is IOException or InvalidOperationException)
        {
            throw new DeviceOfflineException(string.Empty, e);
        }
    }

    public override void Disconnect(Device device)
    {
        // Does nothing when the device is already disconnected.
        if (device.TcpManager.IsConnected)
            device.TcpManager.Disconnect();
    }

    private static async Task TryConnectIfNeededAsync(Device device, CancellationToken cancellationToken)
    {
        // A connect attempt is made only when there is no connection. A failed attempt throws
        // DeviceOfflineException with the reconnect-and-repeat message, so callers never continue
        // on a dead connection.
        if (!device.TcpManager.IsConnected)
        {
            var isConnected = await device.TcpManager.TryConnectAsync(cancellationToken);
            if (!isConnected)
                throw new DeviceOfflineException(Resources.DeviceOfflineReconnectAndRepeatOperation);
        }
    }

    private async Task WriteDataByModbus(byte[] data, Device device, ushort register, string password,
        int timeout,
        Action<int>? progressReporter = null, CancellationToken token = default)
    {
        await TryConnectIfNeededAsync(device, token);
        // Receives an already resolved timeout from WriteFileByModbus and sets it on the shared
        // master for this file transfer.
        await CreateModbusConnection(device)
            .WriteFile(data, CreateModbusMaster(device, timeout), register, password, token, progressReporter);
    }
}
