/*
 * Filters a list of component descriptions by free text, category tags and component type, and
 * tells listeners which tags remain and which item's metadata was picked. Every filter change runs
 * FilterCollection, which clears the selection, applies all three checks together to
 * ManagerComponents and updates the Visible flag of online entities. Changing the text or type
 * filter also empties the category filter and rebuilds the category list through
 * CategoriesChanging. Setting the category filter only filters again, so the offered categories
 * stay those of the current text and type result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.General.Interfaces;
using Owen.General.OnlineDescriptions;
using ProgramRelayFBD.Properties;
using Category = ProgramRelayFBD.PresentationLayer.Views.CategoryFilterView.Category;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public abstract class ComponentManagerBasePresenter<T> : MVP.BaseViewModel where T : class, IComponentDescription
    {
        private string _textFilter;
        private ComponentTypesEnum _typeFilter;
        protected readonly SelectionManager<T> SelectionManager;
        private bool _isReadyToInstalling = true;
        private List<string> _categoryFilters;

        /// <summary>
        /// Maps the localized display names exposed by ComponentNames to enum values; TypeFilter
        /// both reads and writes through this table.
        /// </summary>
        protected Dictionary<string, ComponentTypesEnum> ComponentTypesDictionary =
            new Dictionary<string, ComponentTypesEnum>
            {
                {Resources.All, ComponentTypesEnum.All},
                {Resources.Macroes, ComponentTypesEnum.MacroDevice},
                {Resources.NetDevices, ComponentTypesEnum.NetDevice}
            };

        protected ComponentManagerBasePresenter(ISelectionHeaderView view)
        {
            IsFiltering = false;
            _categoryFilters = new List<string>();
            ManagerComponents = new SourceList<T>();
            SelectionManager = new SelectionManager<T>(view, ManagerComponents);
        }

        public delegate void ComponentsCategoriesHandler(IEnumerable<Category> categories);

        public delegate void MetadataSelectedHandler(object sender, IViewableMetaData selectedItemMetaData,
            string descriptionFileName);

        public event ComponentsCategoriesHandler CategoriesChanging;

        public event MetadataSelectedHandler MetaDataSelectedEvent;

        public bool IsFiltering { get; set; }

        public SourceList<T> ManagerComponents { get; set; }

        public virtual string TextFilter
        {
            get { return _textFilter; }
            set
            {
                _textFilter = value;
                OnPropertyChanged("TextFilter");
                // Category choices are emptied in place before filtering, so a new text search
                // starts from all categories and the event below lists only tags of the new
                // result.
                CategoryFilters.Clear();
                FilterCollection();
                FireCategoriesChanging();
            }
        }

        public virtual List<string> CategoryFilters
        {
            get { return _categoryFilters; }
            set
            {
                _categoryFilters = value;
                OnPropertyChanged("CategoryFilters");
                FilterCollection();
            }
        }

        public virtual string TypeFilter
        {
            // Reverse lookup from enum to display name; when no entry matches, FirstOrDefault
            // yields a default pair and the getter returns null.
            get { return ComponentTypesDictionary.FirstOrDefault(t => t.Value == _typeFilter).Key; }
            set
            {
                // The indexer throws KeyNotFoundException for a name not in ComponentNames, before
                // the stored filter is changed.
                _typeFilter = ComponentTypesDictionary[value];
                OnPropertyChanged("TypeFilter");
                CategoryFilters.Clear();
                FilterCollection();
                FireCategoriesChanging();
            }
        }

        public IEnumerable<string> ComponentNames
        {
            get { return ComponentTypesDictionary.Keys; }
        }

        public bool IsReadyToInstalling
        {
            get { return _isReadyToInstalling; }
            set
            {
                _isReadyToInstalling = value;
                OnPropertyChanged(() => IsReadyToInstalling);
            }
        }

        private void FilterCollection()
        {
            try
            {
                // IsFiltering is true only during this pass; the finally block resets it even when
                // filtering throws.
                IsFiltering = true;
                // Deselection runs on the items listed before the new filter applies, so items
                // about to be hidden are not left selected.
                ClearSelection();
                ManagerComponents.Filter(
                    c => CheckText(c) && CheckCategory(c) && CheckType(c));
                // Visibility is reset in two passes: every original item of the online entity type
                // is hidden, then those that ManagerComponents yields after Filter are shown
                // again; other element types are left untouched.
                foreach (var element in ManagerComponents.GetOriginalItems().OfType<ComponentManagerOnlineEntity>())
                {
                    element.Visible = false;
                }
                foreach (var element in ManagerComponents.OfType<ComponentManagerOnlineEntity>())
                {
                    element.Visible = true;
                }
            }
            finally
            {
                IsFiltering = false;
            }
        }

        private void ClearSelection()
        {
            foreach (var item in ManagerComponents.Where(c => c.IsSelected))
            {
                item.IsSelected = false;
            }
        }

        protected void ClearFilter()
        {
            // Fields are written directly instead of through the setters, so no property change or
            // CategoriesChanging event is raised and only one filter pass runs.
            _categoryFilters.Clear();
            _textFilter = String.Empty;
            _typeFilter = ComponentTypesEnum.All;
            FilterCollection();
        }

        private bool CheckType(IComponentDescription component)
        {
            return _typeFilter == ComponentTypesEnum.All || _typeFilter == component.Type;
        }

        private bool CheckCategory(IComponentDescription component)
        {
            // An empty category list accepts every component; otherwise the decision is left to
            // the component's CheckTags.
            return !CategoryFilters.Any() || component.CheckTags(CategoryFilters);
        }

        private bool CheckText(IComponentDescription component)
        {
            if(string.IsNullOrEmpty(TextFilter))
                return true;

            // Case-insensitive substring match on name or description, e.g. filter "Timer" accepts
            // a component named "OnTimer"; null or empty names and descriptions never match.
            return (!string.IsNullOrEmpty(component.Name) && component.Name.ToLowerInvariant().Contains(TextFilter.ToLowerInvariant())) || 
                   (!string.IsNullOrEmpty(component.Description) && component.Description.ToLowerInvariant().Contains(TextFilter.ToLowerInvariant()));
        }

        protected void FireCategoriesChanging()
        {
            if (CategoriesChanging == null) return;
            List<Category> categories = new List<Category>();
            // Each distinct tag among the currently listed components is paired with how many of
            // them carry it; tag sets {A,B} and {A} give A:2 and B:1.
            foreach (var tag in ManagerComponents.SelectMany(c => c.Tags).Distinct())
            {
                int count = ManagerComponents.Count(c => c.Tags.Contains(tag));
                categories.Add(new Category(tag, count));
            }
            CategoriesChanging(categories);
        }

        protected void SetInstalledState(IComponentDescription component, bool? installed, LoadDestination destination = LoadDestination.ToProject)
        {
            // The nullable flag is stored as given, so null stays a third state; ToProject writes
            // the project state and any other destination writes the library state.
            if (destination == LoadDestination.ToProject)
                component.InProjectState = installed;
            else
                component.InLibraryState = installed;
        }

        public void FireMetaDataSelectionChanged(object selectedObject, string descriptionFileName)
        {
            // Objects not implementing IViewableMetaData become null, and the event is still
            // raised with that null.
            var selectedComponentMetaData = selectedObject as IViewableMetaData;
            MetaDataSelectedEvent?.Invoke(this, selectedComponentMetaData, descriptionFileName);
        }
    }
}
