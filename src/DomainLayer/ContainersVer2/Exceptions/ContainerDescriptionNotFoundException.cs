/*
 * Exception type with only a parameterless constructor and a message constructor, and no extra
 * data.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

public class ContainerDescriptionNotFoundException : Exception
{
    public ContainerDescriptionNotFoundException()
    {
    }
    public ContainerDescriptionNotFoundException(string message) : base(message)
    {
    }
}
