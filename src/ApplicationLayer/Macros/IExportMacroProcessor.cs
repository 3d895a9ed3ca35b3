/*
 * Contravariant handler that processes an export command of type TCommand asynchronously.
 */
namespace ProgramRelayFBD.ApplicationLayer.Macros;

public interface IExportMacroProcessor<in TCommand>
{
    Task Handle(TCommand command);
}
