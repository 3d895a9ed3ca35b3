/*
 * Exception type with an empty constructor and a message constructor, carrying no extra data.
 */
using System;

namespace ProgramRelayFBD.DomainLayer
{
    public class ObsoleteMacroException : Exception
    {
        public ObsoleteMacroException()
        { }

        public ObsoleteMacroException(string text) : base(text)
        { }
    }
}
