/*
 * Contract that turns a ContainersVer2System into a PrgFile asynchronously.
 */
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;

public interface IRunProgramBuilderFile
{
    Task<PrgFile> Run(ContainersVer2System containersVer2System);
}
