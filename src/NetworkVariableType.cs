/*
 * Obsolete network variable types. Uint is 2 and Float is 4, set explicitly.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Attributes;

namespace ProgramRelayFBD
{
    [System.Obsolete]
    public enum NetworkVariableType
    {
        [MyDescription("String505")]
        Uint = 2,
        [MyDescription("String506")]
        [BrowsableFloat()]
        Float = 4
    }
}
