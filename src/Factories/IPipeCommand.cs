/*
 * Command that runs and reports strings through the given callback.
 */
using System;

namespace ProgramRelayFBD.Factories
{
    public interface IPipeCommand
    {
        void Execute(Action<string> callback);
    }
}
