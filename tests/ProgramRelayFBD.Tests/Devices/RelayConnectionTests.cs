/*
 * These tests run the relay program RelayDevice.exe under mono as a separate process, one per
 * test, and let the program's own connection classes talk to it. They connect over Modbus TCP on
 * loopback or over a socat pseudo-terminal pair. They cover discovery, parameter and file writes,
 * the checks made before a program is written, waiting for a reboot, the hash check that gates
 * online debugging, and the walk through a relay's module slots. PseudoTerminalPair and
 * RelayProcess own the external processes and kill them on Dispose. The relay has to be started on
 * its end of the line before a Device opens the program end.
 */
using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using AQteck.OnlineDebugOpenHost.Commands;
using AQteck.TransportLevel;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.Cryptography;
using Owen.MxProtocolCommon.DataConverters;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Modbus;
using Nevron.GraphicsCore;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using Owen.Compiling;
using Xunit;

namespace ProgramRelayFBD.Tests.Devices
{
    /// <summary>
    /// The program's lines to a device talking to the relay's stand-in (stubs/Device), started as its own process: Modbus
    /// TCP on a loopback port (the Ethernet connection) and the serial line on a pseudo-terminal pair made by socat (Mono
    /// opens it with the configuration of stubs/Device/mono-pty-config.sh in MONO_CONFIG).
    /// </summary>
    public class RelayConnectionTests
    {
        [Fact]
        public async Task ReadsTheConnectedDevicesNameAndVersion_AndReadsBackTheSettingsItWrites()
        {
            // The "--version" option sets the version that the relay reports, which is read back
            // as "2.1" below.
            using var relay = RelayProcess.Start("relay8.tag", "--version", "2.1");
            using var manager = new TcpCommunicationManager(IPAddress.Loopback, relay.TcpPort);
            Assert.True(manager.TryConnect());
            // Bounds each read on the transport, so a relay that stops answering fails the test
            // instead of leaving a read waiting.
            manager.CurrentCommunication.Transport.ReadTimeout = 3000;
            var parameters = new ModbusParametersCommunicationService(new ModbusConnection(1, new MxDesCrypter()), manager.CurrentCommunication);

            // As discovery reads them: the device name from 0xF000 and its version from 0xF010, 16 registers each.
            Assert.Equal("relay8", await parameters.ReadParameter(0xF000, 32, new StringConverter(16)));
            Assert.Equal("2.1", await parameters.ReadParameter(0xF010, 32, typeof(string)));

            // 70000 is above the ushort limit of 65535, so it needs all four bytes. Reading it
            // back with size 4 as a uint shows that the upper half was written and not cut off.
            await parameters.WriteParameter<object>(0x0120, 70000u, new UnsignedConverter(4));
            Assert.Equal(70000u, await parameters.ReadParameter(0x0120, 4, typeof(uint)));
        }

        [Fact]
        public async Task FindsTheDeviceOnTheSerialLine_AndWritesItsParametersAndFiles()
        {
            using var line = PseudoTerminalPair.Create();
            // The relay gets the relay end of the pair and the Device gets the program end. The
            // relay is started first so that it is listening when the Device opens its side.
            using var relay = RelayProcess.Start("relay12.tag", "--serial", line.RelayEnd, "--version", "3.4");
            using var device = new Device { PortName = line.ProgramEnd };

            // The connection test fills Dev and Ver from the relay's answer, which the next two
            // asserts read.
            Assert.True(await device.OpenAndTestConnectionAsync(CancellationToken.None));
            Assert.Equal("relay12", device.Dev.Value);
            Assert.Equal("3.4", device.Ver.Value);

            var logic = new Parameter("plc.l", typeof(byte)) { Value = "1" };
            Assert.True(device.OpenAndWrite(logic));
            // The value is cleared so that "1" can only come from the read that follows, not from
            // the value just written.
            logic.Value = string.Empty;
            Assert.True(device.OpenAndRead(logic));
            Assert.Equal("1", logic.Value);
            // A parameter the relay does not answer makes OpenAndRead return false rather than
            // throw.
            Assert.False(device.OpenAndRead(new Parameter("r.err", typeof(ushort))));

            // A file written with a password opens only with it: that is how the program tells a device's password.
            await device.WriteFileByModbus(new MemoryStream(Enumerable.Range(0, 150).Select(i => (byte)i).ToArray()), 1, null, "1234", CancellationToken.None);
            // Only the password the file was written with matches; any other password gives false.
            Assert.True(await device.IsPasswordMatch("1234", CancellationToken.None));
            Assert.False(await device.IsPasswordMatch("4321", CancellationToken.None));
        }

