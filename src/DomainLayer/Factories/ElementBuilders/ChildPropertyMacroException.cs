using System;

namespace ProgramRelayFBD.DomainLayer.Factories.ElementBuilders
{
    /// <summary>
    /// Raised when a property of a macro refers to a child element that the macro no longer holds.
    /// </summary>
    public class ChildPropertyMacroException : Exception
    {
        public ChildPropertyMacroException()
        { }

        public ChildPropertyMacroException(string text, Exception innerException) : base(text, innerException)
        { }
    }
}
