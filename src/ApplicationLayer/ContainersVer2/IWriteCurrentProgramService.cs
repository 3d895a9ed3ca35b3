/*
 * Two asynchronous write operations: a program from a compiler into a programming view, and
 * firmware from a Stream with messages sent to an output stream.
 */
using System.Threading.Tasks;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IWriteCurrentProgramService
{
    Task WriteProgramAsync(BaseCompiler compiler, IProgrammingView view);
    Task WriteFirmwareAsync(IProgrammingView view, Stream firmwareStream, IMessageStreamOut messageStreamOut);
}
