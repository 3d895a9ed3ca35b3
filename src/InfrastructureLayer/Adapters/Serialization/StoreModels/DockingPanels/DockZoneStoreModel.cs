using Nevron.UI.WinForm.Docking;
using System;
using System.Collections;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Stored dock zone: its place in the zone tree, orientation, size, margins and child zones. The
    /// zone kinds that host something keep one of these for their common part.
    /// </summary>
    public class DockZoneStoreModel : BaseDockZoneStoreModel
    {
        public Guid Id { get; init; }
        public Guid ParentZoneId { get; init; }
        public int Index { get; init; }
        public bool IsSaved { get; init; }
        public int Orientation { get; init; }
        public SizeInfoStoreModel SizeInfo { get; init; }
        public PaddingStoreModel Padding { get; init; }
        public int ReferenceCount { get; init; }
        public string TypeString { get; init; }
        public BaseDockZoneStoreModel[] Children { get; init; }

        public override int Discriminator => (int)DockZoneDiscriminator.DockZone;

        /// <summary>
        /// Children are stored recursively through DockZoneTranslator; entries that are not zone data are skipped.
        /// </summary>
        internal static DockZoneStoreModel From(NDockZoneData m) => new DockZoneStoreModel()
        {
            Id = m.ID,
            ParentZoneId = m.ParentZoneID,
            Index = m.Index,
            IsSaved = m.IsSaved,
            Orientation = (int)m.Orientation,
            SizeInfo = SizeInfoStoreModel.From(m.SizeInfo),
            Padding = PaddingStoreModel.From(m.Padding),
            ReferenceCount = m.ReferenceCount,
            TypeString = m.TypeString,
            Children = m.Children.OfType<NDockZoneData>().Select(DockZoneTranslator.To).ToArray()
        };

        internal NDockZoneData CreateDockZoneData() => new NDockZoneData()
        {
            ID = Id,
            ParentZoneID = ParentZoneId,
            Index = Index,
            IsSaved = IsSaved,
            Orientation = (System.Windows.Forms.Orientation)Enum.ToObject(typeof(System.Windows.Forms.Orientation), Orientation),
            SizeInfo = SizeInfo.CreateSizeInfo(),
            Padding = Padding.CreatePadding(),
            ReferenceCount = ReferenceCount,
            TypeString = TypeString,
            Children = new ArrayList(Children.Select(DockZoneTranslator.From).ToArray())
        };
    }
}
