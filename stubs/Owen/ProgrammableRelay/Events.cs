// Stand-in for the maker's framework (Owen.ProgrammableRelay.Events).
namespace Owen.ProgrammableRelay.Events
{
    public class VariableTypeChangedEvent
    {
    }

    public class VariableNameChangedEvent
    {
    }
}
