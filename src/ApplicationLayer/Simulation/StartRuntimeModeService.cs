/*
 * Switches a drawing into continuous run: it finds the drawing's DrawingSimulationService through
 * the service provider, starts its timer and announces WorkModel mode. A null provider throws
 * ArgumentNullException, and a provider without the service makes the call a no-op with no event
 * published.
 */
using CommandProcessor;
using Nevron.Dom;
using ProgramRelayFbd.Messages.Events.Simulator;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class StartRuntimeModeService
    {
        private readonly IEventAggregator _eventAggregator;

        public StartRuntimeModeService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        internal void Start(INServiceProvider documentContainer)
        {
            if (documentContainer == null)
                throw new ArgumentNullException(nameof(documentContainer));

            var service = documentContainer.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService;
            if (service == null)
                return;
            service?.StartTimer();

            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.WorkModel));
        }
    }
}
