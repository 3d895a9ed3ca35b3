/*
 * Stores a docking panel host zone as the shared zone fields, kept in a nested DockZoneStoreModel,
 * plus the SelectedIndex. It rebuilds an NDockingPanelHostData from them.
 */
using Nevron.UI.WinForm.Docking;
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{

    public class DockingPanelHostStoreModel : BaseDockZoneStoreModel
    {
        public DockZoneStoreModel DockZoneModel { get; init; }
        public int SelectedIndex { get; init; }

        /// <summary>
        /// Marks this subtype among stored dock zones; the control host uses 1.
        /// </summary>
        public override int Discriminator => 2;

        internal static DockingPanelHostStoreModel From(NDockingPanelHostData m) => new DockingPanelHostStoreModel()
        {
            DockZoneModel = DockZoneStoreModel.From(m),
            SelectedIndex = m.SelectedIndex
        };
        
        /// <summary>
        /// Copies every shared zone field back and converts size info and padding through their
        /// store models. Each child goes through DockZoneTranslator.From into a new ArrayList.
        /// DockZoneModel and its Children must not be null.
        /// </summary>
        internal NDockingPanelHostData CreateDockingPanelHostData() => new NDockingPanelHostData()
        {
            Index = DockZoneModel.Index,
            IsSaved = DockZoneModel.IsSaved,
            SizeInfo = DockZoneModel.SizeInfo.CreateSizeInfo(),
            ParentZoneID = DockZoneModel.ParentZoneId,
            TypeString = DockZoneModel.TypeString,
            Children = new ArrayList(DockZoneModel.Children.Select(DockZoneTranslator.From).ToArray()),
            ID = DockZoneModel.Id,
            Orientation = (Orientation)Enum.ToObject(typeof(Orientation), DockZoneModel.Orientation),
            Padding = DockZoneModel.Padding.CreatePadding(),
            ReferenceCount = DockZoneModel.ReferenceCount,
            SelectedIndex = this.SelectedIndex
        };
    }
}
