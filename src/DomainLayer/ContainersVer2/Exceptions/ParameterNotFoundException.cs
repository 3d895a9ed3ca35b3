/*
 * Exception that stores a container name beside its message; when built without arguments,
 * ContainerName stays null.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

public class ParameterNotFoundException : Exception
{
    public string ContainerName { get; }
    public ParameterNotFoundException(){}

    public ParameterNotFoundException(string message, string containerName) : base(message)
    {
        ContainerName = containerName;
    }
}
