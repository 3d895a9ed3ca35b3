/*
 * Holds the docking library's auto-hide strip data as plain init-only properties and converts it
 * both ways. From copies an NAutoHideStripsData in, and CreateAutoHideStripsData builds a fresh
 * one back out. The four container sizes and IsSaved copy across unchanged. The strip type is the
 * one field that changes shape: it is stored as its type name and resolved back to a Type when the
 * data is rebuilt.
 */
using Nevron.UI.WinForm.Docking;
using System;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    public class AutoHideStripsStoreModel
    {
        public Size TopContainerSize { get; init; }
        public Size LeftContainerSize { get; init; }
        public Size BottomContainerSize { get; init; }
        public Size RightContainerSize { get; init; }
        public bool IsSaved { get; init; }
        /// <summary>
        /// Holds the name from Type.ToString, which is namespace-qualified and has no assembly
        /// part, or null when the data had no type. A null here is rebuilt as a null Type.
        /// </summary>
        public string TypeString { get; init; }

        internal static AutoHideStripsStoreModel From(NAutoHideStripsData m) => new AutoHideStripsStoreModel()
        {
            IsSaved = m.IsSaved,
            TypeString = m.Type?.ToString(),
            BottomContainerSize = m.BottomContainerSize,
            LeftContainerSize = m.LeftContainerSize,
            RightContainerSize = m.RightContainerSize,
            TopContainerSize = m.TopContainerSize,

        };
        /// <summary>
        /// Type.GetType with that name finds only types in the calling assembly or the core
        /// library, otherwise it returns null, so the docking library assembly is searched as well.
        /// </summary>
        internal NAutoHideStripsData CreateAutoHideStripsData() => new()
        {
            IsSaved = this.IsSaved,
            Type = this.TypeString != null ? (Type.GetType(this.TypeString) ?? typeof(NAutoHideStripsData).Assembly.GetType(this.TypeString)) : null,
            BottomContainerSize = this.BottomContainerSize,
            LeftContainerSize = this.LeftContainerSize,
            RightContainerSize = this.RightContainerSize,
            TopContainerSize = this.TopContainerSize
        };
    }
}
