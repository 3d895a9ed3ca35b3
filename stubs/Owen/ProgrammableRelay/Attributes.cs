// Stand-in for the maker's framework (Owen.ProgrammableRelay.Attributes).
namespace Owen.ProgrammableRelay.Attributes
{
    public class DeviceBrowsableAttribute : Attribute
    {
    }

    public class BrowsableFloatAttribute : Attribute
    {
    }
}
