/*
 * Imports macros into the project, either from a sequence of Macro objects on the clipboard path
 * or from a FileStream template.
 */
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IImportMacroToProjectService
{
    Task ImportMacroFromClipboard(IEnumerable<Macro> macros);
    Task ImportMacroFromFile(FileStream macroTemplate);
}
