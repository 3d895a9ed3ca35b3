/*
 * Library master that only remembers a parent BaseMasterElement. It holds no children, so both
 * child methods throw NotSupportedException, and Clone returns this same instance.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
    internal class PreviousFolder : BaseMasterElement
    {
        /// <summary>
        /// Set once in the constructor and never changed.
        /// </summary>
        private readonly BaseMasterElement _parent;

        internal BaseMasterElement Parent
        {
            get { return _parent; }
        }

        public PreviousFolder(BaseMasterElement parent)
        {
            _parent = parent;
        }

        public override IEnumerable<NMaster> GetChildElements()
        {
            throw new NotSupportedException();
        }

        public override void AddChildElement(NMaster master)
        {
            throw new NotSupportedException();
        }

        public override object Clone()
        {
            return this;
        }
    }
}
