/*
 * An exception for a macro that cannot be found, with the three usual constructors.
 */
using System;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Macroes;

public class MacroNotFoundException : Exception
{
    public MacroNotFoundException()
    {
	    // empty
    }

    public MacroNotFoundException(string message)
	    : base(message)
    {
    }

    public MacroNotFoundException(string message, Exception inner)
	    : base(message, inner)
    {
    }
}
