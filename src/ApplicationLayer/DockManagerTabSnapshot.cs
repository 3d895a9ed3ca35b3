/*
 * Captures a form's open document tabs, its active tab and a scheme snapshot so they can be put
 * back later. RestoreTabs reshows the tabs in captured order, then reactivates the saved tab;
 * RestoreDuplicateView applies the saved duplicate-view settings to the first open panel whose
 * main view holds a project document.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	using System.Collections.Generic;
	using System.Linq;
	using Nevron.UI.WinForm.Controls;
	using Owen.ExternalInterfaces;
	using ProgramRelayFBD.DomainLayer.Project;

	public sealed class DockManagerTabSnapshot
	{
		private readonly List<NUIDocument> _tabs;
		private readonly NUIDocument _activeTab;
		private readonly ContainerSchemeSnapshot _projectTabClientSnapshot;

		public DockManagerTabSnapshot(IEnumerable<NUIDocument> tabs, NUIDocument activeTab, ContainerSchemeSnapshot projectTabClientSnapshot)
		{
			_activeTab = activeTab;
			_projectTabClientSnapshot = projectTabClientSnapshot;
			_tabs = tabs.ToList();
		}
		
		public void RestoreTabs(IFormView form)
		{
			foreach(var tab in _tabs)
			{
				form.Presenter.ShowDocumentTab(tab);
			}

			if(!ReferenceEquals(form.DockManager.DocumentManager.ActiveDocument, _activeTab))
				form.DockManager.DocumentManager.ActiveDocument = _activeTab;
		}

		public void RestoreDuplicateView(IFormView form)
		{
			var va = form.DockManager.DocumentManager.Documents
				.Select(item => item.Client)
				.OfType<IViewPanel>()
				.FirstOrDefault(item => ProjectDocumentTypeSpecification.Instance
					.IsSatisfied(item.GetMainView()?.Document.GetType()))
				as ContainerScheme;
			// Nothing is restored when no such panel is open, or when the first matching panel is
			// not a ContainerScheme.
			if(!(va is null))
			{
				va.CanShowDuplicateView = _projectTabClientSnapshot.CanShowDuplcateView;
				va.ShowDuplicateView(_projectTabClientSnapshot.DuplicateViewWidth);
			}
		}
	}
}
