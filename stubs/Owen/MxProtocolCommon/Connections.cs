// Stand-in for the maker's framework (Owen.MxProtocolCommon.Connections).
namespace Owen.MxProtocolCommon.Connections
{
    public class ModbusConnection
    {
    }

    public interface IModbusConnection
    {
    }
}
