/*
 * Sealed class with no members; only its type name is declared.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    public sealed class MappingParameterEnumValue
    {
    }
}
