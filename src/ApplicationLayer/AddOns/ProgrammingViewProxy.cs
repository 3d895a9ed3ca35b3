/*
 * Implements IProgrammingView with no window. ShowDialog runs the subscribed load handler
 * synchronously and then returns OK. Progress messages are republished as
 * ProjectInBuildProcessEvent, and the other members do nothing.
 */
using CommandProcessor;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using System;
using System.Threading;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class ProgrammingViewProxy : IProgrammingView
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Holds only one handler: each call to SubscribeToLoadEvent replaces the previous one.
        /// </summary>
        private EventHandler _loadEventHandler;

        public ProgrammingViewProxy(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void Dispose()
        {
        }

        public Form Window => null;

        /// <summary>
        /// Never assigned, so it is the default token, which cannot be cancelled.
        /// </summary>
        public CancellationToken CancellationToken { get; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            // When no handler has been subscribed, this returns OK without running anything.
            _loadEventHandler?.Invoke(this, EventArgs.Empty);
            return System.Windows.Forms.DialogResult.OK;
        }

        public void SetMaximumProgress(int value)
        {
        }

        public void SetProgressValue(int value, string message)
        {
            // Only the message is forwarded: the event's Progress stays null and the numeric value
            // is dropped.
            _eventAggregator.Publish(new ProjectInBuildProcessEvent(message: message));
        }

        public void StartMarqueeProgress()
        {
        }

        public void Close(DialogResult result = DialogResult.None)
        {
        }

        public void SubscribeToLoadEvent(EventHandler loadEventHandler)
        {
            _loadEventHandler = loadEventHandler;
        }
    }
}
