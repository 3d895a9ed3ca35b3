/*
 * Jumps from a usages list entry to an ST function block on the project scheme. It confirms the
 * element can still be scrolled to and brings the drawing's tab forward. It then scrolls to the
 * element, makes it the sole selection in every drawing view of the project document and refreshes
 * the views.
 */
using System;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class ShowUsageOnSchemeCommand : ICommand
	{
		private readonly StFunctionElement _stFunctionElement;
		private readonly DrawingDocument _projectDocument;
		private readonly IMainPresenter _mainPresenter;
		private readonly IEditFunctionService _editFunctionService;

		public ShowUsageOnSchemeCommand(StFunctionElement stFunctionElement, DrawingDocument projectDocument,
			IMainPresenter mainPresenter, IEditFunctionService editFunctionService)
		{
			_stFunctionElement = stFunctionElement;
			_projectDocument = projectDocument;
			_mainPresenter = mainPresenter;
			_editFunctionService = editFunctionService;
		}

		public void Execute()
		{
			var scrollToElementCommand = new ScrollToElementCommand(_stFunctionElement);
			// A scroll command that can't execute is treated as the element no longer being on the
			// scheme.
			if (!scrollToElementCommand.CanExecute())
			{
				throw new UsageNotExistException();
			}

			if (_stFunctionElement.Drawing == null)
			{
				throw new InvalidOperationException();
			}

			var tabByDrawingDocument = _mainPresenter.GetTabByDrawingDocumentId(_stFunctionElement.Drawing.UniqueId);
			// With no tab open for the drawing, the project's drawing is opened in a new tab.
			if (tabByDrawingDocument is null)
			{
				_mainPresenter.AddTabOfProjectDocument(_projectDocument, Properties.Resources.TitleProject, false);
			}
			else
			{
				_mainPresenter.ActivateTab(tabByDrawingDocument);
			}

			scrollToElementCommand.Execute();
			// Selection is set per view because each NDrawingView of the document carries its own
			// Selection.
			foreach (var node in _projectDocument.Views.OfType<NDrawingView>())
			{
				node.Selection.SingleSelect(_stFunctionElement);
			}

			_projectDocument.SmartRefreshAllViews();
		}
	}
}
