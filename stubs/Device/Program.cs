// Device stand-in (the relay is not rebuilt): starts a relay that answers on a pseudo-terminal and/or a loopback TCP port.
namespace RelayDevice
{
    internal static class Program
    {
        private const string Usage =
            "RelayDevice --tag FILE [--serial PATH] [--tcp PORT] [--address N] [--version TEXT] [--serial-number TEXT]\n" +
            "            [--clock READ,WRITE,ZONE,TRIGGER] [--debug-buffer BYTES] [--list-port NAME] [--module SLOT=DEV[,SLOT=DEV]]\n" +
            "  --tag        a device description (src/Data/Targets/*.tag): the relay is the device it names (Dev)\n" +
            "  --serial     the relay's end of a pseudo-terminal pair, e.g. /tmp/ttyRelay\n" +
            "  --tcp        a port on 127.0.0.1 for Modbus TCP (the program uses 502)\n" +
            "  --address    the slave address on the serial line (16, the program's default)\n" +
            "  --clock      the holding registers of the clock, when the relay has one\n" +
            "  --module     an extension module in a slot of the relay (from 1), e.g. 1=ext8 (src/Data/Modules), of the relay's version\n" +
            "  --list-port  lists NAME (the program's end of the pair) among the serial ports, as a port's driver does:\n" +
            "               the registry key HKLM\\HARDWARE\\DEVICEMAP\\SERIALCOMM (Mono keeps it under /etc/mono/registry)\n" +
            "Runs until Ctrl+C or a signal to end, also when its standard input ends. A line 'ai N VALUE' on its standard input applies a signal to analog\n" +
            "input N (from 1): mA for a current sensor, V for a voltage one.";

        private static int Main(string[] args)
        {
            Dictionary<string, string> options;
            try
            {
                options = Enumerable.Range(0, args.Length / 2).ToDictionary(i => args[2 * i], i => args[2 * i + 1]);
            }
            catch (ArgumentException)
            {
                options = new Dictionary<string, string>();
            }
            if (args.Length % 2 != 0 || !options.ContainsKey("--tag") || !options.ContainsKey("--serial") && !options.ContainsKey("--tcp"))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var relay = Relay.FromDescription(options["--tag"], Option(options, "--version", "1.0"),
                Option(options, "--serial-number", "00000001"), byte.Parse(Option(options, "--address", "16")));
            if (options.TryGetValue("--clock", out var clock))
                relay.ClockRegisters = clock.Split(',').Select(item => Convert.ToUInt16(item.Trim(), item.Trim().StartsWith("0x") ? 16 : 10)).ToArray();
            relay.Debug.BufferSize = int.Parse(Option(options, "--debug-buffer", "64"));
            foreach (var module in Option(options, "--module", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                relay.PutModule(int.Parse(module.Split('=')[0]), module.Split('=')[1].Trim(), Option(options, "--version", "1.0"));
            if (options.TryGetValue("--list-port", out var portName))
            {
                using var ports = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
                ports.SetValue("RelayDevice", portName);
            }

            using var stop = new CancellationTokenSource();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Cancel();
            };
            if (options.TryGetValue("--serial", out var path))
            {
                var serial = new SerialLine(relay, path);
                Start(() => serial.Run(stop.Token));
            }
            if (options.TryGetValue("--tcp", out var port))
            {
                var tcp = new TcpLine(relay, int.Parse(port));
                Start(() => tcp.Run(stop.Token));
                Console.WriteLine($"{relay.Name}: Modbus TCP on 127.0.0.1:{tcp.Port}");
            }
            if (path != null)
                Console.WriteLine($"{relay.Name}: serial line on {path}, address {relay.Address}");

            Start(() =>
            {
                string? line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length != 3 || words[0] != "ai" || !int.TryParse(words[1], out var input) ||
                        !float.TryParse(words[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var signal))
                        continue;
                    lock (relay.Lock)
                    {
                        if (!relay.Inputs.Apply(input - 1, signal))
                            Console.Error.WriteLine($"{relay.Name} has no analog input {input}.");
                    }
                }
            });
            stop.Token.WaitHandle.WaitOne();
            return 0;
        }

        private static string Option(Dictionary<string, string> options, string name, string fallback) =>
            options.TryGetValue(name, out var value) ? value : fallback;

        private static void Start(Action run) => new Thread(() => run()) { IsBackground = true }.Start();
    }
}
