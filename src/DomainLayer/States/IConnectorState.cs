/*
 * Cloneable connector state that reacts to the connector being selected or deselected.
 */
using Nevron.Diagram;
using System;

namespace ProgramRelayFBD.DomainLayer.States
{
    public interface IConnectorState : ICloneable
    {
        void HandleSelect(NStyleableElement connector);
        void HandleDeselect(NStyleableElement connector);
    }
}
