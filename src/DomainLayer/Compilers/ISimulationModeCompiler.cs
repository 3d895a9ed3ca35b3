/*
 * Compiles a program read from a stream into a ProgramItem and runs steps of such a program. Both
 * calls can be cancelled, and compiling reports each Element through the callback.
 */
using System.IO;
using System.Threading;
using ProgramRelayFBD.ApplicationLayer;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.Compilers;

public interface ISimulationModeCompiler
{
    Task StepRunning(ProgramItem programItems, CancellationToken cancellationToken);
    Task<ProgramItem> CompilingAsync(Stream stream, bool isWritingProgram, CancellationToken cancellationToken,
        Action<Element> getElement);
}
