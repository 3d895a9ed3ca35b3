/*
 * Finds the drawing documents that place a given macro. The project document is searched first,
 * then each macro document in turn. A document qualifies when its active layer holds an
 * ElementMacro whose UniqueIdMacro equals the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.ComponentsLibrary
{
    public sealed class DocumentSearchEngine
    {
        public IEnumerable<NDrawingDocument> FindMacroUsages(Guid macroId, NDrawingDocument projectDocument, IEnumerable<Macro> searchMacros)
        {
            // Concat accepts the macros because Macro converts to NDrawingDocument. The result is
            // deferred, so every enumeration searches all the documents again.
            return new[] {projectDocument}.Concat(searchMacros)
                .Where(item => ContainsMacro(macroId, item));
        }

        private static bool ContainsMacro(Guid macroId, NDrawingDocument document)
        {
            return document.ActiveLayer.Nodes.OfType<ElementMacro>()
                .Any(el => el.UniqueIdMacro.Equals(macroId));
        }
    }
}
