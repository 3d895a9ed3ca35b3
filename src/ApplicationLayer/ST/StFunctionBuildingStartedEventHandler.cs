/*
 * Runs the analysis of an ST function block when an event reports that its build has started. It
 * uses the element and program carried by the event and the compiled-function repository given at
 * construction.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class StFunctionBuildingStartedEventHandler : IDomainEventHandler<StFunctionBuildingStartedEvent>
	{
		private readonly AnalizeFunctionElementService _analizeFunctionElement;
		private readonly ICompiledFunctionRepository _compiledFunctionRepository;

		public StFunctionBuildingStartedEventHandler(IFunctionRepository functionRepository,
			ICompiledFunctionRepository compiledFunctionRepository)
		{
			// The analysis service is created here from the function repository rather than
			// injected.
			_analizeFunctionElement = new AnalizeFunctionElementService(functionRepository);
			_compiledFunctionRepository = compiledFunctionRepository;
		}

		public void Handle(StFunctionBuildingStartedEvent ev)
		{
			_analizeFunctionElement.Analize(ev.Element, ev.Program, _compiledFunctionRepository);
		}
	}
}
