// Stand-in for the maker's small value types of the interface library (Owen.ExternalInterfaces): bus modes, device times, errors and events.
using Owen.General;

namespace Owen.ExternalInterfaces
{
    /// <summary>The role of a device or interface on an RS-485 bus.</summary>
    public enum Rs485Mode
    {
        Master,
        Slave,
        SlaveMaster,
        InterfaceMaster,
        MasterModbus,
        Client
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
