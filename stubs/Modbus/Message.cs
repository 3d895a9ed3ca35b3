// Stand-in for the Modbus library's messages and slave errors (NModbus4: Modbus, Modbus.Message).
namespace Modbus
{
    /// <summary>
    /// The slave answered with a Modbus exception response, or with a frame the request does not accept.
    /// </summary>
    public class SlaveException : Exception
    {
        public SlaveException()
        {
        }

        public SlaveException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A request the Modbus exchange cannot carry, e.g. one whose data does not fit a frame.
    /// </summary>
    public class InvalidModbusRequestException : Exception
    {
        public InvalidModbusRequestException(string message)
            : base(message)
        {
        }
    }
}

namespace Modbus.Message
{
    /// <summary>
    /// A Modbus request or response: <see cref="MessageFrame"/> is the slave address followed by <see cref="ProtocolDataUnit"/>.
    /// </summary>
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }

        byte SlaveAddress { get; set; }

        byte[] MessageFrame { get; }

        byte[] ProtocolDataUnit { get; }

        ushort TransactionId { get; set; }

        /// <summary>
        /// Reads the message from the frame received: the slave address, the PDU and, on a serial line, the two CRC bytes.
        /// </summary>
        void Initialize(byte[] frame);
    }
}
