// Stand-in for the maker's framework: the exceptions of the programmable relay's model (Owen.ProgrammableRelay).
namespace Owen.ProgrammableRelay
{
    /// <summary>Error of the programmable relay's model.</summary>
    [Serializable]
    public class ProgrammableRelayException : Exception
    {
        public ProgrammableRelayException()
        {
        }

        public ProgrammableRelayException(string message)
            : base(message)
        {
        }

        public ProgrammableRelayException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>The generator could not place the program in the device.</summary>
    [Serializable]
    public class GeneratorException : ProgrammableRelayException
    {
        public GeneratorException(string message)
            : base(message)
        {
        }
    }
}

namespace Owen.ProgrammableRelay.Exceptions
{
    /// <summary>A variable's reference points at what the program does not hold.</summary>
    [Serializable]
    public class InvalidReferenceException : ProgrammableRelayException
    {
        public InvalidReferenceException(string message)
            : base(message)
        {
        }
    }

    /// <summary>A device description is wrong or repeated.</summary>
    [Serializable]
    public class DeviceDescriptionException : ProgrammableRelayException
    {
        public DeviceDescriptionException(string message)
            : base(message)
        {
        }
    }
}
