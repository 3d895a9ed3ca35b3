/*
 * Abstract base for device connection services. It declares identification, Modbus file and
 * parameter transfer, password checks, clock access, tunnel requests and disconnecting. XmlInclude
 * lets XML serialization store an instance as the Ethernet or serial-port subclass. Subclasses
 * share two static helpers: a password check built on reading a file, and construction of a time
 * service from a TimeContainer's registers.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Modbus;
using Modbus.Device;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.MxProtocolCommon;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.DataConverters;
using Owen.MxProtocolCommon.Services;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Services;

[Serializable]
[XmlInclude(typeof(EthernetConnectionService))]
[XmlInclude(typeof(SerialPortConnectionService))]
public abstract class BaseConnectionService
{
	public abstract Task<bool> IdentificationDeviceAsync(Device device, CancellationToken cancellationToken);
	public abstract bool IdentificationDevice(Device device);
	public abstract BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device,
	DeviceDescription deviceDescription);
	public abstract Task WriteFileByModbus(Device device, Stream stream, ushort fileAddress, Action<int> progressReporter, string password, CancellationToken token,int timeout=0);
	public abstract string GetConnectionName(Device device);
	public abstract Task<bool> IsPasswordMatch(string password, Device device, CancellationToken cancellationToken);
	public abstract Task<RealDateTime> ReadDateTimeAsync(Device device, TimeContainer container,
		CancellationToken cancellationToken);
	public abstract Task WriteDateTimeAsync(RealDateTime dateTime, Device device, TimeContainer container,
		CancellationToken cancellationToken);
	public abstract Task<TValue> ReadParameter<TValue>(Device device, ushort register, ushort dataLength,
	IModbusValueConverter<TValue> converter,CancellationToken token=default);
	public abstract Task WriteParameter<TValue>(TValue data, ushort register, IModbusValueConverter<TValue> converter,
		Device device, CancellationToken token = default);
	public abstract Task WriteParameter(byte[] data, ushort register, Device device, CancellationToken token = default);
	public abstract IModbusMaster CreateModbusMaster(Device device,int timeout=-1);
	public abstract ModbusConnection CreateModbusConnection(Device device);
	public abstract PrmTunnelRequest CreatePrmTunnelRequest(IEnumerable<byte> data,
		ushort packageNumber, Device device
	);
	public abstract void Disconnect(Device device);
	/// <summary>
	/// A successful read of file 1 with the password means the password matches. A
	/// CryptographicException as the innermost cause means it does not. Connection-level failures
	/// become DeviceOfflineException.
	/// </summary>
	protected static async Task<bool> IsPasswordMatch(string password, ModbusConnection connection, IModbusMaster master,
		CancellationToken token = default)
	{
		// Only AggregateException is handled here; any other exception type propagates unchanged.
		try
		{
			await connection.ReadFile(master, 1, password, token).WithAggregatedExceptions();
			return true;
		}
		catch (AggregateException aggregateException)
		{
			// Flattening before taking the base exception lets nested aggregates be classified by
			// their innermost cause.
			var baseException = aggregateException.Flatten().GetBaseException();

			if(baseException is CryptographicException)
			{
				return false;
			}

			// IO, invalid-operation, timeout and Modbus slave errors are reported as the device
			// being offline, with the original kept as the inner exception.
			if(baseException is IOException or InvalidOperationException or TimeoutException or SlaveException)
			{
				throw new DeviceOfflineException(Resources.DeviceOfflineReconnectAndRepeatOperation, baseException);
			}

			// Any other cause rethrows the original AggregateException with its stack trace
			// intact.
			throw;
		}
	}

	/// <summary>
	/// Binds a TimeServiceContainer30 to the connection, passing the container's read, write,
	/// time-zone and trigger registers followed by the write, read and time-zone value sizes.
	/// </summary>
	protected static IMxTimeService CreateTimeContainer(ModbusConnection connection, TimeContainer container) =>
		new TimeServiceContainer30(
			connection,
			container.TimeReadModbusRegister,
			container.TimeWriteReadModbusRegister,
			container.TimeZoneModbusRegister,
			container.TriggerModbusRegister,
			container.TimeWriteValueSize,
			container.TimeReadValueSize,
			container.TimeZoneValueSize
		);
}
