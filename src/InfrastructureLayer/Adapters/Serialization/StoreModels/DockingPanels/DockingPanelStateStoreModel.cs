/*
 * Records where a docking panel sits, namely its container and zone ids, its index and its dock
 * state, and converts this to and from NDockingPanelState.
 */
using Nevron.UI.WinForm.Docking;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    public class DockingPanelStateStoreModel
    {
        public Guid ContainerId { get; init; }
        public Guid ZoneId { get; init; }
        public int Index { get; init; }
        /// <summary>
        /// Holds the DockState as its integer value. CreateDockingPanelState turns it back with
        /// Enum.ToObject, which also accepts integers with no named member.
        /// </summary>
        public int State { get; init; }
        public bool StateSaved { get; init; }

        internal static DockingPanelStateStoreModel From(NDockingPanelState m) => new DockingPanelStateStoreModel()
        {
            ContainerId = m.ContainerID,
            ZoneId = m.ZoneID,
            Index = m.Index,
            State = (int)m.State,
            StateSaved = m.StateSaved,
        };

        internal NDockingPanelState CreateDockingPanelState() => new NDockingPanelState()
        {
            ContainerID = ContainerId,
            ZoneID = ZoneId,
            Index = Index,
            State = (DockState)Enum.ToObject(typeof(DockState), State),
            StateSaved = StateSaved
        };
    }
}
