/*
 * Opens a file for asynchronous reading with a 4096-byte buffer, allowing other readers to share
 * it. It passes the stream to the callback and disposes it only after the callback's task
 * completes; the generic overload also returns the callback's result.
 */
#region Using Directives

using System;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    /// <inheritdoc />
    internal sealed class ReadFromFileService : IReadFromFileService
    {
        public async Task Read(string fileName, Func<Stream, Task> action)
        {
            // FileMode.Open makes a missing file throw before the callback is ever invoked.
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous);
            await action(stream);
        }

        public async Task<TResult> Read<TResult>(string fileName, Func<Stream, Task<TResult>> action)
        {
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous);
            return await action(stream);
        }
    }
}
