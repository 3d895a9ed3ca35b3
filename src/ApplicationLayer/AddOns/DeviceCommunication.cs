/*
 * Implements IDeviceCommunication without touching a port. Parameter writes, the load command and
 * value checks are published as events on the event aggregator, and whatever handles those events
 * does the device work. OpenPort, Transmit, TryClosePort and CheckLoaderDeviceVersions all throw
 * NotSupportedException. Because of this, code handed this object can only use the publishing
 * members.
 */
using System;
using System.Collections.Generic;
using CommandProcessor;
using Owen.ExternalInterfaces;
using ProgramRelayFbd.Messages.Events;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class DeviceCommunication : IDeviceCommunication
    {
        private readonly IEventAggregator _eventAggregator;

        public DeviceCommunication(IEventAggregator eventAggregator)
        {
            // A null aggregator throws here instead of failing later, at the first publish.
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }

        /// <summary>
        /// Read-only parameters return without publishing anything, so nothing tells the caller
        /// that no write was requested.
        /// </summary>
        public void WriteParameter(IParameter parameter, string failureMessage)
        {
            if (parameter.ReadOnly)
            {
                return;
            }

            // The failure message goes through FromHtml before it is published. The last event
            // argument is fixed to true here, while SendLoadCmd passes its isChecking flag in that
            // position.
            _eventAggregator.Publish(new OwenParameterIsReadyToWriteEvent(parameter.HashCode,
                                                                          parameter.Name,
                                                                          parameter.Value,
                                                                          parameter.Index,
                                                                          parameter.TypeParameter,
                                                                          parameter.HasIndex,
                                                                          failureMessage.FromHtml(),
                                                                          true));
        }

        public void SendLoadCmd(bool isChecking = false)
        {
            // The load command is built as a byte-typed parameter named "LOAD" with value "0". Its
            // failure text comes from a resource string, not from the caller.
            var loadCommand = new Parameter("LOAD", typeof(byte)) { Value = "0" };
            _eventAggregator.Publish(new OwenParameterIsReadyToWriteEvent(loadCommand.HashCode,
                                                                          loadCommand.Name,
                                                                          loadCommand.Value,
                                                                          loadCommand.Index,
                                                                          loadCommand.TypeParameter,
                                                                          loadCommand.HasIndex,
                                                                          Properties.Resources.String421,
                                                                          isChecking));
        }

        public void CheckParameterValue(IParameter parameter, IEnumerable<string> values, string failureMessage)
        {
            // Unlike WriteParameter, this does not check ReadOnly and passes failureMessage
            // through unchanged, without FromHtml.
            _eventAggregator.Publish(new OwenParameterIsReadyToCheckValueEvent(parameter.HashCode,
                                                                               parameter.Name,
                                                                               values,
                                                                               parameter.Index,
                                                                               parameter.TypeParameter,
                                                                               parameter.HasIndex,
                                                                               failureMessage));
        }

        /// <summary>
        /// The port and transmit members are not supported by this event-based adapter.
        /// </summary>
        public void OpenPort()
        {
            throw new NotSupportedException();
        }

        public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte)
        {
            throw new NotSupportedException();
        }

        public bool TryClosePort()
        {
            throw new NotSupportedException();
        }

        public void CheckLoaderDeviceVersions(ushort loaderDeviceVersion, ushort loaderVersion)
        {
            throw new NotSupportedException();
        }
    }
}