        [Fact]
        public void WritingAProgram_TakesAnAnalogOutputThatTheRelayHoldsAsAnalog_AndRefusesItAsADiscreteOne()
        {
            using var line = PseudoTerminalPair.Create();
            using var relay = RelayProcess.Start("relay12.tag", "--serial", line.RelayEnd);
            using var device = new Device { PortName = line.ProgramEnd };
            var communication = new ProgramRelayFBD.InfrastructureLayer.DeviceCommunication(device, new DeviceDescription());
            communication.OpenPort();
            var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, 10f, default(VariableType), null, 10f);
            // Both elements carry the same title, AO1, and differ only in PinType. The relay's
            // reply to ValidateParameters therefore decides between them by pin type alone.
            var analog = ElementOutputAnalogue.Create(new InOutDescription { Title = "AO1", PinType = InOutPinType.Analog }, 0, 0, new NPointF(0, 0), director);
            var discrete = ElementOutputAnalogue.Create(new InOutDescription { Title = "AO1", PinType = InOutPinType.Digital }, 0, 0, new NPointF(0, 0), director);

            // As the loader checks each analog output before a program: the relay's outputs are of the voltage type.
            analog.ValidateParameters(communication);
            // The digital element is refused with an InvalidOperationException whose message is
            // the String284 resource.
            var refused = Assert.Throws<InvalidOperationException>(() => discrete.ValidateParameters(communication));

            Assert.Equal(ProgramRelayFBD.Properties.Resources.String284, refused.Message);
        }

        [Fact]
        public void AfterWaitingForItsReboot_TheDeviceIsReadAgain()
        {
            using var line = PseudoTerminalPair.Create();
            using var relay = RelayProcess.Start("relay12.tag", "--serial", line.RelayEnd);
            using var device = new Device { PortName = line.ProgramEnd };
            // The connection is tested first. The port is then opened and kept open for
            // SendLoadCmd and the reads that follow.
            Assert.True(device.OpenAndTestConnection());
            device.OpenPort();

            // As calibration does: restart the device, wait until it answers with its name, then read an input's setting.
            device.SendLoadCmd(true);
            // WaitingReboot is true only once the relay answers again within the attempts it is
            // given; after that, reading f.tau must succeed, and filter.Error is shown if it does
            // not.
            Assert.True(new ProgramRelayFBD.Behaviors.RebootDeviceStrategy().WaitingReboot(device, 3, null));
            var filter = new Parameter("f.tau", typeof(float), 0);
            Assert.True(device.ReadParameter(filter), filter.Error);
        }

