/*
 * Stores a control host dock zone as its Key plus the general zone fields, which are kept in a
 * nested DockZoneStoreModel. It rebuilds an NControlHostData from them. Size info and padding go
 * through their own store models, and every child zone is converted through
 * DockZoneTranslator.From.
 */
using Nevron.UI.WinForm.Docking;
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{

    public class ControlHostStoreModel : BaseDockZoneStoreModel
    {
        public DockZoneStoreModel DockZoneModel { get; init; }
        public string Key { get; init; }

        /// <summary>
        /// Distinguishes this subtype among stored dock zones; the panel host uses 2.
        /// </summary>
        public override int Discriminator => 1;

        internal static ControlHostStoreModel From(NControlHostData m) => new ControlHostStoreModel()
        {
            Key = m.Key,
            DockZoneModel = DockZoneStoreModel.From(m)
        };
        
        /// <summary>
        /// DockZoneModel and its Children must be non-null, or the property reads or Select throw.
        /// The stored Orientation integer goes back through Enum.ToObject, which also accepts
        /// numbers that have no named member.
        /// </summary>
        internal NControlHostData CreateControlHostData() => new NControlHostData()
        {
            Key = this.Key,
            Index = DockZoneModel.Index,
            IsSaved = DockZoneModel.IsSaved,
            SizeInfo = DockZoneModel.SizeInfo.CreateSizeInfo(),
            ParentZoneID = DockZoneModel.ParentZoneId,
            ID = DockZoneModel.Id,
            Orientation = (Orientation)Enum.ToObject(typeof(Orientation), DockZoneModel.Orientation),
            Padding = DockZoneModel.Padding.CreatePadding(),
            ReferenceCount = DockZoneModel.ReferenceCount,
            TypeString = DockZoneModel.TypeString,
            Children = new ArrayList(DockZoneModel.Children.Select(DockZoneTranslator.From).ToArray())
        };
    }
}
