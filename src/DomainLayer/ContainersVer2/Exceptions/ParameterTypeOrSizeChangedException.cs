/*
 * Exception that holds a container name together with its message; the parameterless constructor
 * leaves ContainerName null.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

public class ParameterTypeOrSizeChangedException : Exception
{
    public string ContainerName { get; }
    public ParameterTypeOrSizeChangedException()
    {
    }

    public ParameterTypeOrSizeChangedException(string message, string containerName) : base(message)
    {
        ContainerName = containerName;
    }
}
