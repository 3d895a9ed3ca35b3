/*
 * Turns master-side notifications into event messages and publishes each one on the event
 * aggregator passed to the constructor. Each method builds one event from its arguments and
 * publishes it right away. Remote variable data and Modbus function values are first converted
 * through VariableTranslator.ToLogicMessage. The only state is the aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.Events;
using ProgramRelayFbd.Messages.Events.Master;
using CommandProcessor;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    internal sealed class AdapterToMasterContext : IAdapterToMasterContext
    {
        private readonly IEventAggregator _eventAggregator;

        public AdapterToMasterContext(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// ToArray runs the lazy Select before publishing, so the event carries a fixed array of
        /// translated variables rather than a query over the caller's sequence.
        /// </summary>
        public void NotifyOnRemoteVariableIntersection(IEnumerable<RemoteVariableData> remoteVariables,
            Guid deviceUniqueId)
        {
            _eventAggregator.Publish(new RemoteVariablesIntersectedEvent(
                remoteVariables.Select(VariableTranslator.ToLogicMessage).ToArray(),
                deviceUniqueId));
        }

        public void NotifyOnVariableRegisterChanged(uint newValue, int registerCount, Guid variableUniqueId,
            Guid deviceUniqueId)
        {
            _eventAggregator.Publish(
                new RemoteVariableRegisterChangedEvent(newValue, registerCount, variableUniqueId, deviceUniqueId));
        }

        public void NotifyOnVariableBitChanged(uint bit, Guid variableUniqueId, Guid deviceUniqueId)
        {
            _eventAggregator.Publish(new RemoteVariableBitChangedEvent(bit, variableUniqueId, deviceUniqueId));
        }

        public void NotifyOnModbusFunctionChanged(RemoteVariableData.ModbusFunction function, Guid variableUniqueId,
            Guid deviceUniqueId)
        {
            // The function value is translated to its message form before the event is built; the
            // two ids are passed through unchanged.
            _eventAggregator.Publish(
                new ModbusFunctionChangedEvent(VariableTranslator.ToLogicMessage(function),
                    variableUniqueId, deviceUniqueId));
        }
    }
}
