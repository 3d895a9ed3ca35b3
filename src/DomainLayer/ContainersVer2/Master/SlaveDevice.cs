/*
 * Validated, immutable description of a slave device and the master requests sent to it. The
 * constructor checks the numeric ranges and copies the requests into a private list. Equality
 * covers every setting plus each request in order, so two devices match only when their requests
 * match one for one.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using Owen.General;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class SlaveDevice : ValueObject<SlaveDevice>
    {
        /// <summary>
        /// Private copy made at construction, so later changes to the caller's sequence do not
        /// reach it.
        /// </summary>
        private readonly List<MasterRequest> _requests;

        public int Address { get; }

        public int ReceiveTimeout { get; }

        public int AttemptCount { get; }

        public int ByteOrder { get; }

        public string InterfaceName { get; }

        public InterfaceType InterfaceType { get; }

        public IPAddress IpAddress { get; }

        public uint Port { get; }

        public ModbusProtocol Protocol { get; }

        public SlaveDevice(int address, string interfaceName, InterfaceType interfaceType, IPAddress ipAddress,
            uint port, ModbusProtocol protocol, int receiveTimeout, IEnumerable<MasterRequest> requests,
            int attemptCount, int byteOrder)
        {
            // Address, receiveTimeout, attemptCount and byteOrder must not be negative;
            // attemptCount and byteOrder are limited to 0..3 and port to 0..65535. interfaceName,
            // ipAddress and requests are not checked for null.
            if (address < 0) throw new ArgumentOutOfRangeException(nameof(address));
            if (port > 65535) throw new ArgumentOutOfRangeException(nameof(port));
            if (receiveTimeout < 0) throw new ArgumentOutOfRangeException(nameof(receiveTimeout));
            if (attemptCount < 0 || attemptCount > 3) throw new ArgumentOutOfRangeException(nameof(attemptCount));
            if (byteOrder < 0 || byteOrder > 3) throw new ArgumentOutOfRangeException(nameof(byteOrder));
            Address = address;
            InterfaceName = interfaceName;
            InterfaceType = interfaceType;
            IpAddress = ipAddress;
            Port = port;
            Protocol = protocol;
            ReceiveTimeout = receiveTimeout;
            _requests = requests.ToList();
            AttemptCount = attemptCount;
            ByteOrder = byteOrder;
        }

        internal IEnumerable<MasterRequest> GetMasterRequests()
        {
            // Returns the internal list itself, not a copy.
            return _requests;
        }

        public override string ToString()
        {
            // Shows only address and timeout, so unequal devices can print the same.
            return $"{nameof(SlaveDevice)} [{nameof(Address)}={Address},{nameof(ReceiveTimeout)}={ReceiveTimeout}]";
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Address;
            yield return InterfaceName;
            yield return InterfaceType;
            yield return IpAddress;
            yield return Port;
            yield return Protocol;
            yield return ReceiveTimeout;
            yield return AttemptCount;
            yield return ByteOrder;
            // Requests are compared in sequence, so the same requests in a different order make
            // devices unequal.
            foreach (var slaveRequest in _requests) yield return slaveRequest;
        }
    }
}
