/*
 * Jumps from a usages list entry to a call of one ST function inside another function's source.
 * Execute re-queries the ST context for the current usages and checks that the stored entry is
 * still among them. It then opens or activates the editor tab of the function that contains the
 * call and asks the ST context to show the usage in the control hosted by that tab.
 */
using System;
using System.Linq;
using System.Windows.Forms.Integration;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class ShowUsageInOtherFunctionCommand : ICommand
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IMainPresenter _mainPresenter;
		private readonly FunctionUsage _usage;
		private readonly IEditFunctionService _editFunctionService;
		private readonly Guid _functionUId;

		public ShowUsageInOtherFunctionCommand(Guid functionUId, FunctionUsage usage, ICommandProcessor stContextProcessor,
			IMainPresenter mainPresenter, IEditFunctionService editFunctionService)
		{
			if (functionUId == Guid.Empty)
			{
				throw new ArgumentNullException(nameof(functionUId));
			}

			// A usage whose containing function is the function itself is refused; this command
			// only covers usages in other functions.
			if (functionUId == usage.FunctionUId)
			{
				throw new InvalidOperationException();
			}

			_functionUId = functionUId;
			_stContextProcessor = stContextProcessor;
			_mainPresenter = mainPresenter;
			_usage = usage;
			_editFunctionService = editFunctionService;
		}

		public void Execute()
		{
			var usages = _stContextProcessor.Handle(new GetFunctionUsagesCommand(_functionUId))
				.ThrowIfCommandExecutedWithException()
				.As<GetFunctionUsagesResult>().Usages;
			
			// An entry counts as present only if function id, line number and line position all
			// match, so an edit that moves the call makes the stored entry stale and Execute
			// throws UsageNotExistException.
			var usageFound = usages.Any(item =>
				Equals(item.FunctionUId, _usage.FunctionUId) &&
				Equals(item.LineNumber, _usage.LineNumber) &&
				Equals(item.LinePosition, _usage.LinePosition));

			if (!usageFound)
			{
				throw new UsageNotExistException();
			}

			var languageEditorTabPage = _mainPresenter.GetTabByFunctionId(_usage.FunctionUId);
			if (languageEditorTabPage is null)
			{
				_editFunctionService.EditByFunctionId(_usage.FunctionUId);
				languageEditorTabPage = _mainPresenter.GetTabByFunctionId(_usage.FunctionUId) ??
					throw new InvalidOperationException();
			}
			else
			{
				_mainPresenter.ActivateTab(languageEditorTabPage);
			}
			
			_stContextProcessor.Handle(
					new ShowFunctionUsageCommand(StContextTranslator.To(_usage), ((ElementHost) languageEditorTabPage.Client).Child))
				.ThrowIfCommandExecutedWithException();
		}
	}
}
