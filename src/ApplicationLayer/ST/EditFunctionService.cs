/*
 * Loads the function by id, sends it to the ST command processor in an edit command and opens the
 * returned editor in a new main-window tab titled with the function's name. Nothing is stored or
 * marked modified.
 */
using System;
using System.Windows;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// Opens a function of the project in the ST add-on's editor, in a tab of the main window.
	/// </summary>
	public sealed class EditFunctionService : IEditFunctionService
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IMainPresenter _mainPresenter;
		private readonly IFunctionRepository _functionRepository;

		public EditFunctionService(ICommandProcessor stContextProcessor, IMainPresenter mainPresenter, IFunctionRepository functionRepository)
		{
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
			_mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
			_functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
		}

		public void EditByFunctionId(Guid functionId)
		{
			// An unknown id throws FunctionNotFoundException before the add-on is called; the
			// message is formatted with the id and an empty string.
			var function = _functionRepository.LoadById(functionId)
				?? throw new FunctionNotFoundException(string.Format(Resources.StFunctionElementNotExist, functionId, string.Empty));

			// The function is converted to the add-on's type, and an exception reported in the
			// result is rethrown before any tab is added.
			var result = _stContextProcessor.Handle(new EditFunctionCommand(StContextTranslator.To(function)))
				.ThrowIfCommandExecutedWithException()
				.As<EditFunctionResult>();

			// The tab is keyed by the function id, which the main presenter later uses to find,
			// retitle or remove it.
			_mainPresenter.AddNewTabByStFunction(function.Id, (UIElement)result.Editor, function.Name);
		}
	}
}
