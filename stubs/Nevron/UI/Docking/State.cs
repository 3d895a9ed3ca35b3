// Stand-in for the UI suite's saved docking layout (Nevron.UI.WinForm.Docking): the layout as plain data, and the base of the classes that store it.
using System.Collections;
using System.Drawing;

namespace Nevron.UI.WinForm.Docking
{
    /// <summary>Data that refers to live objects once it is given them.</summary>
    public interface INReferenceHolder
    {
        void UpdateReferences(object reference);
    }

    /// <summary>A saved zone: its place in the tree, orientation, size and child zones.</summary>
    public class NDockZoneData
    {
        public Guid ID { get; set; }
        public Guid ParentZoneID { get; set; }
        public int Index { get; set; }
        public bool IsSaved { get; set; }
        public Orientation Orientation { get; set; }
        public NSizeInfo SizeInfo { get; set; } = new NSizeInfo();
        public Padding Padding { get; set; }
        public int ReferenceCount { get; set; }

        /// <summary>The zone's type as Type.ToString().</summary>
        public string TypeString { get; set; }

        /// <summary>The saved child zones.</summary>
        public ArrayList Children { get; set; } = new ArrayList();

        /// <summary>The data of a zone and all its descendants.</summary>
        internal static NDockZoneData From(NDockZone zone)
        {
            NDockZoneData data = zone switch
            {
                NDockingPanelHost host => new NDockingPanelHostData { SelectedIndex = host.SelectedIndex },
                NDocumentViewHost => new NControlHostData { Key = NControlHostData.DocumentViewKey },
                _ => new NDockZoneData()
            };
            data.ID = zone.ID;
            data.ParentZoneID = zone.ParentZone?.ID ?? Guid.Empty;
            data.Index = zone.ParentZone?.Children.ToList().IndexOf(zone) ?? 0;
            data.IsSaved = true;
            data.Orientation = zone.Orientation;
            data.SizeInfo = new NSizeInfo { PrefferedSize = zone.SizeInfo.PrefferedSize };
            data.TypeString = zone.GetType().ToString();
            data.ReferenceCount = zone.Children.Count;
            foreach (var child in zone.Children)
                data.Children.Add(From(child));
            return data;
        }

        /// <summary>Makes the zone this data describes, with its children, and records every new zone by its identifier.</summary>
        internal NDockZone CreateZone(NDockManager manager, IDictionary<Guid, NDockZone> zones)
        {
            var zone = CreateZoneCore(manager);
            zone.ID = ID;
            zone.Orientation = Orientation;
            zone.Index = Index;
            zone.SizeInfo = new NSizeInfo { PrefferedSize = SizeInfo?.PrefferedSize ?? Size.Empty };
            zones[ID] = zone;
            foreach (var child in Children.OfType<NDockZoneData>().OrderBy(child => child.Index))
                zone.AddChild(child.CreateZone(manager, zones));
            return zone;
        }

        internal virtual NDockZone CreateZoneCore(NDockManager manager) => new NDockZone();
    }

    /// <summary>A saved zone that hosts a control found again by its key (the document view).</summary>
    public class NControlHostData : NDockZoneData
    {
        internal const string DocumentViewKey = "DocumentViewHost";

        public string Key { get; set; }

        internal override NDockZone CreateZoneCore(NDockManager manager) => manager.DocumentManager.DocumentViewHost;
    }

    /// <summary>A saved zone that holds docking panels.</summary>
    public class NDockingPanelHostData : NDockZoneData
    {
        public int SelectedIndex { get; set; }

        internal override NDockZone CreateZoneCore(NDockManager manager) => new NDockingPanelHost { SelectedIndex = SelectedIndex };
    }

    /// <summary>A saved panel container with its root zone.</summary>
    public class NDockingPanelContainerData
    {
        public Guid ID { get; set; }
        public string Key { get; set; }
        public Type Type { get; set; }
        public bool IsSaved { get; set; }
        public object RootZoneData { get; set; }
    }

    /// <summary>The saved sizes of the auto-hide strips.</summary>
    public class NAutoHideStripsData
    {
        public bool IsSaved { get; set; }
        public Type Type { get; set; }
        public Size TopContainerSize { get; set; }
        public Size LeftContainerSize { get; set; }
        public Size BottomContainerSize { get; set; }
        public Size RightContainerSize { get; set; }
    }

    /// <summary>Where a saved panel stands: its container, zone, place in the zone and state.</summary>
    public class NDockingPanelState
    {
        public Guid ContainerID { get; set; }
        public Guid ZoneID { get; set; }
        public int Index { get; set; }
        public DockState State { get; set; }
        public bool StateSaved { get; set; }
    }

    /// <summary>A saved layout of a dock manager; LoadData puts it back on the manager it refers to.</summary>
    public class NDockManagerData : INReferenceHolder
    {
        private NDockManager _manager;

        public NDockingPanelContainerData RootContainerData { get; set; }

        public NAutoHideStripsData AutoHideStripsData { get; set; }

        /// <summary>The saved state of each panel, by the panel's key.</summary>
        public Dictionary<string, NDockingPanelState> PanelStates { get; set; } = new Dictionary<string, NDockingPanelState>();

        public void UpdateReferences(object reference) => _manager = reference as NDockManager;

        public void LoadData() => _manager?.LoadLayout(this);
    }

    /// <summary>
    /// Saves and loads a dock manager's layout; the derived class chooses the format, and raises StateSaved and StateLoaded.
    /// </summary>
    public abstract class NDockingFrameworkState
    {
        protected NDockingFrameworkState(NDockManager manager)
        {
            Manager = manager;
        }

        protected NDockManager Manager { get; }

        public event EventHandler StateSaved;

        public event EventHandler StateLoaded;

        public bool Save(Stream stream) => SaveCore(stream);

        public bool Load(Stream stream) => LoadCore(stream);

        protected abstract bool SaveCore(Stream stream);

        protected abstract bool LoadCore(Stream stream);

        protected virtual void OnStateSaved(EventArgs e) => StateSaved?.Invoke(this, e);

        protected virtual void OnStateLoaded(EventArgs e) => StateLoaded?.Invoke(this, e);
    }
}
