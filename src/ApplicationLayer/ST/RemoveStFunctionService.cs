/*
 * Deletes an ST function from the library. It finds the function behind the library node, asks the
 * user to confirm when the project still uses it, and has the ST context remove it. Only then does
 * it clear the local traces: the library node, the repository entry and any open editor tab. Last,
 * it flags the project as modified and the program as needing an update. Local state is touched
 * only after the ST context accepted the removal, so a refused or cancelled removal changes
 * nothing here.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ExternalInterfaces.DomainEvents;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class RemoveStFunctionService
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IMainPresenter _mainPresenter;
		private readonly IFunctionRepository _stFunctionRepository;

		public RemoveStFunctionService(ICommandProcessor stContextProcessor, IMainPresenter mainPresenter, IFunctionRepository stFunctionRepository)
		{
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
			_mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
			_stFunctionRepository = stFunctionRepository ?? throw new ArgumentNullException(nameof(stFunctionRepository));
		}

		public void RemoveFromLibraryByNode(NMaster node, NLibraryDocument libraryDocument,
			DrawingDocument projectDocument, ILibraryPresenter libraryPresenter,
			IFindFunctionUsagesService findFunctionUsagesService)
		{
			if (node is null)
			{
				throw new ArgumentNullException(nameof(node));
			}

			if (libraryDocument is null)
			{
				throw new ArgumentNullException(nameof(libraryDocument));
			}

			// SingleOrDefault throws when the node holds more than one function element, and the
			// ?? turns zero elements into an InvalidOperationException, so the node must hold
			// exactly one.
			var functionUId = (node.Nodes.OfType<StFunctionElement>().SingleOrDefault() ?? throw new InvalidOperationException()).FunctionUId;
			var function = _stFunctionRepository.LoadById(functionUId) ?? throw new InvalidOperationException();

			try
			{
				var hasFunctionUsages = findFunctionUsagesService.FindByFunction(function, projectDocument).Count() > 0;
				// Usages alone don't block removal; any dialog result other than OK cancels with
				// nothing changed.
				if (hasFunctionUsages && libraryPresenter.ShowFunctionUsedDialog() != DialogResult.OK)
				{
					return;
				}
				_stContextProcessor.Handle(new RemoveFunctionCommand(functionUId))
					.ThrowIfCommandExecutedWithException();
			}
			catch (ContractException exception)
			{
				throw new InvalidOperationException(exception.GetBaseException().Message);
			}

			RemoveNodeFromLibraryDocument(node, libraryDocument);
			_stFunctionRepository.RemoveById(functionUId);
			_mainPresenter.RemoveTabByFunctionId(functionUId);
			DomainEvents.Raise(new ProjectModifiedEvent());
			projectDocument.SetNeedUpdateProgram();
		}

		private static void RemoveNodeFromLibraryDocument(INNode node, NLibraryDocument libraryDocument)
		{
			libraryDocument.EventSinkService.Pause();
			libraryDocument.RemoveChild(node);
			libraryDocument.EventSinkService.Resume();
			libraryDocument.UpdateAllViews();
		}
	}
}
