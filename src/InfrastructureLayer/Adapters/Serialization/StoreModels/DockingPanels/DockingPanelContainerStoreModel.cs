/*
 * Stores a docking panel container's key, id, saved flag, type name and root zone, and rebuilds an
 * NDockingPanelContainerData from them. The root zone goes out and back through
 * DockZoneTranslator. The type is kept as a name and resolved again by searching the loaded
 * assemblies.
 */
using Nevron.UI.WinForm.Docking;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    public class DockingPanelContainerStoreModel
    {
        public Guid Id { get; init; }
        public string Key { get; init; }
        public BaseDockZoneStoreModel RootZoneData { get; init; }
        public string TypeString { get; init; }
        public bool IsSaved { get; init; }

        /// <summary>
        /// The as cast turns a root that is not an NDockZoneData into null, and that null is what
        /// DockZoneTranslator.To then receives.
        /// </summary>
        internal static DockingPanelContainerStoreModel From(NDockingPanelContainerData m) => new DockingPanelContainerStoreModel()
        {
            Key = m.Key,
            Id = m.ID,
            RootZoneData = DockZoneTranslator.To(m.RootZoneData as NDockZoneData),
            TypeString = m.Type?.ToString(),
            IsSaved = m.IsSaved
        };

        internal NDockingPanelContainerData CreateDockingPanelContainerData() => new NDockingPanelContainerData()
        {
            Key = this.Key,
            ID = Id,
            Type = this.TypeString != null ? ResolveType(this.TypeString) : null,
            IsSaved = this.IsSaved,
            RootZoneData = DockZoneTranslator.From(RootZoneData)
        };

        /// <summary>
        /// Tries Type.GetType first, then asks each assembly loaded in the current AppDomain in
        /// turn and returns the first match. It returns null when no loaded assembly defines the
        /// name.
        /// </summary>
        private static Type ResolveType(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type != null)
                return type;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
