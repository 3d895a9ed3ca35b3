/*
 * Reads and writes device parameters over Modbus using a connection and master supplied at
 * construction, both required. Byte lengths are turned into counts of 16-bit registers, rounding
 * up. Typed calls use a caller-supplied converter. The untyped read picks a converter by the
 * requested CLR type and falls back to a hex string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.DataConverters;
using Owen.ProgrammableRelay.Modbus;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
namespace ProgramRelayFBD.ApplicationLayer.Services
{
    internal class ModbusParametersCommunicationService : IModbusParametersCommunicationService
    {
        readonly IModbusConnection _modbusConnection;
        readonly IModbusMaster _master;

        /// <summary>
        /// Each converter is built per call and sized from the byte count it receives. The unsigned
        /// types share UnsignedConverter and the signed types share SignedConverter. Any type not
        /// listed here, such as double or bool, takes the hex fallback in ReadParameter.
        /// </summary>
        readonly IDictionary<Type, Func<byte[], object>> _typesToConverters = new Dictionary<Type, Func<byte[], object>>()
        {
           { typeof(uint), (data) => new UnsignedConverter(data.Length).Convert(data) },
           { typeof(ushort), (data) => new UnsignedConverter(data.Length).Convert(data) },
           { typeof(byte), (data) => new UnsignedConverter(data.Length).Convert(data) },
           { typeof(int), (data) => new SignedConverter(data.Length).Convert(data) },
           { typeof(short), (data) => new SignedConverter(data.Length).Convert(data) },
           { typeof(long), (data) => new SignedConverter(data.Length).Convert(data) },
           { typeof(float), (data) => new FloatConverter(data.Length).Convert(data) },
           { typeof(string), (data) => new StringConverter(data.Length).Convert(data)},
        };

        public ModbusParametersCommunicationService(IModbusConnection modbusConnection,
            IModbusMaster master)
        {
            _modbusConnection = modbusConnection ?? throw new ArgumentNullException(nameof(modbusConnection));
            _master = master ?? throw new ArgumentNullException(nameof(master));
        }

        public async Task<T> ReadParameter<T>(ushort address, int dataLength, 
            IModbusValueConverter<T> converter, 
            CancellationToken token = default)
        {
            // Registers hold two bytes, so odd lengths round up: 5 bytes need 3 registers and 4
            // bytes need 2. A length of 0 gives 0 registers.
            ushort registersCount = (ushort)(dataLength % 2 == 1 ? dataLength / 2 + 1 : dataLength / 2);
            return await _modbusConnection.ReadParameter(_master, address, registersCount, converter, token);
        }

        public async Task<object> ReadParameter(ushort address, int dataLength, 
            Type parameterType, CancellationToken token = default)
        {
            object result;

            ushort registersCount = (ushort)(dataLength % 2 == 1 ? dataLength / 2 + 1 : dataLength / 2);
            var bytes = await _modbusConnection.ReadParameter(_master, address, registersCount, token);

            if (_typesToConverters.ContainsKey(parameterType))
            {
                // The converter is sized from the length of the array the connection returned, not
                // from dataLength.
                result = _typesToConverters[parameterType].Invoke(bytes); 
            }
            else
            {
                // BitConverter.ToString yields hyphen-separated hex pairs, for example "0A-FF-10".
                result = BitConverter.ToString(bytes);
            }

            return result;
        }

        public async Task WriteParameter<T>(ushort address, T data, IModbusValueConverter<T> converter, 
            CancellationToken token = default)
        {
            await _modbusConnection.WriteParameter(data, _master, address, converter, token);
        }

        public async Task WriteParameter(ushort address, byte[] data, 
            CancellationToken token = default)
        {
            // This overload forwards the raw bytes to the connection without any converter.
            await _modbusConnection.WriteParameter(data, _master, address, token);
        }
    }
}
