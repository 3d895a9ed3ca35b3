/*
 * Library folder that keeps child masters in a list and raises ElementAdded after each addition.
 * Clone hands back this same instance, and removing a non-master node or one not in the list is
 * ignored.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Dom;

namespace ProgramRelayFBD
{
    internal sealed class FolderMaster : BaseMasterElement
    {
        private readonly List<NMaster> _internalMasters;

        public event Action<object, NMaster> ElementAdded;

        public FolderMaster()
        {
            _internalMasters = new List<NMaster>();
        }

        public override object Clone()
        {
            return this;
        }

        /// <summary>
        /// Returns the live list, so callers see later additions and removals.
        /// </summary>
        public override IEnumerable<NMaster> GetChildElements()
        {
            return _internalMasters;
        }

        public override void AddChildElement(NMaster master)
        {
            _internalMasters.Add(master);
            FireElementAdded(master);
        }

        private void FireElementAdded(NMaster master)
        {
            ElementAdded?.Invoke(this, master);
        }

        /// <summary>
        /// Removal raises no event.
        /// </summary>
        public override void RemoveChild(INNode node)
        {
            if (!(node is NMaster master))
                return;
            if (!_internalMasters.Contains(master))
                return;
            _internalMasters.Remove((NMaster)node);
        }
    }
}
