/*
 * Pauses timer-driven simulation for manual stepping: the DrawingSimulationService found in the
 * document's service provider has its timer stopped, and Independent mode is announced. A null
 * aggregator or provider throws ArgumentNullException; when the provider has no simulation
 * service, nothing is stopped or published.
 */
using CommandProcessor;
using Nevron.Dom;
using ProgramRelayFbd.Messages.Events.Simulator;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    internal sealed class SwitchToStepByStepMode
    {
        private readonly IEventAggregator _eventAggregator;

        public SwitchToStepByStepMode(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }

        public void Switch(INServiceProvider documentContainer)
        {
            if (documentContainer == null)
                throw new ArgumentNullException(nameof(documentContainer));

            var service = documentContainer.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService;
            if (service == null)
                return;

            service.StopTimer();
            _eventAggregator.Publish(new SimulationModeChangedEvent(SimulationMode.Independent));
        }
    }
}
