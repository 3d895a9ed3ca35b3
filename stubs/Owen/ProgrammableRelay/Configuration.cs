// Stand-in for the maker's framework: what gives the device's configuration parameters to the program loader (Owen.ExternalInterfaces).
namespace Owen.ExternalInterfaces
{
    /// <summary>Something that holds parameters the device is configured with when the program is written.</summary>
    public interface IConfigurationParameters
    {
        IEnumerable<IParameter> GetConfigurationParameters();

        /// <summary>Checks the parameters against the connected device; throws when they do not fit.</summary>
        void ValidateParameters(IDeviceCommunication deviceCommunication);
    }
}
