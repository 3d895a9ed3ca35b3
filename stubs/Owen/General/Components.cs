// Stand-in for the maker's library component descriptions (Owen.General, Owen.General.OnlineDescriptions): metadata of macros and devices, online catalog entries and selection.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.General.OnlineDescriptions;

namespace Owen.General
{
    /// <summary>
    /// What the library keeps about a component: its identity, texts, tags, picture and dates, and the states that the
    /// component managers show (installed in the project, in the library, selected).
    /// </summary>
    public abstract class ComponentMetaDataBase : IComponentDescription, IViewableMetaData, INotifyPropertyChanged
    {
        private bool? _inProjectState;
        private bool? _inLibraryState;
        private bool _isSelected;

        protected ComponentMetaDataBase(Image image, IEnumerable<string> tags, DateTime creationDateTime, DateTime modificationDateTime)
        {
            Image = image;
            Tags = tags?.ToList() ?? new List<string>();
            CreationDateTime = creationDateTime;
            ModificationDateTime = modificationDateTime;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract ComponentTypesEnum Type { get; }

        public Guid UniqueId { get; set; }

        /// <summary>Changes with every new version of the component.</summary>
        public Guid ModificationId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        public string GroupName { get; set; }

        public List<string> Tags { get; }

        public Image Image { get; set; }

        public DateTime CreationDateTime { get; set; }

        public DateTime ModificationDateTime { get; set; }

        public bool? InProjectState
        {
            get => _inProjectState;
            set => Set(ref _inProjectState, value, nameof(InProjectState));
        }

        public bool? InLibraryState
        {
            get => _inLibraryState;
            set => Set(ref _inLibraryState, value, nameof(InLibraryState));
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value, nameof(IsSelected));
        }

        public abstract Control CreateMetaDataView();

        public bool CheckTags(IEnumerable<string> tags) => tags.Any(Tags.Contains);

        protected ComponentMetaDataSnapshot CreateMetaDataSnapshot() =>
            new ComponentMetaDataSnapshot(UniqueId, ModificationId, Name, Description, Author, GroupName, Tags, Image, CreationDateTime, ModificationDateTime);

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>The saved state of a component's metadata.</summary>
    public sealed class ComponentMetaDataSnapshot
    {
        public ComponentMetaDataSnapshot(Guid uniqueId, Guid modificationId, string name, string description, string author, string groupName,
            IEnumerable<string> tags, Image image, DateTime creationDateTime, DateTime modificationDateTime)
        {
            UniqueId = uniqueId;
            ModificationId = modificationId;
            Name = name;
            Description = description;
            Author = author;
            GroupName = groupName;
            Tags = tags.ToArray();
            Image = image;
            CreationDateTime = creationDateTime;
            ModificationDateTime = modificationDateTime;
        }

        public Guid UniqueId { get; }

        public Guid ModificationId { get; }

        public string Name { get; }

        public string Description { get; }

        public string Author { get; }

        public string GroupName { get; }

        public IReadOnlyList<string> Tags { get; }

        public Image Image { get; }

        public DateTime CreationDateTime { get; }

        public DateTime ModificationDateTime { get; }
    }

    /// <summary>A view that shows the metadata of one kind of component.</summary>
    public interface IMetaDataView<in T>
    {
        void DisplayMetaData(T component);
    }
}

namespace Owen.General.OnlineDescriptions
{
    /// <summary>A component as the component managers list it.</summary>
    public interface IComponentDescription
    {
        ComponentTypesEnum Type { get; }

        string Name { get; }

        string Description { get; }

        List<string> Tags { get; }

        bool IsSelected { get; set; }

        /// <summary>Whether the project holds the component; null while not known.</summary>
        bool? InProjectState { get; set; }

        /// <summary>Whether the library holds the component; null while not known.</summary>
        bool? InLibraryState { get; set; }

        /// <summary>True when the component has any of the tags.</summary>
        bool CheckTags(IEnumerable<string> tags);
    }

    /// <summary>Metadata that has a view to show it.</summary>
    public interface IViewableMetaData
    {
        Control CreateMetaDataView();
    }

    /// <summary>An entry of an online catalog of components, read from the catalog's XML.</summary>
    public abstract class ComponentManagerOnlineEntity : IComponentDescription, INotifyPropertyChanged
    {
        private bool? _inProjectState;
        private bool? _inLibraryState;
        private bool _isSelected;
        private bool _visible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract ComponentTypesEnum Type { get; }

        public Guid UniqueId { get; set; }

        public Guid ModificationId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string GroupName { get; set; }

        public List<string> Tags { get; set; } = new List<string>();

        /// <summary>The component's file in the catalog.</summary>
        public string FileName { get; set; }

        /// <summary>The file of the component's metadata in the catalog.</summary>
        public string FileMetaData { get; set; }

        /// <summary>The file of the component's description in the catalog, if any.</summary>
        public string FileDescription { get; set; }

        public bool? InProjectState
        {
            get => _inProjectState;
            set => Set(ref _inProjectState, value, nameof(InProjectState));
        }

        public bool? InLibraryState
        {
            get => _inLibraryState;
            set => Set(ref _inLibraryState, value, nameof(InLibraryState));
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value, nameof(IsSelected));
        }

        /// <summary>Whether the entry passes the manager's filters.</summary>
        public bool Visible
        {
            get => _visible;
            set => Set(ref _visible, value, nameof(Visible));
        }

        public bool CheckTags(IEnumerable<string> tags) => tags.Any(Tags.Contains);

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>A macro of the online catalog.</summary>
    public class OnlineMacro : ComponentManagerOnlineEntity
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.Macro;
    }

    /// <summary>A network device description of the online catalog.</summary>
    public class OnlineLibraryNetDevice : ComponentManagerOnlineEntity
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.Device;
    }

    /// <summary>
    /// Keeps a header check box and the selection of a list's items in step: checking the header selects every shown
    /// item, and the header is checked while every shown item is selected.
    /// </summary>
    public sealed class SelectionManager<T> where T : class, IComponentDescription
    {
        private readonly ISelectionHeaderView _view;
        private readonly SourceList<T> _items;
        private bool _updating;

        public SelectionManager(ISelectionHeaderView view, SourceList<T> items)
        {
            _view = view;
            _items = items;
            _view.SelectionHeaderChanged += OnHeaderChanged;
        }

        public void SubscribeToSelectionEvent(T item)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnItemChanged;
            }
        }

        public void UnSubscribeToSelectionEvent(T item)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= OnItemChanged;
            }
        }

        private void OnHeaderChanged(object sender, EventArgs e)
        {
            _updating = true;
            try
            {
                foreach (var item in _items)
                {
                    item.IsSelected = _view.CheckState.GetValueOrDefault();
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_updating || e.PropertyName != nameof(IComponentDescription.IsSelected))
            {
                return;
            }
            var selected = _items.Where(item => item.IsSelected).Count();
            bool? state = selected == 0 ? false : selected == _items.Count ? true : null;
            if (_view.CheckState != state)
            {
                _updating = true;
                try
                {
                    _view.CheckState = state;
                }
                finally
                {
                    _updating = false;
                }
            }
        }
    }
}
