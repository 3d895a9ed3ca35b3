using System.Linq;
using System.Net;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// Writing a program with a Modbus master packs the slave devices and their requests into the
    /// records of the master's dat file: one record a slave slot, then the requests of each slave.
    /// </summary>
    public class MasterModbusPackerTests
    {
        private static readonly DeviceInterface Rs485 = new("RS-485", 8);

        private static SlaveDevice Slave(params MasterRequest[] requests) =>
            new(0x10, "RS-485", InterfaceType.RS485, null, 0, ModbusProtocol.Rtu, 1005, requests, 2, 1);

        [Fact]
        public void PackMasterMode_WritesEverySlotThenTheRequestsOfEachSlave()
        {
            var request = new MasterRequest(0x123, VariableType.HoldingRegister, 3, 5, 0, Period.FromValue(100));

            var records = MasterModbusPacker.PackMasterMode(new DeviceMasterMode(new[] { Slave(request) }, new[] { Rs485 }, 2)).ToList();

            // Address 10, timeout 1005 ms as 101 tens (065), 2 attempts, byte order 1, input mask 8,
            // no IP and no port on RS-485, RTU.
            Assert.Equal(new[] { "10065R2DA18000000000000R", "", "00012300640005302P_" }, records);
        }

        [Fact]
        public void PackMasterMode_AddressesABitAsRegisterTimesSixteenPlusBit_OnCommandAndOnChange()
        {
            var request = new MasterRequest(0x40, VariableType.Bit, 1, 3, 5, Period.AsDisabled(), 0x41, true);

            var records = MasterModbusPacker.PackMasterMode(new DeviceMasterMode(new[] { Slave(request) }, new[] { Rs485 }, 1)).Skip(1);

            Assert.Equal(new[] { "00004000410035101C_", "00004000000035101G_" }, records);
        }

        [Fact]
        public void PackSlaveDevice_WritesTheIpAddressPortAndProtocolOfAnEthernetSlave()
        {
            var slave = new SlaveDevice(1, "Ethernet", InterfaceType.Ethernet, IPAddress.Parse("192.168.1.10"), 502,
                ModbusProtocol.TcpIp, 100, Enumerable.Empty<MasterRequest>(), 0, 0);

            Assert.Equal("0100AR0DA09C0A8010A01F6P", MasterModbusPacker.PackSlaveDevice(slave, new DeviceInterface("Ethernet", 9)));
        }

        [Fact]
        public void PackSlaveDevice_RefusesWhatTheRecordCannotHold()
        {
            var slowSlave = new SlaveDevice(1, "RS-485", InterfaceType.RS485, null, 0, ModbusProtocol.Rtu, 10001,
                Enumerable.Empty<MasterRequest>(), 0, 0);

            Assert.Throws<System.ArgumentOutOfRangeException>(() => MasterModbusPacker.PackSlaveDevice(slowSlave, Rs485));
            Assert.Throws<System.ArgumentOutOfRangeException>(() => MasterModbusPacker.PackSlaveDevice(Slave(), new DeviceInterface("RS-485", 7)));
            // A slave on an interface the device does not have.
            Assert.Throws<System.ArgumentNullException>(() =>
                MasterModbusPacker.PackMasterMode(new DeviceMasterMode(new[] { Slave() }, new[] { new DeviceInterface("Other", 8) }, 1)).ToList());
        }
    }
}
