/*
 * Converts the docking layout of the Nevron dock manager to a serializable tree and back. From
 * walks NDockManagerData into store models for the root container, the auto-hide strips and every
 * panel state. CreateDockManagerData walks the same tree the other way.
 */
using Nevron.UI.WinForm.Docking;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Stored docking layout of the main window: the root panel container, the auto-hide strips and
    /// the state of each panel by its key.
    /// </summary>
    public class DockManagerStoreModel
    {
        public DockingPanelContainerStoreModel RootContainerModel { get; init; }
        public AutoHideStripsStoreModel AutoHideStripsModel { get; init; }
        public Dictionary<string, DockingPanelStateStoreModel> PanelStates { get; init; }

        /// <summary>
        /// Missing root container or auto-hide data stays null instead of being converted. Panel
        /// states are always converted, so m.PanelStates must not be null, and a duplicate key
        /// makes ToDictionary throw.
        /// </summary>
        internal static DockManagerStoreModel From(NDockManagerData m) => new DockManagerStoreModel()
        {
            RootContainerModel = m.RootContainerData != null ? DockingPanelContainerStoreModel.From(m.RootContainerData) : null,
            AutoHideStripsModel = m.AutoHideStripsData != null ? AutoHideStripsStoreModel.From(m.AutoHideStripsData) : null,
            PanelStates = m.PanelStates.ToDictionary(item => item.Key, item => DockingPanelStateStoreModel.From(item.Value))
        };

        /// <summary>
        /// The null-conditional calls keep an absent container or strip set absent on the way back,
        /// matching what From produced.
        /// </summary>
        internal NDockManagerData CreateDockManagerData() => new NDockManagerData()
        {
            RootContainerData = RootContainerModel?.CreateDockingPanelContainerData(),
            AutoHideStripsData = AutoHideStripsModel?.CreateAutoHideStripsData(),
            PanelStates = PanelStates.ToDictionary(item => item.Key, item => item.Value.CreateDockingPanelState())
        };
    }
}
