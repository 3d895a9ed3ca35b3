/*
 * Value display formats, numbered 0 and 1, each with a MyDescription string.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    public enum FormatValue
    {
        [MyDescription("String217")]
        UInt32,
        [MyDescription("String214")]
        Hex
    }
}
