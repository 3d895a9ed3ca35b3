/*
 * Refreshes the usages panel for one ST function. It first sends the ST context an end-observe
 * command for the function id, then reloads the function and returns the usage list the find
 * service gives for observation, setting the panel title along the way. The id, project drawing
 * and collaborators are fixed at construction, so one instance always refreshes the same function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using STContext.Messages;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class RefreshFunctionUsagesCommand
	{
		private readonly IFindFunctionUsagesService _findFunctionUsages;
		private readonly Guid _functionUId;
		private readonly DrawingDocument _projectDocument;
		private readonly IFunctionRepository _functionRepository;
		private readonly ICommandProcessor _stContextProcessor;

		public RefreshFunctionUsagesCommand(IFindFunctionUsagesService findFunctionUsages, Guid functionUId,
			DrawingDocument projectDocument, IFunctionRepository functionRepository,
			ICommandProcessor stContextProcessor)
		{
			_findFunctionUsages = findFunctionUsages;
			_functionUId = functionUId;
			_projectDocument = projectDocument;
			_functionRepository = functionRepository;
			_stContextProcessor = stContextProcessor;
		}

		public IEnumerable<UsageData> Execute(IUsagesPanelPresenter presenter)
		{
			_stContextProcessor.Handle(new EndObserveFunctionUsagesCommand(_functionUId))
				.ThrowIfCommandExecutedWithException();
			var function = _functionRepository.LoadById(_functionUId);

			// A function deleted from the repository leaves the panel with the bare caption and no
			// rows instead of failing.
			if (function is null)
			{
				presenter.PanelTitle = Resources.StFunctionUsages;
				return Enumerable.Empty<UsageData>();
			}

			presenter.PanelTitle = Resources.StFunctionUsages + @" " + function.Name;
			return _findFunctionUsages.FindForObservation(function, _projectDocument);
		}
	}
}
