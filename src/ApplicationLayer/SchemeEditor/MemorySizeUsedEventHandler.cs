/*
 * Forwards memory-usage change events to the status-panel presenter. It posts the updates to the
 * synchronization context captured when the handler was constructed.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using DomainLayer;
using DomainLayer.Events;
using System.Threading;
using Interfaces;

internal sealed class MemorySizeUsedEventHandler: IDomainEventHandler<MemorySizeUsedChangedEvent>
{
	private readonly IStatusPanelIndicatorsPresenter _indicatorsPresenter;
	private readonly SynchronizationContext _syncContext;

	internal MemorySizeUsedEventHandler(IStatusPanelIndicatorsPresenter indicatorsPresenter)
	{
		_indicatorsPresenter = indicatorsPresenter;
		// Captured once, so the handler must be created on the thread whose context should run the
		// presenter updates, normally the UI thread.
		_syncContext = SynchronizationContext.Current;
	}

	public void Handle(MemorySizeUsedChangedEvent @event)
	{
		// Post is asynchronous, so Handle returns before the indicators change.
		_syncContext.Post(_ =>
		                  {
			                  _indicatorsPresenter.UpdateFunctionalBlockCount(@event.FunctionalBlockCount);
			                  _indicatorsPresenter.UpdateVariableCount(@event.VariableCount);
			                  // Without a stack value, the stack indicator keeps its previous
			                  // value.
			                  if (@event.StackSizeUsed.HasValue)
			                  {
				                  _indicatorsPresenter.UpdateStackValueUsed(@event.StackSizeUsed.Value);
			                  }
			                  _indicatorsPresenter.UpdateRetainValueUsed(@event.RetainSizeUsed);
			                  _indicatorsPresenter.UpdateRamValueUsed(@event.RamSizeUsed);
			                  _indicatorsPresenter.UpdateRomValueUsed(@event.RomSizeUsed);
		                  }, null);
	}
}
