/*
 * Opens the usages panel for an ST function picked by id. The function is loaded, and a missing
 * one throws InvalidOperationException. Its usages are then collected for observation, and the
 * panel is shown under the usages caption, a space and the function name.
 */
using System;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class ShowFunctionUsagesService : IShowFunctionUsagesService
	{
		private readonly IFindFunctionUsagesService _findFunctionUsages;
		private readonly IFunctionRepository _functionRepository;

		public ShowFunctionUsagesService(IFindFunctionUsagesService findFunctionUsages, IFunctionRepository functionRepository)
		{
			_findFunctionUsages = findFunctionUsages ?? throw new ArgumentNullException(nameof(findFunctionUsages));
			_functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
		}

		public void ShowByUniqueId(Guid functionUId, DrawingDocument projectDocument, IUsagesPanelPresenter usagesPanelPresenter)
		{
			var function = _functionRepository.LoadById(functionUId) ?? throw new InvalidOperationException();
			// ToList runs the search once here, so the panel receives a finished list rather than
			// a deferred query.
			var usages = _findFunctionUsages.FindForObservation(function, projectDocument).ToList();

			usagesPanelPresenter.ShowUsagesPanel(Resources.StFunctionUsages + " " + function.Name, usages);
		}
	}
}
