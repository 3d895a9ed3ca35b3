// Stand-in for the maker's framework: the settings of an RS-485 line (Owen.ProgrammableRelay.ModbusDefinitions).
namespace Owen.ProgrammableRelay.ModbusDefinitions
{
    /// <summary>The protocol spoken on the line.</summary>
    public enum Rs485Protocol
    {
        ModbusRtu,
        ModbusAscii
    }

    /// <summary>The line's speed; each value is its rate in bits a second.</summary>
    public enum Rs485Speed
    {
        Speed1200 = 1200,
        Speed2400 = 2400,
        Speed4800 = 4800,
        Speed9600 = 9600,
        Speed14400 = 14400,
        Speed19200 = 19200,
        Speed38400 = 38400,
        Speed57600 = 57600,
        Speed115200 = 115200
    }

    /// <summary>The number of stop bits of a character.</summary>
    public enum Rs485StopBitsCount
    {
        One = 1,
        Two = 2
    }

    /// <summary>The parity bit of a character, as <see cref="System.IO.Ports.Parity"/> numbers it.</summary>
    public enum Rs485Parity
    {
        None = 0,
        Odd = 1,
        Even = 2
    }

    /// <summary>The number of data bits of a character.</summary>
    public enum Rs485DataBits
    {
        Seven = 7,
        Eight = 8
    }
}
