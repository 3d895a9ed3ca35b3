using System.Diagnostics;
using System.Net;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.Cryptography;
using Owen.MxProtocolCommon.DataConverters;
using Owen.ProgrammableRelay.Modbus;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using Xunit;

namespace ProgramRelayFBD.Tests.Devices
{
    /// <summary>
    /// The program's Modbus TCP line (the Ethernet connection of a device) talking to the relay's stand-in
    /// (stubs/Device), started as its own process on a loopback port.
    /// </summary>
    public class RelayConnectionTests
    {
        [Fact]
        public async Task ReadsTheConnectedDevicesNameAndVersion_AndReadsBackTheSettingsItWrites()
        {
            using var relay = RelayProcess.Start("relay8.tag", "--version", "2.1");
            using var manager = new TcpCommunicationManager(IPAddress.Loopback, relay.TcpPort);
            Assert.True(manager.TryConnect());
            manager.CurrentCommunication.Transport.ReadTimeout = 3000;
            var parameters = new ModbusParametersCommunicationService(new ModbusConnection(1, new MxDesCrypter()), manager.CurrentCommunication);

            // As discovery reads them: the device name from 0xF000 and its version from 0xF010, 16 registers each.
            Assert.Equal("relay8", await parameters.ReadParameter(0xF000, 32, new StringConverter(16)));
            Assert.Equal("2.1", await parameters.ReadParameter(0xF010, 32, typeof(string)));

            await parameters.WriteParameter<object>(0x0120, 70000u, new UnsignedConverter(4));
            Assert.Equal(70000u, await parameters.ReadParameter(0x0120, 4, typeof(uint)));
        }
    }

    /// <summary>The relay's stand-in run by mono; closing its standard input stops it.</summary>
    internal sealed class RelayProcess : IDisposable
    {
        private readonly Process _process;

        private RelayProcess(Process process, int tcpPort)
        {
            _process = process;
            TcpPort = tcpPort;
        }

        public int TcpPort { get; }

        /// <param name="tag">A device description shipped with the program (Targets beside it).</param>
        public static RelayProcess Start(string tag, params string[] options)
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var arguments = new[] { Path.Combine(directory, "RelayDevice.exe"), "--tag", Path.Combine(directory, "Targets", tag), "--tcp", "0" }
                .Concat(options).Select(item => "\"" + item + "\"");
            var process = Process.Start(new ProcessStartInfo("mono", string.Join(" ", arguments))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            })!;
            var line = process.StandardOutput.ReadLineAsync();
            if (!line.Wait(TimeSpan.FromSeconds(20)) || line.Result == null || !line.Result.Contains("127.0.0.1:"))
            {
                process.Kill();
                throw new InvalidOperationException("The relay's stand-in did not start: " + line.Status);
            }
            return new RelayProcess(process, int.Parse(line.Result.Substring(line.Result.LastIndexOf(':') + 1)));
        }

        public void Dispose()
        {
            _process.StandardInput.Close();
            if (!_process.WaitForExit(5000))
                _process.Kill();
            _process.Dispose();
        }
    }
}
