/*
 * Reacts to events from the ST context. A changed function is pushed into the components library,
 * and a request to open a function shows its tab. Changes in undo or redo availability are applied
 * to the document in that function's tab. Any other event type falls through the switch and is
 * ignored.
 */
using CommandProcessor;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.Events;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
	public sealed class StContextEventHandler : IEventHandler
	{
		private readonly ChangeAvailabilityOfHistoryService _changeAvailabilityOfHistory;
		private readonly ChangeFunctionInComponentsLibraryService _changeFunctionInComponentsLibrary;
		private readonly ILibraryPresenter _libraryController;
		private readonly IMainPresenter _mainPresenter;

		public StContextEventHandler(IFunctionRepository functionRepository, ILibraryPresenter libraryController,
			IMainPresenter mainPresenter)
		{
			_libraryController = libraryController;
			_mainPresenter = mainPresenter;
			// Both services are created here rather than passed in; only the library service needs
			// the function repository.
			_changeAvailabilityOfHistory = new ChangeAvailabilityOfHistoryService();
			_changeFunctionInComponentsLibrary = new ChangeFunctionInComponentsLibraryService(functionRepository);
		}

		public void Handle(Event @event)
		{
			switch (@event)
			{
				case FunctionChangedEvent functionChanged:
					When(functionChanged);
					break;
				case NeedToOpenFunctionEvent needToOpenFunction:
					When(needToOpenFunction);
					break;
				case AvailabilityOfUndoChangedEvent availabilityOfUndoChanged:
					When(availabilityOfUndoChanged);
					break;
				case AvailabilityOfRedoChangedEvent availabilityOfRedoChanged:
					When(availabilityOfRedoChanged);
					break;
			}
		}

		private void When(FunctionChangedEvent ev)
		{
			_changeFunctionInComponentsLibrary.ChangeByMessage(ev.Function, _libraryController, _mainPresenter);
		}

		private void When(NeedToOpenFunctionEvent ev)
		{
			_mainPresenter.ShowDocumentByFunctionId(ev.FunctionId);
		}

		private void When(AvailabilityOfUndoChangedEvent ev)
		{
			// The tab's client must be an IViewPanel; when no tab is open for the function, or its
			// client is some other type, the change is skipped.
			var formView = _mainPresenter.GetTabByFunctionId(ev.FunctionId)?.Client as IViewPanel;
			if (formView == null)
				return;

			// If the panel has no main view, a null document is passed to the service.
			_changeAvailabilityOfHistory.ChangeUndoTo(ev.IsAvailable, formView.GetMainView()?.Document);
		}

		private void When(AvailabilityOfRedoChangedEvent ev)
		{
			var formView = _mainPresenter.GetTabByFunctionId(ev.FunctionId)?.Client as IViewPanel;
			if (formView == null)
				return;

			_changeAvailabilityOfHistory.ChangeRedoTo(ev.IsAvailable, formView.GetMainView()?.Document);
		}
	}
}
