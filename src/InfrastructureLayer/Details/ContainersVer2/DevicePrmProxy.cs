/*
 * Exposes a module in slot 1 or 2 of a main device as an IDevice of its own, sending every
 * transport call through the wrapped main device and its connection service. Name and version are
 * read from per-slot register blocks, and connection tests and OpenAndRead use them to tell
 * whether a module answers. A module firmware write goes through a tunnel. A load command text is
 * written first, then the file's length-prefixed packets are sent one by one, and success is
 * confirmed by polling the version until it reads back non-blank. Operations the wrapper does not
 * offer at slot level throw NotSupportedException.
 */
using Modbus.Device;
using Owen.MxProtocolCommon;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.DataConverters;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using System.IO.Ports;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System.Text;
using AQteck.TransportLevel;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    internal sealed class DevicePrmProxy : IDevice
    {
        private readonly Device _mainDevice;
        private readonly uint _slotNumber;
        /// <summary>
        /// Device name put into the firmware failure message.
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// Code page number handed to Encoding.GetEncoding when the load command text is built.
        /// </summary>
        private readonly int _encoding;
        /// <summary>
        /// Dev and Ver are matched by reference in OpenAndRead, so callers must pass these very
        /// instances to have them read.
        /// </summary>
        public Parameter Dev { get; } = new Parameter();
        public Parameter Ver { get; } = new Parameter();

        public DevicePrmProxy(Device mainDevice, uint slotNumber, string name, int encoding)
        {
            _mainDevice = mainDevice ?? throw new ArgumentNullException(nameof(mainDevice));
            _slotNumber = slotNumber;
            _name = name;
            _encoding = encoding;
        }

        /// <summary>
        /// Addresses other than 144 are passed straight to the main device. For 144, an
        /// OperationCanceledException is rethrown unchanged. Any other failure, including a module
        /// that never reports a version afterwards, is wrapped in DeviceOfflineException naming
        /// this device.
        /// </summary>
        public async Task WriteFileByModbus(Stream fileStream, ushort fileAddress, Action<int> getProgress, string password, CancellationToken cancellationToken, int timeout = 0)
        {
            try
            {
                if (fileAddress != 144)
                {
                    await _mainDevice.WriteFileByModbus(fileStream, fileAddress, getProgress, password, cancellationToken, timeout);
                    return;
                }

                // The command text goes to address 0x5000 with no progress callback and the
                // default timeout, before any packet is built; the using disposes the memory
                // stream after the write.
                using var commandMessage = CreateLoadModuleCommandMessage();
                await _mainDevice.WriteFileByModbus(commandMessage, 0x5000, null, password, cancellationToken);

                // ToArray forces the lazy packet reader here, so a malformed file fails before
                // anything is tunnelled.
                var packages = fileStream.ToLoaderPackets().ToArray();
                var master = (ModbusMaster)ConnectionService.CreateModbusMaster(_mainDevice);
                var connection = ConnectionService.CreateModbusConnection(_mainDevice);

                // Ver is refreshed from the slot before transfer; an unsupported slot number
                // throws at this point.
                Ver.Value = await ReadPrmVersion();

                for (var i = 0; i < packages.Length; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The second argument counts packets still to follow: with 4 packets it is 3,
                    // 2, 1, then 0 on the last.
                    var request = ConnectionService.CreatePrmTunnelRequest(packages[i], (ushort)(packages.Length - i - 1), _mainDevice);
                    // The blocking send runs on the thread pool; the token only keeps it from
                    // starting, and a packet already being sent is not interrupted.
                    await Task.Run(() => master.ExecuteCustomMessage<PrmTunnelResponse>(request), cancellationToken);
                    // Progress is computed from the index of the packet just sent, so with 4
                    // packets the callback sees 0, 25, 50 and 75.
                    getProgress((i * 100) / packages.Length);
                }

                if (!await CheckForPrmUpdate(master, connection))
                {
                    throw new Exception();
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new DeviceOfflineException(string.Format(Resources.FirmwareUpdateFailure, _name), ex);
            }
        }

        /// <summary>
        /// Only slots 1 and 2 have register blocks; any other slot throws NotSupportedException
        /// with the connection error text. The second value is used both as the read quantity and
        /// as the StringConverter length.
        /// </summary>
        private (ushort, ushort) DevAddressForSlot
        {
            get
            {
                switch (_slotNumber)
                {
                    case 1:
                        return (0x1798, 4);
                    case 2:
                        return (0x17B8, 4);
                    default:
                        throw new NotSupportedException(Resources.PrmConnectionError);
                }
            }
        }

        /// <summary>
        /// Same slot rule as DevAddressForSlot, with each slot's version block lying 8 below its
        /// name block.
        /// </summary>
        private (ushort, ushort) VerAddressForSlot
        {
            get
            {
                switch (_slotNumber)
                {
                    case 1:
                        return (0x1790, 4);
                    case 2:
                        return (0x17B0, 4);
                    default:
                        throw new NotSupportedException(Resources.PrmConnectionError);
                }
            }
        }

        private async Task<bool> CheckForPrmUpdate(IModbusMaster master, IModbusConnection connection)
        {
            const int maxTries = 3;
            const int loaderWaitTimeMs = 3000;
            var waitTime = loaderWaitTimeMs;

            // Up to three polls with growing waits: 3000 ms, then 6000 ms, then 18000 ms, about 27
            // s in all before giving up.
            for (var i = 1; i <= maxTries; i++)
            {
                waitTime = waitTime * i;
                await Task.Delay(waitTime);

                try
                {
                    // A blank version and a failed read count alike; both are swallowed and the
                    // next poll is tried.
                    if (String.IsNullOrWhiteSpace(await ReadPrmVersion().WithAggregatedExceptions()))
                    {
                        throw new Exception();
                    }

                    return true;
                }
                catch (Exception)
                { }
            }

            // Returning false makes WriteFileByModbus throw, which ends in DeviceOfflineException.
            return false;
        }

        public async Task<bool> OpenAndTestConnectionAsync(CancellationToken token)
        {
            // The main device must connect first; only then is the slot probed.
            if (!await _mainDevice.OpenAndTestConnectionAsync(token))
                return false;

            try
            {
                Dev.Value = await ReadPrmDev();
                Ver.Value = await ReadPrmVersion();

                // Dev and Ver keep the values just read even when false is returned here.
                if (string.IsNullOrWhiteSpace(Dev.Value)
                    || string.IsNullOrWhiteSpace(Ver.Value))
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private Task<string> ReadPrmDev()
        {
            var (addr, quantity) = DevAddressForSlot;
            return _mainDevice.ConnectionService.ReadParameter<string>(_mainDevice, addr, quantity, new StringConverter(quantity));
        }

        private Task<string> ReadPrmVersion()
        {
            var (addr, quantity) = VerAddressForSlot;
            return _mainDevice.ConnectionService.ReadParameter<string>(_mainDevice, addr, quantity, new StringConverter(quantity));
        }
        public string SerialNumber => _mainDevice.SerialNumber;

        private Stream CreateLoadModuleCommandMessage()
        {
            // For slot 2 the command text is loadModuleFirmware2, encoded with the configured code
            // page.
            var data = Encoding.GetEncoding(_encoding).GetBytes($"loadModuleFirmware{_slotNumber}");
            return new MemoryStream(data);
        }

        public BaseConnectionService ConnectionService => _mainDevice.ConnectionService;

        public TcpCommunicationManager TcpManager => _mainDevice.TcpManager;

        /// <summary>
        /// Slot-level logic, parameter read and write, load commands and raw transmit all throw
        /// NotSupportedException in this wrapper.
        /// </summary>
        public void EnableLogic(DeviceDescription connectedDescription)
        {
            throw new NotSupportedException();
        }

        public Task<bool> IsPasswordMatch(string password, CancellationToken token)
        {
            return _mainDevice.IsPasswordMatch(password, token);
        }

        public bool OpenAndRead(Parameter parameter)
        {
            if (ReferenceEquals(parameter, Ver))
            {
                // Blocks the caller until the read finishes; a read failure surfaces from Result
                // as AggregateException. True is returned even when the value read is blank.
                Task<string> result = Task.Run(async () => await ReadPrmVersion());
                Ver.Value = result.Result;
                return true;
            }
            else if (ReferenceEquals(parameter, Dev))
            {
                Task<string> result = Task.Run(async () => await ReadPrmDev());
                Dev.Value = result.Result;
                return true;
            }

            // Any parameter other than these two instances is left untouched.
            return false;
        }

        public bool OpenAndRead(IEnumerable<Parameter> parameters)
        {
            // Each is read as the overload above reads it; as in OpenAndTestConnectionAsync, a slot
            // whose name or version reads back blank holds no module.
            return parameters.All(parameter => OpenAndRead(parameter) && !string.IsNullOrWhiteSpace(parameter.Value));
        }

        public void OpenPort()
        {
            _mainDevice.OpenPort();
        }

        public bool ReadParameter(Parameter parameter)
        {
            throw new NotSupportedException();
        }

        public bool WriteParameter(Parameter parameter)
        {
            throw new NotSupportedException();
        }

        public void SendLoadCmd(bool isChecking)
        {
            throw new NotSupportedException();
        }

        public bool TestConnection(out string str)
        {
            return _mainDevice.TestConnection(out str);
        }

        public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte)
        {
            throw new NotSupportedException();
        }

        public bool TryClosePort()
        {
            return _mainDevice.TryClosePort();
        }

        public bool TryOpenPort()
        {
            return _mainDevice.TryOpenPort();
        }

        /// <summary>
        /// The connection service is the main device's own and is given the main device, so this
        /// disconnects the main device itself.
        /// </summary>
        public void CloseConnection() => ConnectionService.Disconnect(_mainDevice);
    }
}
