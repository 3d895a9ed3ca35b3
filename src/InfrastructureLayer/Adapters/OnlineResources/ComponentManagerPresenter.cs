/*
 * Builds the component manager's two tabs, an online catalogue and a local library, each with its
 * own presenter, grid page, header check-box cell and grid behaviour, while the import service,
 * logger, index service and project status synchronizer are shared. Metadata picked in either tab
 * reaches one handler that updates DescriptionFileName and replaces MetaDataControl. Loading is
 * chained: the first completed library load starts the online load, and components added from the
 * online tab trigger a library reload.
 */
using System;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.Interfaces;
using Owen.General.OnlineDescriptions;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ComponentManagerPresenter : MVP.BaseViewModel
    {
        private readonly OnlineComponentManagerPresenter _onlinePresenter;
        private readonly ComponentLibraryPresenter _libraryPresenter;
        private readonly OnlineComponentManagerPage _onlinePage;
        private readonly ComponentManagerLibraryPage _libraryPage;
        private readonly Control _emptyLabel;
        private Control _metaDataControl;

        private NTabPage _selectedPage;
        private string _descriptionFileName;

        public NTabPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                // Null and the current page are ignored, so activation callbacks run only on a
                // real change.
                if (value == null || _selectedPage == value)
                {
                    return;
                }

                // Each page's first child control is treated as its view; Controls[0] is read
                // directly, so every page set here needs at least one child control.
                if (_selectedPage?.Controls[0] is IActivatedView prevView)
                {
                    prevView.OnDeactivatedView();
                }

                _selectedPage = value;

                if (value.Controls[0] is IActivatedView nextView)
                {
                    nextView.OnActivatedView();
                }
            }
        }

        public Control MetaDataControl
        {
            get
            {
                // With no metadata view set, the gray placeholder label fills the area.
                return _metaDataControl ?? _emptyLabel;
            }
            set
            {
                // The previous view is disposed before being replaced; the placeholder label is
                // never stored in this field, so it is not disposed here.
                _metaDataControl?.Dispose();
                _metaDataControl = value;
                OnPropertyChanged("MetaDataControl");
            }
        }

        public string DescriptionFileName
        {
            get => _descriptionFileName;
            private set
            {
                // Names that differ only in letter case under the current culture count as equal
                // and raise no notification.
                if (string.Equals(_descriptionFileName, value, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }

                _descriptionFileName = value;
                OnPropertyChanged("DescriptionFileName");
            }
        }

        public ComponentManagerPresenter(ImportComponentToProjectService importComponentToProject, HidingOuputLogPresenter logger, IReadFromFileService readFromFileService, IIndexFileNameIfNeededService indexFileNameIfNeeded)
        {
            _emptyLabel = new Label()
            {
                Dock = DockStyle.Fill,
                Text = Resources.EmptyMetaDataInfo,
                ForeColor = Color.DarkGray,
                TextAlign = ContentAlignment.MiddleCenter
            };
            var behaviour = new ComponentDataGridBehaviour();
            var synchronizer = new ComponentManagerProjectStatusSynchronizer();
            var onlineProxy = new ComponentManagerOnlineProxy();
            var headerCell = new CustomDataGridViewCheckBoxColumnHeaderCell();
            _onlinePresenter = new OnlineComponentManagerPresenter(importComponentToProject, headerCell, logger, onlineProxy, synchronizer, indexFileNameIfNeeded);
            _onlinePage = new OnlineComponentManagerPage(_onlinePresenter, headerCell, behaviour);
            // Adding components from the online catalogue reloads the library so its tab lists
            // them.
            _onlinePresenter.ComponentsAddedToLibraryEvent += (sender, args) => LoadLibrary();
            _onlinePresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;

            // Fresh behaviour and header cell instances are created, so the two pages never share
            // them.
            behaviour = new ComponentDataGridBehaviour();
            headerCell = new CustomDataGridViewCheckBoxColumnHeaderCell();
            _libraryPresenter = new ComponentLibraryPresenter(importComponentToProject, headerCell, logger, synchronizer, readFromFileService, indexFileNameIfNeeded);
            _libraryPage = new ComponentManagerLibraryPage(_libraryPresenter, headerCell, behaviour);
            // LoadOnlineBase unsubscribes itself, so only the first Loaded event starts the online
            // load.
            _libraryPresenter.Loaded += LoadOnlineBase;
            _libraryPresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;
        }

        private void OnMetaDataSelectedEvent(object sender, IViewableMetaData selectedComponentMetaData, string descriptionFileName)
        {
            DescriptionFileName = descriptionFileName;
            // A null metadata object leaves MetaDataControl null, which makes the getter show the
            // placeholder label again.
            MetaDataControl = selectedComponentMetaData?.CreateMetaDataView();
        }

        internal void LoadLibrary()
        {
            _libraryPresenter.LoadLibraryComponentsInfo();
        }

        private void LoadOnlineBase(object sender, EventArgs e)
        {
            _libraryPresenter.Loaded -= LoadOnlineBase;
            _onlinePresenter.LoadOnlineComponentsInfo();
        }

        public Control[] GetLibraryTabs()
        {
            // The online page comes first in the returned array.
            return new Control[] {_onlinePage, _libraryPage};
        }
    }
}
