// Stand-in for the maker's framework (Owen.MxProtocolCommon.Cryptography).
namespace Owen.MxProtocolCommon.Cryptography
{
    public class CrcGenerator
    {
    }
}
