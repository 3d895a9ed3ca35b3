/*
 * Carries a request to write a macro and its screenshot to a stream. Construction throws
 * ArgumentNullException if any of the three is null, so handlers can use every property without
 * checks.
 */
using System;
using System.Drawing;
using System.IO;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public class ExportMacroToStreamCommand
    {
        public Stream Stream { get; }
        public Macro Macro { get; }
        public Image Screenshot { get; }

        public ExportMacroToStreamCommand(Stream stream, Macro macro, Image screenshot)
        {
            Stream = stream ?? throw new ArgumentNullException(nameof(stream));
            Macro = macro ?? throw new ArgumentNullException(nameof(macro));
            Screenshot = screenshot ?? throw new ArgumentNullException(nameof(screenshot));
        }
    }
}
