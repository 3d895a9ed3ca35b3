// Stand-in for the maker's framework (Owen.MxProtocolCommon.DataConverters).
namespace Owen.MxProtocolCommon.DataConverters
{
    public interface IModbusValueConverter<T>
    {
    }
}
