using System;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// Takes a function that the ST editor changed into the project: the stored function takes the
	/// changes, and the library's ST tab and the function's editor tab show them.
	/// </summary>
	public sealed class ChangeFunctionInComponentsLibraryService
	{
		private readonly IFunctionRepository _functionRepository;

		public ChangeFunctionInComponentsLibraryService(IFunctionRepository functionRepository)
		{
			_functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
		}

		public void ChangeByMessage(STContext.Messages.Function message, ILibraryPresenter libraryPresenter, IMainPresenter mainPresenter)
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			var changedFunction = StContextTranslator.From(message);
			var function = _functionRepository.LoadById(changedFunction.Id) ?? throw new InvalidOperationException();
			function.TakeChangesFrom(changedFunction);

			libraryPresenter.UpdateStFunctionsTab();
			mainPresenter.UpdateTitleDocumentByFunctionId(function.Id, function.Name);
		}
	}
}
