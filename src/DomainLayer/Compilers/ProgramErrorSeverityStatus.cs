/*
 * Four severity levels from Normal to Error, with implicit values 0 to 3 in that order.
 */
namespace ProgramRelayFBD.DomainLayer.Compilers;

public enum ProgramErrorSeverityStatus
{
    Normal,
    Information,
    Warning,
    Error
}
