/*
 * Carries a request to export a macro to a named file, checked when it is built.
 */
using System;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public class ExportMacroCommand
    {
        public Macro Macro { get; }
        public string FileName { get; }

        public ExportMacroCommand(Macro macro, string fileName)
        {
            // Rejects null, empty and whitespace-only names alike. Each case throws
            // ArgumentNullException rather than ArgumentException, and the check runs before the
            // macro check.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            this.Macro = macro ?? throw new ArgumentNullException(nameof(macro));
            this.FileName = fileName;
        }
    }
}
