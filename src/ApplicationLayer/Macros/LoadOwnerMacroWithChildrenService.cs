/*
 * Loads every macro in the drawing-document repository as an async stream, with the owner macro
 * yielded first. Nothing is read until enumeration starts. The whole repository is then buffered
 * before the first item is yielded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public sealed class LoadOwnerMacroWithChildrenService
    {
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public LoadOwnerMacroWithChildrenService(IDrawingDocumentRepository drawingDocumentRepo) =>
            _drawingDocumentRepo = drawingDocumentRepo;

        public async IAsyncEnumerable<Macro> LoadByOwnerUniqueId(Guid ownerMacroUId)
        {
            var macroes = await _drawingDocumentRepo.LoadAllMacros().ToListAsync();
            // An unknown owner id surfaces as InvalidOperationException on the first move of the
            // enumerator, not when the method is called.
            var ownerMacro = macroes.FirstOrDefault(item => item.MetaData.UniqueId == ownerMacroUId) ??
                             throw new InvalidOperationException();
            yield return ownerMacro;

            // Except drops the owner instance by default equality and also collapses equal items.
            // Distinct with UniqueIdComparer then keeps the first macro for each UniqueId. For
            // example, A(owner), B, B′ with the same id as B yields A, B.
            foreach (Macro macro in macroes.Except(Enumerable.Repeat(ownerMacro, 1)).Distinct(UniqueIdComparer.Instance))
            {
                yield return macro;
            }
        }
    }
}
