/*
 * Keeps variable references from a visualization in step with its events, dispatching each event
 * dynamically to the matching When overload. Event types with no overload are ignored silently,
 * because the binder failure is caught and dropped. Link and unlink events with an empty variable
 * id are also skipped. Each added reference records this handler's visualization container name,
 * and target paths are joined with "->".
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Translators;
using System;
using VisualizationContext.Messages.Events;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public sealed class VariableEventHandler : IEventHandler
	{
		private readonly IChangeVariableReferenceFromVisualization _changeVariableReferenceService;
		private readonly string _visualizationContainerName;
		public VariableEventHandler(IChangeVariableReferenceFromVisualization changeVariableReference, string visualizationContainerName)
		{
			_changeVariableReferenceService = changeVariableReference;
			_visualizationContainerName = visualizationContainerName;
		}

		public void Handle(Event @event)
		{
			try
			{
				// An unhandled event type raises RuntimeBinderException, which is swallowed here
				// instead of being reported.
				When(@event as dynamic);
			}
			catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
			{
			}
		}

		private void When(VariableLinkedEvent @event)
		{
			if (object.Equals(@event.VariableUniqueId, Guid.Empty))
			{
				return;
			}
			// The binding direction is translated into the domain's reference action before the
			// reference is stored.
			_changeVariableReferenceService.AddReference(@event.VariableUniqueId, new DomainLayer.ContainersVer2.References.VariableReferenceFromVisualization(@event.TargetUniqueId, @event.TargetPath.GetPath("->"), _visualizationContainerName, VariableReferenceTranslator.FromVisualizationContext(@event.BindingDirection)));
		}

		private void When(VariableUnlinkedEvent @event)
		{
			if (object.Equals(@event.VariableUniqueId, Guid.Empty))
			{
				return;
			}
			_changeVariableReferenceService.RemoveReference(@event.VariableUniqueId, @event.TargetUniqueId);
		}

		private void When(ElementPropertyPathChangedEvent @event)
		{
			// Unlike link and unlink, path changes are keyed only by target and are passed on with
			// no empty-id check.
			_changeVariableReferenceService.ChangeReferencePath(@event.GetTargetPath("->"), @event.TargetUniqueId);
		}

		private void When(VariableReferenceActionChangedEvent @event)
		{
			// No empty-id check is done here; the variable id is forwarded as received.
			_changeVariableReferenceService.ChangeVariableReferenceAction(@event.VariableUniqueId, VariableReferenceTranslator.FromVisualizationContext(@event.BindingDirection), @event.TargetUniqueId);
		}
	}
}
