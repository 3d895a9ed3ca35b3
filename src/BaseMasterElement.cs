/*
 * Abstract library master for the diagram: derived classes store and add child masters, every
 * instance shows a hand cursor, and ProcessDoubleClick raises the DoubleClick event with empty
 * arguments when anyone is subscribed.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using EventArgs = System.EventArgs;

namespace ProgramRelayFBD
{
    internal abstract class BaseMasterElement : NMaster, ILibraryMaster
    {
        public abstract IEnumerable<NMaster> GetChildElements();

        public abstract void AddChildElement(NMaster master);

        public Cursor Cursor => Cursors.Hand;

        public void ProcessDoubleClick()
        {
            DoubleClick?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DoubleClick;
    }
}
