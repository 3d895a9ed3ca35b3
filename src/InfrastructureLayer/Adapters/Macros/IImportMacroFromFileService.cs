/*
 * Imports a macro by passing a FileStream to the given async action.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros
{
    public interface IImportMacroFromFileService
    {
        Task Import(Func<FileStream, Task> action);
    }
}
