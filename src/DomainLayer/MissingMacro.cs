/*
 * Builds a serializable macro document from a placed macro element, copying only its macro
 * identifier, last-update identifier and title; the node list is a new empty list, so
 * GetActiveLayerNodes yields nothing.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class MissingMacro : IMacroDocument
    {
        private readonly Guid _uniqueId;
        private readonly Guid _idLastUpdating;
        private readonly string _name;
        private readonly IEnumerable<NDiagramElement> _nodes;

        public Guid UniqueId
        {
            get { return _uniqueId; }
        }

        public string DocumentName
        {
            get { return _name; }
        }

        public Guid IdLastUpdating
        {
            get { return _idLastUpdating; }
        }

        public MissingMacro(ElementMacro element)
        {
            _uniqueId = element.UniqueIdMacro;
            _idLastUpdating = element.MacroLastUpdatingId;
            _name = element.Title;
            // Created empty and never filled, so code iterating this document's nodes sees no
            // elements while UniqueId and IdLastUpdating still match the element.
            _nodes = new List<NDiagramElement>();
        }

        public IEnumerable<NDiagramElement> GetActiveLayerNodes()
        {
            return _nodes;
        }
    }
}
