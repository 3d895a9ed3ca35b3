// Stand-in for the maker's small value types of the interface library (Owen.ExternalInterfaces): bus modes, device times, errors and events.
using Owen.General;

namespace Owen.ExternalInterfaces
{
    /// <summary>The role of a device or interface on an RS-485 bus.</summary>
    public enum Rs485Mode
    {
        /// <summary>A remote device that the relay polls on its line; the Modbus master's slave devices keep this default.</summary>
        SlaveMaster,

        /// <summary>The relay's own device on a line, which a master polls: one value under the names its network variables, own page and self device are decided by.</summary>
        Slave,
        Master = Slave,
        Client = Slave,
        InterfaceMaster = Slave,

        /// <summary>An interface on which the device is the Modbus master of slave devices.</summary>
        MasterModbus,

        /// <summary>The device takes no part in the exchange.</summary>
        None
    }

    /// <summary>A date and time read from or written to a device, with the device's time zone.</summary>
    public sealed class RealDateTime
    {
        public RealDateTime(DateTime date, TimeSpan timeZone)
        {
            Date = date;
            TimeZone = timeZone;
        }

        public DateTime Date { get; }

        /// <summary>The offset of the device's time zone from UTC.</summary>
        public TimeSpan TimeZone { get; }
    }

    /// <summary>Takes a device parameter's value into a property of a model.</summary>
    public abstract class ParameterValueBaseConverter
    {
        protected readonly IParameter _parameter;
        protected readonly object _model;
        protected readonly string _propertyName;

        protected ParameterValueBaseConverter(IParameter parameter, object model, string propertyName)
        {
            _parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _propertyName = propertyName;
        }

        /// <summary>Sets the property from the parameter; false, with the reason in <paramref name="error"/>, when it cannot.</summary>
        public abstract bool UpdateModel(out string error);
    }

    /// <summary>Display names of enum values.</summary>
    public static class EnumHelper
    {
        public static string GetDescription(Enum value) => EnumTypeConverter.GetDisplayName(value);
    }

    /// <summary>The device did not answer.</summary>
    public class DeviceOfflineException : Exception
    {
        public DeviceOfflineException(string message) : base(message)
        {
        }

        public DeviceOfflineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace Owen.ExternalInterfaces.DomainEvents
{
    /// <summary>The project was modified.</summary>
    public sealed class ProjectModifiedEvent : DomainEvent
    {
    }
}

namespace Owen.ExternalInterfaces.InternalVisualization.Messages.Events
{
    /// <summary>The screens' build made a file that goes into the device with the program: where it goes, its name and its bytes.</summary>
    public sealed class VisualizationResourceRecordCreatedEvent : DomainEvent
    {
        public VisualizationResourceRecordCreatedEvent(ushort address, string name, byte[] data)
        {
            Address = address;
            Name = name;
            Data = data;
        }

        public ushort Address { get; }

        public string Name { get; }

        public byte[] Data { get; }
    }
}
