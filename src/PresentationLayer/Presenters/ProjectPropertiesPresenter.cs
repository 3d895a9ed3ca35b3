/*
 * Shows project property pages as tabs, swaps the displayed control when the selection changes,
 * and applies all pages on OK. Each tab is built from its page, and its Param is read back both as
 * a Control for display and as an IProjectPropertyPage for validation, so each page has to be
 * both. Leaving a tab marks it with an error image when its page reports an error, and entering a
 * tab clears that mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public sealed class ProjectPropertiesPresenter : MVP.BaseViewModel
    {
        private readonly List<NTab> _tabs;
        private readonly List<IProjectPropertyPage> _pages;
        private NTab _selectedTab;

        public List<NTab> Tabs
        {
            get { return _tabs; }
        }

        public Control Content
        {
            // A tab whose Param is null shows one shared NotSettingsView, which the Lazy creates
            // on first need.
            get { return (Control)(_selectedTab.Param ?? _lazyEmptyControl.Value); }
        }

        public NTab SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                if (_selectedTab == value) return;
                // Marks the tab being left: ImageIndex is 0 when GetError returns text and -1 when
                // it returns null or empty. The tooltip is set in both cases.
                if (_selectedTab != null) MarkTabAsError(_selectedTab);
                _selectedTab = value;
                if (value != null) ResetTab(value);
                OnPropertyChanged(nameof(Content));
            }
        }

        private static void MarkTabAsError(NTab tab)
        {
            tab.ImageIndex = string.IsNullOrEmpty(((IProjectPropertyPage)tab.Param!).GetError()) ? -1 : 0;
            tab.TooltipText = Resources.ShouldFixPageWithWrongData;
        }

        private static void ResetTab(NTab tab)
        {
            tab.ImageIndex = -1;
            tab.TooltipText = null;
        }

        private readonly Lazy<Control> _lazyEmptyControl = new(()=> new NotSettingsView());

        public ProjectPropertiesPresenter(IEnumerable<IProjectPropertyPage> pages)
        {
            _pages = pages.ToList();
            // At least one page is required so the first tab can be selected; an empty sequence
            // throws InvalidOperationException.
            if (_pages.Count == 0) throw new InvalidOperationException();
            _tabs = _pages.Select(item => new NTab(item){Text = item.Text}).ToList();
            _selectedTab = _tabs[0];
        }

        internal void OnOk()
        {
            // Pages are applied in the order given to the constructor.
            foreach (IProjectPropertyPage page in _pages) page.OnOk();
        }
    }
}
