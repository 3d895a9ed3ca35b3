// Stand-in for the maker's general value types (Owen.General): event arguments, component kinds and loading of plug-in modules.
using System.IO;
using System.Reflection;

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
    }

    /// <summary>The kinds of library components.</summary>
    public enum ComponentTypesEnum
    {
        All,
        Device,
        Macro,
        NetDevice,
        MacroDevice,
        DeviceTemplate,
        Folder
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
}
