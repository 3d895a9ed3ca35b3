/*
 * Turns error output into BuildProcessFailedEvent publications on the event aggregator. The
 * exception overload publishes only the message of the base exception and ignores its message
 * argument. WriteInformationMessage throws NotSupportedException, and IsPrompt is never assigned,
 * so it stays false.
 */
using CommandProcessor;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.Events;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using System;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class NotifyOnError : IMessageAdapter, IMessageStreamOut
    {
        private readonly IEventAggregator _eventAggregator;

        public NotifyOnError(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public bool IsPrompt { get; }

        public void WriteMessage(string message)
        {
            _eventAggregator.Publish(new BuildProcessFailedEvent(message));
        }

        public void WriteMessage(Exception exception, string message = null)
        {
            WriteMessage(exception.GetBaseException().Message);
        }

        public void WriteInformationMessage(string message)
        {
            throw new NotSupportedException();
        }
    }
}
