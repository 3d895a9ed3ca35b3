/*
 * Keeps a macro's identifier, last-update identifier, name and active-layer nodes as read at
 * construction time, and returns them unchanged afterwards.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class ObsoleteMacro : IMacroDocument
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

        public ObsoleteMacro(Macro newMacro)
        {
            _uniqueId = newMacro.UniqueId;
            _idLastUpdating = newMacro.IdLastUpdating;
            _name = newMacro.DocumentName;
            // The node sequence is stored as the macro returned it, not copied, so whether later
            // edits to that macro show through depends on what GetActiveLayerNodes handed back.
            _nodes = newMacro.GetActiveLayerNodes();
        }

        public IEnumerable<NDiagramElement> GetActiveLayerNodes()
        {
            return _nodes;
        }
    }
}
