// Stand-in for the maker's general value types (Owen.General): event arguments, component kinds and loading of plug-in modules.
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Owen.General
{
    /// <summary>Event data that carries one value.</summary>
    public class ActionEventArgs<T> : EventArgs
    {
        public ActionEventArgs()
        {
        }

        public ActionEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        /// <summary>Set by a handler to stop the action the event announces.</summary>
        public bool Canceled { get; set; }
    }

    /// <summary>The screens of the device could not be built into the program.</summary>
    public class VisualizationCompilationException : Exception
    {
        public VisualizationCompilationException(string message) : base(message)
        {
        }

        public VisualizationCompilationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The kinds of library components. The type filter and the component lists name the same kinds twice: a
    /// network device is a device template, a macro device a macro.
    /// </summary>
    public enum ComponentTypesEnum
    {
        All,
        Device,
        Macro,
        Folder,
        NetDevice = Device,
        MacroDevice = Macro,
        DeviceTemplate = Device
    }

    /// <summary>Loads plug-in modules: an assembly file and a class in it.</summary>
    public static class ModuleLoader
    {
        /// <summary>Creates an instance of the named class of the assembly at <paramref name="path"/>, as <typeparamref name="T"/>.</summary>
        public static T Resolve<T>(string path, string className) where T : class
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"The module '{path}' was not found.", path);
            }
            var type = Assembly.LoadFrom(path).GetType(className, true);
            return Activator.CreateInstance(type) as T
                ?? throw new InvalidCastException($"'{className}' is not a {typeof(T).Name}.");
        }
    }

    /// <summary>
    /// An extension of an input description: the type of the input's pin follows the value of one of the module's
    /// parameters, the one named <see cref="Name"/>, as <see cref="Matches"/> maps it.
    /// </summary>
    public class VariableTypeExtension
    {
        /// <summary>The name of the parameter the pin type follows.</summary>
        public string Name { get; set; }

        public List<ValueToType> Matches { get; set; } = new List<ValueToType>();

        /// <summary>One parameter value and the name of the pin type it gives.</summary>
        public class ValueToType
        {
            public string Value { get; set; }

            public string ToType { get; set; }
        }
    }
}

namespace Owen.General.Extensins
{
    /// <summary>
    /// An event handler that holds its target weakly: the object that raises the event does not keep the target alive,
    /// and once the target is collected the handler does nothing.
    /// </summary>
    public sealed class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly WeakReference _target;
        private readonly MethodInfo _method;

        public WeakEventHandler(EventHandler<TEventArgs> handler)
        {
            _target = handler.Target == null ? null : new WeakReference(handler.Target);
            _method = handler.Method;
        }

        /// <summary>The handler to subscribe to the event.</summary>
        public EventHandler<TEventArgs> Handler => Invoke;

        private void Invoke(object sender, TEventArgs e)
        {
            var target = _target?.Target;
            if (_target != null && target == null)
            {
                return;
            }
            try
            {
                _method.Invoke(target, new[] { sender, e });
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }
    }
}

