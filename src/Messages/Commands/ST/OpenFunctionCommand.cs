using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.ST
{
    /// <summary>
    /// Asks to open an ST function in its editor.
    /// </summary>
    public sealed class OpenFunctionCommand : Command
    {
        public Guid FunctionId { get; }

        public OpenFunctionCommand(Guid functionId)
        {
            FunctionId = functionId;
        }
    }
}
