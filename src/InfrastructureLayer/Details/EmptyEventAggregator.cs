/*
 * Satisfies the event aggregator contract without doing anything. Publish discards every event,
 * and RegisterHandler returns an object whose Dispose is empty, so no handler is ever stored or
 * called.
 */
#region Using Directives

using System;
using CommandProcessor;

using ProgramRelayFBD.InfrastructureLayer.Adapters;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    /// <inheritdoc />
    internal sealed class EmptyEventAggregator : IEventAggregator
    {
        public void Publish(Event @event)
        {
        }

        public IDisposable RegisterHandler(IEventHandler handler)
        {
            return new DisposableObject();
        }

        /// <inheritdoc />
        private sealed class DisposableObject : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
