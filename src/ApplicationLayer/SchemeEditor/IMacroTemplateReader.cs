/*
 * Asynchronously reads macros from a stream into a sequence.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IMacroTemplateReader
{
    Task<IEnumerable<Macro>> ReadFromAsync(Stream stream);
}
