/*
 * Nevron service and reference provider that pastes a DrawingDataObject into a DrawingDocument
 * while reporting int progress; the drawing, device and mapping parameter sources are passed per
 * call, and the task yields a collection of strings.
 */
using Nevron;
using Nevron.Dom;
using Owen.General.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    internal interface IPasteService : INService, INReferenceProvider
    {
        Task<IEnumerable<string>> Paste(DrawingDataObject drawingObject, DrawingDocument document, IProgressHost<int> progress,
            IDrawingDocumentRepository drawingDocumentRepository, Device device, IMappingParameterRepository mappingParameterRepository);
    }
}