        [Fact]
        public void WaitingForAReboot_PausesASecondAfterEachAttempt_WhileTheRelayRefusesItsConnection()
        {
            // No using here: the test disposes the relay itself midway, so that the relay's
            // process is gone while the device still points at its TCP port.
            var relay = RelayProcess.Start("relay8.tag");
            using var device = new Device { ConnectionService = new EthernetConnectionService() };
            device.TcpManager.SetNewCommunication(IPAddress.Loopback, relay.TcpPort);
            Assert.True(device.OpenAndTestConnection());

            // The relay restarts: while it is away, each attempt to connect to it fails with a port error.
            relay.Dispose();
            // Timing starts only after the relay is gone, so it measures the failed attempts and
            // their pauses alone.
            var watch = Stopwatch.StartNew();
            Assert.False(new ProgramRelayFBD.Behaviors.RebootDeviceStrategy().WaitingReboot(device, 2, null));
            // WaitingReboot gives up with false. The time floor shows it waited through its
            // attempts rather than giving up at the first refused connection.
            Assert.True(watch.ElapsedMilliseconds >= 2900, watch.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public async Task OnlineDebugging_StartsOnlyOnTheProgramTheLoaderWrote_CheckedByItsHash()
        {
            // Twenty-one code bytes, 7, 14, … 147, all of which fit in a byte. The hash is
            // computed over the code alone, without the length prefix or the padding added below.
            var code = Enumerable.Range(1, 21).Select(i => (byte)(i * 7)).ToArray();
            var crc = new CrcGenerator(0x04C11DB7, 0xFFFFFFFF).Compute(code);
            using var line = PseudoTerminalPair.Create();
            using var relay = RelayProcess.Start("relay8.tag", "--serial", line.RelayEnd);
            using var port = new SerialPort(line.ProgramEnd, 115200) { ReadTimeout = 2000, WriteTimeout = 2000 };
            var transport = new ModbusSerialPort(port, 16);
            // Each call builds a fresh DisabledOnlineDebugMode, and the given predicate decides
            // whether the project accepts the hash the relay reports.
            Task<AllowedOnlineDebugMode?> Verify(Func<uint, bool> project) =>
                new DisabledOnlineDebugMode(transport).Verify(null!, new ProjectProgram(project), CancellationToken.None);

            // Before anything is loaded the relay holds no program. Verify then throws
            // DeviceDoesNotContainProgram even though the predicate would accept any hash.
            var empty = await Assert.ThrowsAsync<OnlineDebuggingException>(() => Verify(_ => true));
            Assert.Equal(ProgramRelayFBD.Properties.Resources.OnlineDebug_DeviceDoesNotContainProgram, empty.Message);

            // The loader takes the compiled program (its length, then its code) in frames of eight bytes, padded with 0xFF.
            port.Open();
            // Worked sizes: the int length 21 takes four bytes, plus 21 code bytes makes 25. The
            // loop below pads with seven 0xFF bytes to reach 32, a multiple of eight.
            var image = BitConverter.GetBytes(code.Length).Concat(code).ToList();
            while (image.Count % 8 != 0)
                image.Add(0xFF);
            using var frames = new MemoryStream();
            // MakeFrames writes each frame to the stream as a UInt32 length followed by that many
            // bytes, which is how the loop below reads them back.
            new Frames().MakeFrames(new DeviceDescription(), image.ToArray(), image.Count, new BinaryWriter(frames));
            frames.Position = 0;
            var reader = new BinaryReader(frames);
            while (frames.Position < frames.Length)
            {
                // Frames are sent one at a time, and each waits for its answer before the next is
                // written.
                var request = LoaderProtocol.Encode(reader.ReadBytes((int)reader.ReadUInt32())).ToArray();
                port.Write(request, 0, request.Length);
                var answer = new List<byte>();
                // Bytes are gathered until LoaderProtocol.EndByte, so one full answer is read per
                // request. The port's 2000 ms ReadTimeout turns a silent relay into a
                // TimeoutException.
                do
                    answer.Add((byte)port.ReadByte());
                while (answer[answer.Count - 1] != LoaderProtocol.EndByte);
                LoaderProtocol.Decode(answer);
            }
            port.Close();

            // A hash one off from the loaded program's is refused with OnlineDebuggingException.
            await Assert.ThrowsAsync<OnlineDebuggingException>(() => Verify(hash => hash == crc + 1));
            // With the exact hash, Verify returns a mode that can start debugging and then leave
            // it.
            var mode = await Verify(hash => hash == crc);
            Assert.NotNull(mode);
            await mode!.StartDebugMode(CancellationToken.None);
            mode.ExitFromDebugMode();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task DeviceInformation_NamesTheRelayAndItsAlgorithm_AndTheModuleInSlot2_ThenTheRelayAnswersAgain(bool ethernet)
        {
            using var line = PseudoTerminalPair.Create();
            // "--module 2=ext8" fills only slot 2. Slot 1 is left empty, so no "Slot 1" line may
            // appear in the output.
            using var relay = RelayProcess.Start("relay12.tag", "--serial", line.RelayEnd, "--module", "2=ext8", "--version", "3.4");
            using var device = new Device { PortName = line.ProgramEnd };
            // The Ethernet case swaps the connection service to TCP on the relay's port. The
            // serial line is still created because the relay is always started with --serial.
            if (ethernet)
            {
                device.ConnectionService = new EthernetConnectionService();
                device.TcpManager.SetNewCommunication(IPAddress.Loopback, relay.TcpPort);
            }
            var relay12 = ShippedDevices.Load("relay12.tag");
            var targets = new DeviceTargetRepository();
            targets.AddTarget(new DeviceTarget(relay12, null));
            var settings = new ProjectSettingsModelRepository();
            // The settings repository gets an AlgorithmPropertiesModel, and the targets repository
            // gets a DeviceTarget for relay12.
            settings.Add(new AlgorithmPropertiesModel());

            // Device > Information: the relay, then each of its two slots (DetectDevicesService).
            var lines = (await new ReadDeviceInformationByJalmenexProtocolService(relay12, relay12,
                ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null), settings, targets, device).GetDeviceInformation()).ToList();

            Assert.Contains(lines, text => text.Contains("Main device"));
            Assert.Contains(string.Format(ProgramRelayFBD.Properties.Resources.DeviceInformationJalmenexDeviceName, relay12.Name), lines);
            // Three lines start with "<b>Algorithm".
            Assert.Equal(3, lines.Count(text => text.StartsWith("<b>Algorithm")));
            // The two lines after the Slot 2 header give the module's name and the version set by
            // --version, 3.4.
            Assert.Equal(new[] { "Device name = Extension 8 I/O", "Device version = 3.4" }, lines.SkipWhile(text => !text.Contains("Slot 2")).Skip(1).Take(2));
            // 1f is formatted with "F2" under the current culture, the same way the service's line
            // is expected to be, so the match does not depend on the decimal separator.
            Assert.Contains(ProgramRelayFBD.Properties.Resources.String449 + " " + 1f.ToString("F2") + " " + ProgramRelayFBD.Properties.Resources.String199, lines);
            Assert.DoesNotContain(lines, text => text.Contains("error") || text.Contains("Slot 1") || text.Contains("not defined"));
            // The scan of the slots selected the relay again: it is the device found next.
            Assert.True(device.OpenAndTestConnection());
            Assert.Equal("relay12", device.Dev.Value);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task WritingAProgramWithAModule_FindsTheModuleInTheRelaysSlot(bool ethernet)
        {
            using var line = PseudoTerminalPair.Create();
            // The module is placed in slot 1 here, while the project's configuration below names
            // it only by "ext8".
            using var relay = RelayProcess.Start("relay12.tag", "--serial", line.RelayEnd, "--module", "1=ext8");
            using var device = new Device { PortName = line.ProgramEnd };
            if (ethernet)
            {
                device.ConnectionService = new EthernetConnectionService();
                device.TcpManager.SetNewCommunication(IPAddress.Loopback, relay.TcpPort);
            }
            var relay12 = ShippedDevices.Load("relay12.tag");
            var settings = new ProjectSettingsModelRepository();
            // A module model named "ext8" in the project settings puts the module into the
            // configuration that CreateDevicesConfiguration builds.
            settings.Add(AQteck.DeviceModules.Models.DeviceModuleModel.FromSnapshot(
                new AQteck.DeviceModules.Models.DeviceModuleModelSnapshot(Guid.NewGuid(), "ext8", 0, null, null, "Extension 8 I/O", Guid.Empty)));
            // The presenter is built with no view and its fields set by name: the current device
            // description, the project settings and the loaded version map.
            var presenter = WindowStandIn.MainPresenter(null!, ("_currentDeviceDescription", relay12), ("_projectSettingsModelRepo", settings),
                ("_mapVersions", new LoadDeviceVersionMapService().Load().ToList()));
            Assert.True(device.OpenAndTestConnection());

            // As Device > Write program checks each device of the project's configuration before it writes.
            var switching = device.DetectSwitchingDeviceService(relay12);
            var found = new List<string>();
            // For each configured item, the loop is handed a Device to reach it through. Each is
            // tested, and the description's Dev is recorded beside the name the device answered
            // with.
            foreach (var (item, each, _) in switching.SwitchToEachDevice(presenter.CreateDevicesConfiguration()))
            {
                Assert.True(await each.OpenAndTestConnectionAsync(CancellationToken.None));
                found.Add(item.DeviceDescription.Dev + "=" + each.Dev.Value);
            }
            // Selects the relay again after the modules, so the device is left talking to the head
            // device.
            switching.SwitchToHeadDevice();

            // The relay comes first, then the module, and each answers with the name its
            // description expects.
            Assert.Equal(new[] { "relay12=relay12", "ext8=ext8" }, found);
        }

        /// <summary>The open project's program, as far as the check of a device's program asks it.</summary>
        private sealed class ProjectProgram : IProgramVerification
        {
            private readonly Func<uint, bool> _matches;

            public ProjectProgram(Func<uint, bool> matches) => _matches = matches;

            /// <summary>
            /// The hash the relay reports is accepted exactly when the test's predicate accepts it.
            /// </summary>
            public bool CheckProgramByHash(uint programHash) => _matches(programHash);
        }
    }

    /// <summary>A pair of pseudo-terminals joined by socat: one end for the relay, one for the program.</summary>
    internal sealed class PseudoTerminalPair : IDisposable
    {
        private readonly Process _socat;

        private PseudoTerminalPair(Process socat, string relayEnd, string programEnd)
        {
            _socat = socat;
            RelayEnd = relayEnd;
            ProgramEnd = programEnd;
        }

        public string RelayEnd { get; }

        public string ProgramEnd { get; }

        public static PseudoTerminalPair Create()
        {
            // Eight hex characters of a new GUID give each pair its own link names in the temp
            // directory, so pairs in concurrent tests do not collide.
            var name = Path.Combine(Path.GetTempPath(), "relay-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // socat links two raw pseudo-terminals with echo off, so bytes pass through unchanged
            // and what is written is not echoed back.
            var socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={name}-relay pty,raw,echo=0,link={name}-program") { UseShellExecute = false })!;
            var pair = new PseudoTerminalPair(socat, name + "-relay", name + "-program");
            // Polls every 50 ms until both links exist. It gives up once more than 5000 ms have
            // passed or socat has exited, disposing the pair first so socat is killed and any link
            // is removed.
            for (var wait = 0; !(File.Exists(pair.RelayEnd) && File.Exists(pair.ProgramEnd)); wait += 50)
            {
                if (wait > 5000 || socat.HasExited)
                {
                    pair.Dispose();
                    throw new InvalidOperationException("socat made no pseudo-terminals.");
                }
                Thread.Sleep(50);
            }
            return pair;
        }

        public void Dispose()
        {
            // socat may already have exited, for example when Create gives up on it; it is killed
            // only while still running.
            if (!_socat.HasExited)
                _socat.Kill();
            _socat.Dispose();
            // File.Delete does not throw for a missing file, so this also works when socat never
            // made the links.
            File.Delete(RelayEnd);
            File.Delete(ProgramEnd);
        }
    }

    /// <summary>The relay's stand-in run by mono; it runs until it is stopped.</summary>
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
            // RelayDevice.exe and the Targets directory are looked for next to the test assembly.
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            // "--tcp 0" leaves the port to the relay, and the test reads the actual port from the
            // relay's first line of output.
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
            // The relay is killed only while still running; Dispose works whether or not the
            // process has already ended.
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }
}
