using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Asks to show an error to the user: an unexpected one with its details, otherwise the expected one as a warning.
    /// </summary>
    public sealed class DisplayWarningCommand : Command
    {
        public Exception Exception { get; }

        public Exception UnhandledException { get; }

        public DisplayWarningCommand(Exception exception, Exception unhandledException)
        {
            Exception = exception;
            UnhandledException = unhandledException;
        }
    }
}
