/*
 * Declares a CompilerException subtype that adds no behaviour of its own. It passes its message,
 * Nevron node list, error class and hyperlink commands straight to the base constructor.
 */
using System.Collections.Generic;
using Owen.Compiling;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD
{
    public class StFunctionWasRemovedFromLibraryException : CompilerException
    {
        public StFunctionWasRemovedFromLibraryException(string message, IList<Nevron.Dom.INNode> elements, ClassError classError, params ICommand[] hyperLinkCommands)
            : base(message, elements, classError, hyperLinkCommands)
        {
        }
    }
}
