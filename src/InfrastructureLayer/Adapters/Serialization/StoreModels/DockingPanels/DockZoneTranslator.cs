using Nevron.UI.WinForm.Docking;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Maps the saved zones of the docking layout to store models and back, each zone kind to its own model.
    /// </summary>
    internal static class DockZoneTranslator
    {
        /// <summary>
        /// Derived zone kinds come before the plain zone; a missing zone stays missing.
        /// </summary>
        internal static BaseDockZoneStoreModel To(NDockZoneData m) => m switch
        {
            null => null,
            NControlHostData controlHost => ControlHostStoreModel.From(controlHost),
            NDockingPanelHostData panelHost => DockingPanelHostStoreModel.From(panelHost),
            _ => DockZoneStoreModel.From(m)
        };

        internal static NDockZoneData From(BaseDockZoneStoreModel m) => m switch
        {
            null => null,
            ControlHostStoreModel controlHost => controlHost.CreateControlHostData(),
            DockingPanelHostStoreModel panelHost => panelHost.CreateDockingPanelHostData(),
            DocumentHostStoreModel documentHost => documentHost.DockZoneModel.CreateDockZoneData(),
            DocumentViewHostStoreModel documentViewHost => documentViewHost.DockZoneModel.CreateDockZoneData(),
            RootDockZoneStoreModel rootZone => rootZone.DockZoneModel.CreateDockZoneData(),
            DockZoneStoreModel zone => zone.CreateDockZoneData(),
            _ => throw new NotSupportedException(m.GetType().FullName)
        };
    }
}
