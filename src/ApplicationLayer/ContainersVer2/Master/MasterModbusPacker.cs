/*
 * Turns a master-mode configuration into the text records of the master file. PackMasterMode first
 * emits one slot per allowed slave device, filling each with a packed device record or an empty
 * string. It then emits the request records of every device, each tagged with the device's index
 * in the list. All numbers are written as fixed-width uppercase hex.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    /// <summary>
    /// Упаковка модбас-мастер
    /// </summary>
    internal sealed class MasterModbusPacker
    {
        #region CONSTANTS

        /// <summary>
        /// Fills an unused device slot; after joining, it shows up as two separators in a row.
        /// </summary>
        internal const string EmptySlaveDevice = "";

        /// <summary>
        /// Upper bound for a control variable address, which must fit the four hex digits of a "C_"
        /// record.
        /// </summary>
        internal const int MaxControlVariableAddress = 65535;
        #endregion

        #region METHODS

        internal static IEnumerable<string> PackMasterMode(DeviceMasterMode masterMode)
        {
            List<SlaveDevice> slaveDevices = masterMode.GetSlaveDevices().ToList();
            IEnumerable<DeviceInterface> deviceInterfaces = masterMode.GetDeviceInterfaces();
            // ReSharper disable once CognitiveComplexity
            IEnumerable<string> packedPredefinedSlaveDevices = Enumerable.Range(0, masterMode.MaxSlaveDeviceCount).Select(item => slaveDevices.ElementAtOrDefault(item)).Select(item =>
            {
                if (item != null)
                {
                    return PackSlaveDevice(item, deviceInterfaces.FirstOrDefault(devInterface => devInterface.Name.Equals(item.InterfaceName)));
                }
                return EmptySlaveDevice;
            });
            // The device number is the device's position in the list, the same position as its
            // slot above.
            IEnumerable<string> packedMappedCommands = Enumerable.Range(0, slaveDevices.Count)
                .SelectMany(deviceNumber => slaveDevices[deviceNumber].GetMasterRequests()
                .SelectMany(request => PackMasterRequest(request, deviceNumber)));
            return packedPredefinedSlaveDevices.Concat(packedMappedCommands);
        }

        /// <summary>
        /// For address 1, timeout 500, 3 attempts, byte order 2, input number 9, RS485 and RTU, the
        /// result is "01032R3DA29000000000000R".
        /// </summary>
        internal static string PackSlaveDevice(SlaveDevice slaveDevice, DeviceInterface deviceInterface)
        {
            if (deviceInterface == null)
            {
                throw new ArgumentNullException(nameof(deviceInterface));
            }
            if (slaveDevice.Address > 0xFF)
            {
                throw new ArgumentOutOfRangeException(nameof(slaveDevice.Address));
            }
            const int maxDeviceResponseTimeUnits = 1000;
            // The limit of 10000 gives at most 1000 timeout units, 0x3E8, so the value fits three
            // hex digits.
            if (slaveDevice.ReceiveTimeout > maxDeviceResponseTimeUnits * 10)
            {
                throw new ArgumentOutOfRangeException(nameof(slaveDevice.ReceiveTimeout));
            }
            // The timeout is rounded to units of 10, half up: 505 becomes 51 (0x033).
            return $"{slaveDevice.Address:X2}" +
                   $"{(int)((double)slaveDevice.ReceiveTimeout / 10 + 0.5):X3}" +
                   "R" +
                   $"{slaveDevice.AttemptCount:X1}" +
                   "D" +
                   "A" +
                   $"{slaveDevice.ByteOrder}" +
                   $"{GetInputInterfaceMask(deviceInterface)}" +
                   $"{GetOutputInterfaceMask(slaveDevice)}" +
                   $"{GetOutputPort(slaveDevice)}" +
                   $"{GetOutputProtocol(slaveDevice)}";
        }

        private static string GetInputInterfaceMask(DeviceInterface deviceInterface)
        {
            if (deviceInterface == null)
            {
                throw new ArgumentNullException(nameof(deviceInterface));
            }
            // Input numbers must be 8–15 so that they print as exactly one hex digit.
            if (deviceInterface.InputNumber is < 8 or > 0xF)
            {
                throw new ArgumentOutOfRangeException($"{Properties.Resources.MasterInputNumberMaskIsOutsideOfAllowedRange}: {deviceInterface.InputNumber:X}");
            }
            return $"{deviceInterface.InputNumber:X1}";
        }

        private static string GetOutputInterfaceMask(SlaveDevice slaveDevice)
        {
            const int fourByteMask = 0xFF;
            const string zeroEightSymbolString = "00000000";
            string InterfaceMaskForEthernet(System.Net.IPAddress ipAddress)
            {
                byte[] iPBytes = ipAddress.GetAddressBytes();
                return $"{iPBytes[0] & fourByteMask:X2}{iPBytes[1] & fourByteMask:X2}{iPBytes[2] & fourByteMask:X2}{iPBytes[3] & fourByteMask:X2}";
            }
            return slaveDevice.InterfaceType switch
            {
                InterfaceType.RS485 => zeroEightSymbolString,
                InterfaceType.Ethernet => InterfaceMaskForEthernet(slaveDevice.IpAddress),
                _ => throw new NotSupportedException($"{slaveDevice} - {slaveDevice.InterfaceType}"),
            };
        }

        /// <summary>
        /// RS485 devices get port "0000"; Ethernet port 502 is written as "01F6".
        /// </summary>
        private static string GetOutputPort(SlaveDevice slaveDevice)
        {
            return slaveDevice.InterfaceType switch
            {
                InterfaceType.RS485 => $"0000",
                InterfaceType.Ethernet =>  $"{slaveDevice.Port:X4}",
                _ => throw new NotSupportedException($"{slaveDevice} - {slaveDevice.InterfaceType}"),
            };
        }

        private static string GetOutputProtocol(SlaveDevice slaveDevice)
        {
            if (slaveDevice.Protocol is not ModbusProtocol.Ascii and not ModbusProtocol.Rtu and not ModbusProtocol.TcpIp)
            {
                throw new NotSupportedException($"{slaveDevice} - {slaveDevice.Protocol}");
            }
            return slaveDevice.Protocol switch
            {
                ModbusProtocol.Ascii => $"A",
                ModbusProtocol.Rtu => $"R",
                ModbusProtocol.TcpIp => $"P",
                _ => throw new NotSupportedException($"{slaveDevice} - {slaveDevice.Protocol}"),
            };
        }

        /// <summary>
        /// Yields zero to three records per request: "P_" carries the poll period, "C_" the control
        /// variable address and "G_" a zero field, for on-change requests. Each record holds the
        /// device number (2 hex digits), the variable address, that field and the register or bit
        /// (4 hex digits each), the function (1 digit) and the count (2 digits). Device numbers
        /// outside 0–31 throw.
        /// </summary>
        private static IEnumerable<string> PackMasterRequest(MasterRequest request, int deviceNumber)
        {
            if (0 > deviceNumber || deviceNumber > 0x1F)
            {
                throw new ArgumentOutOfRangeException(nameof(deviceNumber));
            }
            // Bits are addressed as register*16+bit, so register 3, bit 5 gives 53 (0x0035); the
            // other types use the register number alone.
            int registerOrBit = request.VariableType == Owen.ProgrammableRelay.VariableType.Bit ? (request.RegisterNumber * 0x10) + request.BitNumber : request.RegisterNumber;
            int registerOrBitCount = GetRegirsterOrBitCount(request.VariableType);
            byte modbusFunction = request.ModbusFunction;
            if (request.Period.Enabled)
            {
                yield return $"{deviceNumber:X2}" +
                    $"{request.VariableAddress:X4}" +
                    $"{request.Period.Value:X4}" +
                    $"{registerOrBit:X4}" +
                    $"{modbusFunction:X1}" +
                    $"{registerOrBitCount:X2}" +
                    "P_";
            }
            // A negative control address means no command variable, so no "C_" record is written.
            if (request.ControlVariableAddress >= 0)
            {
                if (request.ControlVariableAddress > MaxControlVariableAddress)
                {
                    throw new ArgumentOutOfRangeException(nameof(request.ControlVariableAddress));
                }
                yield return $"{deviceNumber:X2}" +
                    $"{request.VariableAddress:X4}" +
                    $"{request.ControlVariableAddress:X4}" +
                    $"{registerOrBit:X4}" +
                    $"{modbusFunction:X1}" +
                    $"{registerOrBitCount:X2}" +
                    "C_";
            }
            if (request.ByChanging)
            {
                yield return $"{deviceNumber:X2}" +
                   $"{request.VariableAddress:X4}" +
                   $"{0x00000:X4}" +
                   $"{registerOrBit:X4}" +
                   $"{modbusFunction:X1}" +
                   $"{registerOrBitCount:X2}" +
                   "G_";
            }
        }

        /// <summary>
        /// Bit and input-status variables take one unit and both register types take two; any other
        /// type throws NotSupportedException.
        /// </summary>
        private static int GetRegirsterOrBitCount(Owen.ProgrammableRelay.VariableType variableType) =>
            variableType switch
            {
                Owen.ProgrammableRelay.VariableType.Bit => 0x01,
                Owen.ProgrammableRelay.VariableType.HoldingRegister => 0x02,
                Owen.ProgrammableRelay.VariableType.InputRegister => 0x02,
                Owen.ProgrammableRelay.VariableType.InputStatus => 0x01,
                _ => throw new NotSupportedException()
            };

        #endregion
    }
}
