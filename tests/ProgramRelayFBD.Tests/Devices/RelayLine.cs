using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.Tests.Devices
{
    /// <summary>
    /// A serial line to the relay's stand-in (stubs/Device): a pseudo-terminal pair made by socat, the program at one end
    /// and, once started, the relay at the other. Signals are applied to the relay's analog inputs as a calibrator would.
    /// </summary>
    internal sealed class RelayLine : IDisposable
    {
        private readonly Process _socat;
        private readonly string _relayEnd;
        private Process? _relay;

        private RelayLine(Process socat, string name)
        {
            _socat = socat;
            _relayEnd = name + "-relay";
            ProgramEnd = name + "-program";
        }

        /// <summary>The program's end of the line, the port a <see cref="Device"/> opens.</summary>
        public string ProgramEnd { get; }

        /// <summary>A line with no relay on it yet.</summary>
        public static RelayLine Create()
        {
            var name = Path.Combine(Path.GetTempPath(), "line-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={name}-relay pty,raw,echo=0,link={name}-program") { UseShellExecute = false })!;
            var line = new RelayLine(socat, name);
            for (var wait = 0; !File.Exists(line._relayEnd) || !File.Exists(line.ProgramEnd); wait += 50)
            {
                if (wait > 5000 || socat.HasExited)
                {
                    line.Dispose();
                    throw new InvalidOperationException("socat made no pseudo-terminals.");
                }
                Thread.Sleep(50);
            }
            return line;
        }

        /// <summary>A line with the relay that a description shipped with the program (Targets beside it) names.</summary>
        public static RelayLine WithRelay(string tag)
        {
            var line = Create();
            line.StartRelay(tag);
            return line;
        }

        public void StartRelay(string tag)
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            _relay = Process.Start(new ProcessStartInfo("mono",
                $"\"{Path.Combine(directory, "RelayDevice.exe")}\" --tag \"{Path.Combine(directory, "Targets", tag)}\" --serial \"{_relayEnd}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            })!;
            var started = _relay.StandardOutput.ReadLineAsync();
            if (!started.Wait(TimeSpan.FromSeconds(20)) || started.Result?.Contains("serial line") != true)
                throw new InvalidOperationException("The relay's stand-in did not start.");
        }

        /// <summary>Applies a signal to an analog input numbered from 1: mA for a current sensor, V for a voltage one.</summary>
        public void Apply(int input, float signal)
        {
            _relay!.StandardInput.WriteLine("ai {0} {1}", input, signal.ToString(CultureInfo.InvariantCulture));
            _relay.StandardInput.Flush();
        }

        public void Dispose()
        {
            if (_relay != null)
            {
                if (!_relay.HasExited)
                    _relay.Kill();
                _relay.Dispose();
            }
            if (!_socat.HasExited)
                _socat.Kill();
            _socat.Dispose();
            File.Delete(_relayEnd);
            File.Delete(ProgramEnd);
        }
    }

    /// <summary>
    /// An interface of the program's windows answered without a window: a member named in the answers gives that value,
    /// any other its type's default.
    /// </summary>
    internal sealed class WindowStandIn : RealProxy
    {
        private readonly IDictionary<string, object> _answers;

        private WindowStandIn(Type type, IDictionary<string, object> answers) : base(type)
        {
            _answers = answers;
        }

        public static T Create<T>(IDictionary<string, object> answers) => (T)new WindowStandIn(typeof(T), answers).GetTransparentProxy();

        /// <summary>The main window's presenter as the program makes it, but for the main window: only the fields given are set.</summary>
        public static FormPresenter MainPresenter(IFormView view, params (string Field, object Value)[] fields)
        {
            var presenter = (FormPresenter)FormatterServices.GetUninitializedObject(typeof(FormPresenter));
            typeof(ProgramRelayFBD.MVP.BasePresenter<IFormView>).GetField("_view", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(presenter, view);
            foreach (var (field, value) in fields)
                typeof(FormPresenter).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(presenter, value);
            return presenter;
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
            var result = _answers.TryGetValue(name, out var answer) ? answer
                : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// Mono's context for Windows Forms posts through one control, made on the thread that first used Windows Forms, which
    /// may be another test's: until this is disposed, what the program's windows post reaches the thread that made it.
    /// </summary>
    internal sealed class PostsToThisThread : IDisposable
    {
        private static readonly FieldInfo? Invoker = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
        private readonly object? _previous = Invoker?.GetValue(null);
        private readonly Control _control = new Control();

        public PostsToThisThread()
        {
            _ = _control.Handle;
            Invoker?.SetValue(null, _control);
        }

        public void Dispose()
        {
            Invoker?.SetValue(null, _previous);
            _control.Dispose();
        }
    }
}
