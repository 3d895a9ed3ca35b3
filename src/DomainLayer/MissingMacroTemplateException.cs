/*
 * Exception type with a parameterless constructor and one taking a message; it adds no data of its
 * own.
 */
using System;

namespace ProgramRelayFBD.DomainLayer
{
    public class MissingMacroTemplateException: Exception
    {
        public MissingMacroTemplateException()
        {}

        public MissingMacroTemplateException(string text) : base(text)
        {}
    }
}
