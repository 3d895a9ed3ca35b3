using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// Finds where a function is used: the function elements of the project's scheme, and the calls
	/// in the source of other functions, as the ST add-on reports them.
	/// </summary>
	public sealed class FindFunctionUsagesService : IFindFunctionUsagesService
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IMainPresenter _mainPresenter;
		private readonly IFunctionRepository _functionRepository;
		private readonly IEditFunctionService _editFunctionService;

		public FindFunctionUsagesService(ICommandProcessor stContextProcessor, IMainPresenter mainPresenter, IFunctionRepository functionRepository)
		{
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
			_mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
			_functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
			_editFunctionService = new EditFunctionService(stContextProcessor, mainPresenter, functionRepository);
		}

		public IEnumerable<UsageData> FindByFunction(Function function, DrawingDocument projectDocument)
		{
			return Find(function, projectDocument, new GetFunctionUsagesCommand(function.Id));
		}

		/// <summary>
		/// As <see cref="FindByFunction"/>, and the add-on goes on following the usages until it is
		/// told to end.
		/// </summary>
		public IEnumerable<UsageData> FindForObservation(Function function, DrawingDocument projectDocument)
		{
			return Find(function, projectDocument, new BeginObserveFunctionUsagesCommand(function.Id));
		}

		private IEnumerable<UsageData> Find(Function function, DrawingDocument projectDocument, Command usagesCommand)
		{
			if (function == null)
			{
				throw new ArgumentNullException(nameof(function));
			}

			var usagesOnScheme = projectDocument == null
				? Enumerable.Empty<UsageData>()
				: projectDocument.ActiveLayer.Nodes.OfType<StFunctionElement>()
					.Where(item => item.FunctionUId == function.Id)
					.Select(item => new UsageData(new[] { projectDocument.Title, item.ToString() ?? string.Empty },
						new ShowUsageOnSchemeCommand(item, projectDocument, _mainPresenter, _editFunctionService)))
					.ToList();

			var usages = _stContextProcessor.Handle(usagesCommand)
				.ThrowIfCommandExecutedWithException()
				.As<GetFunctionUsagesResult>().Usages;

			// A call of the function in its own source is not a usage from elsewhere.
			var usagesInFunctions = usages
				.Where(item => item.FunctionUId != function.Id)
				.Select(StContextTranslator.From)
				.Select(item => new UsageData(
					new[]
					{
						Resources.LibraryComponentStFunctions,
						_functionRepository.LoadById(item.FunctionUId)?.Name ?? item.FunctionUId.ToString(),
						$"{item.LineNumber}: {item.Text}",
					},
					new ShowUsageInOtherFunctionCommand(function.Id, item, _stContextProcessor, _mainPresenter, _editFunctionService)));

			return usagesOnScheme.Concat(usagesInFunctions).ToList();
		}
	}
}
