/*
 * Runs a synchronous or asynchronous action on a document with view selection suspended, then
 * resumed.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface ISuspendViewSelectionService
{
    void SuspendAndResume(NDocument document, Action action);
    Task SuspendAndResume(NDocument document, Func<Task> action);
}
