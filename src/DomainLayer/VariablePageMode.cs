/*
 * Variable page modes: select only, create only, or default, with values 0 to 2.
 */
namespace ProgramRelayFBD.DomainLayer;

public enum VariablePageMode
{
    SelectOnly,
    CreateOnly,
    Default
}
