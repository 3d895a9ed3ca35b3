/*
 * Exception that records the affected container's name; the parameterless constructor leaves
 * ContainerName null and uses the default message.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

public class ParameterAsInputOrOutputChangedException : Exception
{
    public string ContainerName { get; }
    public ParameterAsInputOrOutputChangedException(){}

    public ParameterAsInputOrOutputChangedException(string message, string containerName) : base(message)
    {
        ContainerName = containerName;
    }
}
