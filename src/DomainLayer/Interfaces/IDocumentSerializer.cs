/*
 * Saves a macro asynchronously.
 */
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IDocumentSerializer
{
    Task SaveMacroAsync(Macro macro);
}
