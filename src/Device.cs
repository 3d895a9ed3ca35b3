/*
 * Represents one device reached over a serial port or Modbus TCP. It holds the port settings, the
 * device address and a few protocol parameters, and passes connection-specific work
 * (identification, file writes, clock access, disconnection) to a connection service that can be
 * replaced. A single parameter goes through ParameterIO: OwenProtocol encodes it, the
 * request-response channel sends it with retries, and the reply is decoded back into the
 * parameter's Value or Error. The Open* methods wrap that exchange in opening and closing the port
 * under one lock. Switching the logic on or off writes plc.l, sends LOAD and then waits for a
 * reboot.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using Modbus.Device;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AQteck.TransportLevel;
using AQteck.TransportLevel.Converters;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using TransportLevel = AQteck.TransportLevel;

namespace ProgramRelayFBD
{
	/// <summary>
	/// After binary deserialization every [NonSerialized] field below comes back as null or false,
	/// because no constructor runs; that includes the port, the locks and the protocol objects.
	/// </summary>
	[Serializable]
	public sealed class Device : IDisposable, ICloneable, IParametersCommunication, IDevice
	{
		/// <summary>
		/// Shared by the public constructor and Clone, so it builds no RequestResponseCommunication
		/// itself; each caller supplies _communication afterwards.
		/// </summary>
		private Device(SerialPort serialPort, RebootDeviceStrategyFactory rebootDeviceStrategyFactory, OwenProtocol owenProtocol)
		{
			if (serialPort is null)
			{
				throw new ArgumentNullException(nameof(serialPort));
			}
			_serialPort = serialPort;

			// The Modbus RTU master runs over the same SerialPort that the Owen request-response
			// channel uses, so both protocols share one physical connection.
			_modbusSerialMaster = ModbusSerialMaster.CreateRtu(serialPort);

			_tcpManager = new TcpCommunicationManager(System.Net.IPAddress.Parse(IpAddress), 502);
			
			// Serial is the default connection service; the ConnectionService setter can replace
			// it later.
			_connectionService = new SerialPortConnectionService();

			_rebootDeviceStrategyFactory = rebootDeviceStrategyFactory;

			_owenProtocol = owenProtocol;

			// List order sets the order in which the discovery services are tried; the PutTo…Top
			// methods promote whichever one last succeeded.
			_discoveringSerialDeviceServices = new List<IDiscoveringDeviceService>
			{
				new DiscoverJalmenexDeviceService(),
				new DiscoverModbusSerialPortDeviceService(_modbusSerialMaster),
			};

			_discoveringTcpDeviceServices = new List<IDiscoveringDeviceService>
			{
				new DiscoverModbusTcpDeviceService(_tcpManager),
			};
		}

		public Device()
			: this(CreateSerialPort(), new RebootDeviceStrategyFactory(), new OwenProtocol())
		{
			_communication = new RequestResponseCommunication(_serialPort);
			// Only an instance built here owns the port and the Modbus master, so Dispose releases
			// them; clones share both and leave them alone.
			_ownsSerialPort = true;
		}

		public async Task WriteFileByModbus(Stream stream, ushort fileAddress,
			Action<int> progressReporter, string password, CancellationToken token, int timeout = default)
		{
			try
			{
				await _connectionService.WriteFileByModbus(this, stream, fileAddress, progressReporter, password,
					token, timeout);
			}
			catch (Exception e) when(e is IOException || e is TimeoutException
			                                          || e is InvalidOperationException || e is Modbus.SlaveException)
			{
				// The address is printed in hex, so fileAddress 26 shows as "0x1A".
				throw new DeviceOfflineException(
					$"{Properties.Resources.DeviceModbusFileWriteError} 0x{fileAddress:X}", e);
			}
		}

		public async Task<bool> IsPasswordMatch(string password, CancellationToken token)
		{
			return await _connectionService.IsPasswordMatch(password, this, token);
		}

		internal string GetConnectionName()
		{
			return _connectionService.GetConnectionName(this);
		}

		public BaseConnectionService ConnectionService
		{
			get => _connectionService;
			set
			{
				// GetConnectionName asks the current service, so changing the service changes the
				// displayed name; subscribers are told immediately.
				_connectionService = value ?? throw new ArgumentNullException(nameof(value));

				CurrentConnectionNameChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		internal RebootDeviceStrategyFactory RebootDeviceStrategyFactory => _rebootDeviceStrategyFactory;

		[field: NonSerialized] public event EventHandler CurrentConnectionNameChanged;

		internal IEnumerable<IDiscoveringDeviceService> GetSerialPortDiscoveringServices()
		{
			return _discoveringSerialDeviceServices;
		}

		internal IEnumerable<IDiscoveringDeviceService> EthernetDiscoveringServices => _discoveringTcpDeviceServices;

		/// <summary>
		/// Promotes a discovery service without changing the others' relative order: with
		/// [Jalmenex, Modbus], promoting Modbus gives [Modbus, Jalmenex]. A service not in the list
		/// throws; one already first is left where it is.
		/// </summary>
		internal void PutSerialPortDiscoveringServiceToTop(IDiscoveringDeviceService service)
		{
			var i = _discoveringSerialDeviceServices.IndexOf(service);

			switch (i)
			{
				case -1:
					throw new InvalidOperationException();
				case 0:
					return;
				default:
					_discoveringSerialDeviceServices.RemoveAt(i);
					_discoveringSerialDeviceServices.Insert(0, service);
					break;
			}
		}

		internal void PutEthernetDiscoveringServiceToTop(IDiscoveringDeviceService service)
		{
			var i = _discoveringTcpDeviceServices.IndexOf(service);

			switch (i)
			{
				case -1:
					throw new InvalidOperationException();
				case 0:
					return;
				default:
					_discoveringTcpDeviceServices.RemoveAt(i);
					_discoveringTcpDeviceServices.Insert(0, service);
					break;
			}
		}

		private static SerialPort CreateSerialPort()
		{
			// Read and write timeouts both use ReadTimeout (500 ms). Text is encoded with Windows
			// code page 1251.
			return new SerialPort
			{
				ReadTimeout = ReadTimeout,
				WriteTimeout = ReadTimeout,
				Handshake = Handshake.None,
				Encoding = System.Text.Encoding.GetEncoding(1251),
				// DiscardNull (false) and ParityReplace (0) are not set: Mono's serial port throws when either is set at all.
				RtsEnable = false,
				DtrEnable = false
			};
		}

		internal SerialPort SerialPort => _serialPort;

		/// <summary>
		/// plc.l and DEV are created lazily on first access, so dev and plc_l may still be null,
		/// and Clone copies them with ?.
		/// </summary>
		public Parameter PlcL => plc_l ?? (plc_l = new Parameter("plc.l", typeof(byte)));

		public Parameter Sbit => sbit;

		public Parameter Bps => bps;

		public Parameter Addr => addr;

		public Parameter Dev => dev ?? (dev = new Parameter("DEV", typeof(string)));

		public Parameter Ver => ver;

		[field: NonSerialized] public string SerialNumber { get; set; }

		public string PortName
		{
			get => _serialPort.PortName;
			set
			{
				// The comparison ignores case, so "com3" and "COM3" count as the same port and
				// cause no close or event.
				if (string.Equals(_serialPort.PortName, value, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}
				// The port is closed before renaming because SerialPort refuses a PortName change
				// while it is open; TryClosePort swallows close errors.
				TryClosePort();
				_serialPort.PortName = value;

				CurrentConnectionNameChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public int BaudRate
		{
			get => _serialPort.BaudRate;
			set => _serialPort.BaudRate = value;
		}

		public int DataBits
		{
			get => _serialPort.DataBits;
			set => _serialPort.DataBits = value;
		}

		public Parity Parity
		{
			get => _serialPort.Parity;
			set => _serialPort.Parity = value;
		}

		public SettingSerialPort.StopBits StopBits
		{
			get
			{
				// Any System.IO.Ports value other than One, OnePointFive or Two, such as
				// StopBits.None, is reported as SettingSerialPort.StopBits.None.
				switch (_serialPort.StopBits)
				{
					case System.IO.Ports.StopBits.One:
						return SettingSerialPort.StopBits.stop_1;
					case System.IO.Ports.StopBits.OnePointFive:
						return SettingSerialPort.StopBits.stop_15;
					case System.IO.Ports.StopBits.Two:
						return SettingSerialPort.StopBits.stop_2;
					default:
						return SettingSerialPort.StopBits.None;
				}
			}
			set
			{
				switch (value)
				{
					case SettingSerialPort.StopBits.stop_1:
						_serialPort.StopBits = System.IO.Ports.StopBits.One;
						return;
					case SettingSerialPort.StopBits.stop_15:
						_serialPort.StopBits = System.IO.Ports.StopBits.OnePointFive;
						return;
					case SettingSerialPort.StopBits.stop_2:
						_serialPort.StopBits = System.IO.Ports.StopBits.Two;
						return;
					// SettingSerialPort.StopBits.None and unknown values leave the port's stop
					// bits unchanged.
					default:
						return;
				}
			}
		}

		public int AddressDevice
		{
			// The address is inserted into every Owen frame built by CodeInData; it defaults to
			// 16.
			get => addressDevice;
			set => addressDevice = value;
		}

		public string IpAddress
		{
			get => _ipAddress;
			set
			{
				// The text is stored even when it does not parse. The TCP manager is only pointed
				// at a parsable address and otherwise keeps its previous IP.
				_ipAddress = value;

				if (System.Net.IPAddress.TryParse(_ipAddress, out var ip))
				{
					_tcpManager.CurrentIp = ip;
				}
			}
		}

		public TcpCommunicationManager TcpManager => _tcpManager;

		public Task WriteDateTimeAsync(TimeContainer container, RealDateTime dateTime,
			CancellationToken token = default)
		{
			return _connectionService.WriteDateTimeAsync(dateTime, this, container, token);
		}

		public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte)
		{
			// Reads until endByte arrives or the channel gives up; any received bytes count as
			// success.
			dataReceive = _communication.Transmite(dataSend, endByte).ToArray();
			return dataReceive.Length > 0;
		}

		public bool TestConnection(out string str)
		{
			// On success, reports whatever Dev holds after identification; on failure, reports
			// Dev's error text.
			if (IdentificationDevice())
			{
				str = Dev.Value;
				return true;
			}
			str = Dev.Error;
			return false;
		}

		internal BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Owen.ProgrammableRelay.DeviceDescription deviceDescription)
		{
			if (deviceDescription is null)
			{
				throw new ArgumentNullException(nameof(deviceDescription));
			}
			return _connectionService.DetectSwitchingDeviceService(this, deviceDescription);
		}

		internal async Task UpdateIpCommunication(System.Net.IPAddress ipAddress)
		{
			// Goes through the setter so CurrentIp is updated first; the TCP link is then rebuilt
			// on port 502 with no cancellation.
			IpAddress = ipAddress.ToString();

			await _tcpManager.SetNewCommunicationAsync(ipAddress, 502, default(CancellationToken));
		}

		public bool OpenAndTestConnection()
		{
			var lockTaken = false;
			try
			{
				// lockTaken lets finally release the monitor only if Enter actually acquired it.
				Monitor.Enter(_lockTransaction, ref lockTaken);
				if (IdentificationDevice())
				{
					return true;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(_lockTransaction);
				}
			}

			return false;
		}

		public async Task<bool> OpenAndTestConnectionAsync(CancellationToken cancellationToken)
		{
			return await IdentificationDeviceAsync(cancellationToken).WithAggregatedExceptions();
		}

		private async Task<bool> IdentificationDeviceAsync(CancellationToken cancellationToken)
		{
			return await _connectionService.IdentificationDeviceAsync(this, cancellationToken);
		}

		private bool IdentificationDevice()
		{
			return _connectionService.IdentificationDevice(this);
		}

		internal IEnumerable<byte> CodeInData(Parameter p, ReadWriteMode mode)
		{
			// Error is cleared before encoding, so a later failure in ParameterIO is the only
			// error left on the parameter.
			p.Error = string.Empty;
			var text = p.Value;
			try
			{
				return _owenProtocol.CodeInData(p.HashCode, text, p.HasIndex, p.Index, addressDevice,
					Converters.GetValueConverterByType(p.TypeParameter), mode);
			}
			catch (ArgumentException ex)
			{
				throw new InvalidOperationException(Resources.String148, ex);
			}
			catch (FormatException ex)
			{
				// An empty value is reported as an ArgumentException with its own message; a
				// malformed non-empty value becomes the generic InvalidOperationException. The
				// sibling ArgumentException catch does not intercept this throw.
				if (string.IsNullOrEmpty(text))
				{
					throw new ArgumentException(Resources.String303, ex);
				}
				throw new InvalidOperationException(Resources.String148, ex);
			}
			catch (OverflowException ex)
			{
				throw new InvalidOperationException(Resources.String148, ex);
			}
		}

		internal void DecodeOutData(Parameter p, IEnumerable<byte> data)
		{
			// The reply is decoded by the parameter's hash and index, converted through the
			// converter for its type, and stored back as text in Value.
			p.Value = Converters.GetValueConverterByType(p.TypeParameter)
				.ConvertTo(_owenProtocol.DecodeOutData(data, p.HashCode, p.HasIndex)).ToString();
		}

		private bool ParameterIO(Parameter p, ReadWriteMode mode)
		{
			// Writing a read-only parameter counts as success and sends nothing.
			if (mode == ReadWriteMode.Write && p.ReadOnly)
			{
				return true;
			}
			try
			{
				// critical allows only one parameter exchange at a time on _communication,
				// including exchanges from the logic methods that do not take _lockTransaction.
				Monitor.Enter(critical);
				// Up to three attempts, each ending its reply at byte 13. Empty replies on
				// attempts 0 and 1 retry; on attempt 2 the DeviceOfflineException is caught below,
				// so the caller sees false with that message in Error, not an exception.
				for (var i = 0; i < 3; i++)
				{
					IList<byte> list;
					if ((list = _communication.Transmite(CodeInData(p, mode), 13))
						.Count > 0)
					{
						DecodeOutData(p, list);
						// The pause happens while critical is still held, so the next exchange on
						// this device waits at least 100 ms.
						Thread.Sleep(100);
						return true;
					}
					if (i > 1)
					{
						throw new DeviceOfflineException(Resources.AnyDeviceNotFound);
					}
				}
			}
			catch (IndexOutOfRangeException)
			{
				// Handled before the general catch so that index errors get their own message.
				p.Error = Resources.String153;
			}
			catch (Exception ex)
			{
				p.Error = ex.Message;
			}
			finally
			{
				Monitor.Exit(critical);
			}

			if (mode == ReadWriteMode.Read)
			{
				// A failed read leaves Value empty rather than stale; a failed write keeps the
				// value the caller set.
				p.Value = string.Empty;
			}
			return false;
		}

		public bool WriteParameter(Parameter p)
		{
			return ParameterIO(p, ReadWriteMode.Write);
		}

		public bool OpenAndRead(Parameter p)
		{
			var lockTaken = false;
			try
			{
				Monitor.Enter(_lockTransaction, ref lockTaken);
				OpenPort();
				var result = ReadParameter(p);
				ClosePort();
				return result;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(_lockTransaction);
				}
			}
		}

		public bool OpenAndRead(IEnumerable<Parameter> parameters)
		{
			var lockTaken = false;
			try
			{
				var result = true;
				Monitor.Enter(_lockTransaction, ref lockTaken);
				OpenPort();
				// Every parameter is read even after a failure; the result is false if any read
				// failed, and true for an empty list.
				foreach (var p in parameters)
				{
					if (!ReadParameter(p))
					{
						result = false;
					}
				}
				ClosePort();
				return result;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(_lockTransaction);
				}
			}
		}

		public bool OpenAndWrite(Parameter p)
		{
			var lockTaken = false;
			try
			{
				Monitor.Enter(_lockTransaction, ref lockTaken);
				OpenPort();
				var result = ParameterIO(p, ReadWriteMode.Write);
				ClosePort();
				return result;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(_lockTransaction);
				}
			}
		}

		/// <summary>
		/// This is an iterator: the lock, OpenPort and each write run only as the caller
		/// enumerates. The lock is held between yields, and the port closes only when enumeration
		/// reaches the end; stopping early still releases the lock through finally.
		/// </summary>
		public IEnumerable<bool> OpenAndWrite(IEnumerable<Parameter> parameters)
		{
			var lockTaken = false;
			try
			{
				Monitor.Enter(_lockTransaction, ref lockTaken);
				OpenPort();
				foreach (var p in parameters)
				{
					yield return ParameterIO(p, ReadWriteMode.Write);
				}
				ClosePort();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(_lockTransaction);
				}
			}
		}

		public bool ResetParameter(Parameter p)
		{
			// Value is replaced with the default even for a read-only parameter, which ParameterIO
			// then treats as written without sending.
			p.Value = p.DefaultValue;
			return ParameterIO(p, ReadWriteMode.Write);
		}

		public bool ReadParameter(Parameter p)
		{
			return ParameterIO(p, ReadWriteMode.Read);
		}

		public void OpenPort()
		{
			if (!_serialPort.IsOpen)
			{
				_serialPort.Open();
			}
		}

		internal void ClosePort()
		{
			_serialPort.Close();
		}

		/// <summary>
		/// Any exception from Open is swallowed; the caller only sees false.
		/// </summary>
		public bool TryOpenPort()
		{
			try
			{
				OpenPort();
				return true;
			}
			catch
			{
			}
			return false;
		}

		public bool TryClosePort()
		{
			try
			{
				// A port that is already closed counts as success.
				if (!_serialPort.IsOpen)
				{
					return true;
				}
				ClosePort();
				return true;
			}
			catch
			{
			}
			return false;
		}

		public void SendLoadCmd()
		{
			SendLoadCmd(false);
		}

		public void SendLoadCmd(bool isChecking)
		{
			// LOAD is written as the byte 0 through the normal parameter path, with retries and
			// the read-only check.
			var parameter = new Parameter("LOAD", typeof(byte))
			{
				Value = "0"
			};
			// With isChecking, a failed write throws only when it left an error message; otherwise
			// failures are silent.
			if (!WriteParameter(parameter) && isChecking && !string.IsNullOrEmpty(parameter.Error))
			{
				throw new InvalidOperationException(Resources.String421, new ArgumentException(parameter.Error));
			}
		}

		internal void DisableLogic(Owen.ProgrammableRelay.DeviceDescription deviceDescription)
		{
			var p = PlcL;
			lock (lockLogic)
			{
				var isRead = ReadParameter(p);
				// Returns without writing when the device reports error code 40
				// (ParameterNotFound) for plc.l, or when plc.l already reads "0". Any other read
				// failure falls through to the write.
				if ((!isRead && _owenProtocol.GetLastError() == ParameterNotFound) ||
				    (isRead && string.Equals(p.Value, "0", StringComparison.Ordinal)))
				{
					return;
				}
				p.Value = "0";
				if (!WriteParameter(PlcL))
				{
					throw new InvalidOperationException(string.Format(Resources.String266, string.Empty));
				}
				// The reboot strategy is created before LOAD is sent, so the wait begins right
				// after the command. Disabling passes 15 to WaitingReboot; EnableLogic passes 7.
				var rebootDeviceStrategy = _rebootDeviceStrategyFactory.Create(deviceDescription);
				SendLoadCmd(true);
				if (!rebootDeviceStrategy.WaitingReboot(this, 15))
				{
					throw new InvalidOperationException(Resources.String334);
				}
			}
		}

		public void EnableLogic(Owen.ProgrammableRelay.DeviceDescription deviceDescription)
		{
			var p = PlcL;
			// lockLogic keeps enable and disable from interleaving their read–write–LOAD–wait
			// sequences.
			lock (lockLogic)
			{
				var isRead = ReadParameter(p);
				if ((!isRead && _owenProtocol.GetLastError() == ParameterNotFound) ||
				    (isRead && string.Equals(p.Value, "1", StringComparison.Ordinal)))
				{
					return;
				}
				p.Value = "1";
				if (!WriteParameter(p))
				{
					throw new InvalidOperationException(Resources.String422);
				}
				var rebootDeviceStrategy = _rebootDeviceStrategyFactory.Create(deviceDescription);
				SendLoadCmd(true);
				if (!rebootDeviceStrategy.WaitingReboot(this, 7))
				{
					throw new InvalidOperationException(Resources.String334);
				}
			}
		}

		public void CloseConnection()
		{
			_connectionService.Disconnect(this);
		}

		internal uint GetLastError()
		{
			return _owenProtocol.GetLastError();
		}

		public Task<RealDateTime> ReadDateTimeAsync(TimeContainer container,
			CancellationToken token = default)
		{
			return _connectionService.ReadDateTimeAsync(this, container, token);
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			try
			{
				// Only the instance that created the port disposes the port and the Modbus master;
				// each instance always disposes its own TCP manager.
				if (_ownsSerialPort)
				{
					_modbusSerialMaster.Dispose();
				}
				_tcpManager.Dispose();
				if (_ownsSerialPort)
				{
					_serialPort.Dispose();
				}
			}
			catch (IOException)
			{
			}
			_disposed = true;
		}

		public object Clone()
		{
			// The copy shares this instance's port and request-response channel but does not own
			// them. It builds its own Modbus master, TCP manager, discovery lists and default
			// serial connection service, and IpAddress and AddressDevice start at their defaults.
			return new Device(_serialPort, _rebootDeviceStrategyFactory, _owenProtocol)
			{
				dev = (Parameter) dev?.Clone(),
				ver = (Parameter) ver.Clone(),
				addr = (Parameter) addr.Clone(),
				bps = (Parameter) bps.Clone(),
				sbit = (Parameter) sbit.Clone(),
				plc_l = (Parameter) plc_l?.Clone(),
				_communication = _communication
			};
		}

		[NonSerialized] private readonly SerialPort _serialPort;

		private int addressDevice = 16;

		private Parameter ver = new Parameter("VER", typeof(string));

		private Parameter dev;

		private Parameter addr = new Parameter("Addr", typeof(byte));

		private Parameter bps = new Parameter("bPS", typeof(uint));

		private Parameter sbit = new Parameter("Sbit", typeof(byte));

		/// <summary>
		/// Protects single parameter exchanges in ParameterIO.
		/// </summary>
		[NonSerialized] private readonly object critical = new object();

		private Parameter plc_l;

		[NonSerialized] private readonly object lockLogic = new object();

		[NonSerialized] private readonly RebootDeviceStrategyFactory _rebootDeviceStrategyFactory;

		[NonSerialized] private RequestResponseCommunication _communication;

		[NonSerialized] private readonly OwenProtocol _owenProtocol;

		/// <summary>
		/// Protects open-exchange-close sequences in the Open* methods.
		/// </summary>
		[NonSerialized] private readonly object _lockTransaction = new object();

		[NonSerialized] private bool _disposed;

		[NonSerialized] private bool _ownsSerialPort;

		/// <summary>
		/// Milliseconds, used for both the read and write timeouts of the created port.
		/// </summary>
		internal const int ReadTimeout = 500;

		/// <summary>
		/// Protocol error code compared with GetLastError to detect a device without plc.l.
		/// </summary>
		public const uint ParameterNotFound = 40u;

		private string _mainConnection;

		private readonly IList<IDiscoveringDeviceService> _discoveringSerialDeviceServices;

		private readonly IList<IDiscoveringDeviceService> _discoveringTcpDeviceServices;

		[NonSerialized] private readonly ModbusSerialMaster _modbusSerialMaster;

		private readonly TcpCommunicationManager _tcpManager;

		private BaseConnectionService _connectionService;

		/// <summary>
		/// Read by the constructor before any setter runs, so TCP starts on loopback.
		/// </summary>
		private string _ipAddress = System.Net.IPAddress.Loopback.ToString();
	}
}
