/*
 * Sends a create-function command to the ST command processor and throws if the result carries an
 * exception. Otherwise it converts the returned function to the domain type, stores it, raises a
 * project-modified event and opens a tab holding the editor control from the result.
 */
using System;
using System.Windows;
using CommandProcessor;
using Owen.ExternalInterfaces.DomainEvents;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// Has the ST add-on make a new function, keeps it in the project and opens it in its editor.
	/// </summary>
	public sealed class CreateStFunctionService
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IFunctionRepository _functionRepository;
		private readonly IMainPresenter _mainPresenter;

		public CreateStFunctionService(ICommandProcessor stContextProcessor, IFunctionRepository functionRepository, IMainPresenter mainPresenter)
		{
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
			_functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
			_mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
		}

		public void Create()
		{
			// If the add-on failed, this throws before anything is stored or marked modified.
			var result = _stContextProcessor.Handle(new CreateFunctionCommand())
				.ThrowIfCommandExecutedWithException()
				.As<CreateFunctionResult>();

			// The store and the modified event come before the tab, so the tab opens on a function
			// already in the repository.
			var function = StContextTranslator.From(result.Function);
			_functionRepository.Store(function);
			DomainEvents.Raise(new ProjectModifiedEvent());

			// The editor arrives as an object and is cast to a WPF UIElement; any other type
			// throws InvalidCastException.
			_mainPresenter.AddNewTabByStFunction(function.Id, (UIElement)result.Editor, function.Name);
		}
	}
}
