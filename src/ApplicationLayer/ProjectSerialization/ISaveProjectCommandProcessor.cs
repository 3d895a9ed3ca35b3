
/*
 * Asynchronous, non-generic handler for SaveProjectCommand with no result value.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface ISaveProjectCommandProcessor
{
    Task Handle(SaveProjectCommand command);
}
