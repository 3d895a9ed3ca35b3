/*
 * Modbus TCP discovery. It connects through the communication manager when needed, sets timeouts
 * of 100 on the current transport, and probes slave address 1. A connection that cannot be made
 * raises IOException, while any exception during the probe disconnects the manager and returns
 * false.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    internal sealed class DiscoverModbusTcpDeviceService : BaseDiscoverModbusDeviceService
    {
        private readonly ICommunicationManager _comManager;

        public DiscoverModbusTcpDeviceService(ICommunicationManager comManager)
        {
            _comManager = comManager ?? throw new ArgumentNullException(nameof(comManager));
        }

        public override bool DiscoverDevice(Device device)
        {
            // A connect is attempted only when not already connected, and a failed attempt throws
            // instead of returning false, unlike a failed probe.
            if (!_comManager.IsConnected && !_comManager.TryConnect())
            {
                throw new IOException(Properties.Resources.String39);
            }
            try
            {
                SetTimeout();
                // Address 1 is fixed here; the device's own address is not used over TCP.
                return DiscoverDevice(device, 1, _comManager.CurrentCommunication);
            }
            catch (Exception)
            {
                _comManager.Disconnect();
                return false;
            }
        }

        public override async Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            // TryConnectAsync is awaited only when IsConnected is false.
            bool isConnected = _comManager.IsConnected || await _comManager.TryConnectAsync(cancellationToken);
            if (!isConnected)
            {
                throw new IOException(Properties.Resources.String39);
            }
            try
            {
                SetTimeout();
                return await DiscoverDeviceAsync(device, 1, _comManager.CurrentCommunication, cancellationToken);
            }
            catch (Exception)
            {
                // This also catches the InvalidOperationException and IOException that the base
                // async probe rethrows, and OperationCanceledException, so each probe failure ends
                // in Disconnect and false.
                _comManager.Disconnect();
                return false;
            }
        }

        private void SetTimeout()
        {
            _comManager.CurrentCommunication.Transport.ReadTimeout = 100;
            _comManager.CurrentCommunication.Transport.WriteTimeout = 100;
        }
    }
}
