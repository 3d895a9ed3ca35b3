/*
 * Exception that carries a copied array of parameter names. The parameterless constructor leaves
 * that array null, and neither constructor sets a message.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

public class ParameterDefaultValueOutOfRangeException : Exception
{
    public string[] InvalidParametersNames { get; }

    public ParameterDefaultValueOutOfRangeException()
    {
    }

    public ParameterDefaultValueOutOfRangeException(IEnumerable<string> invalidParametersNames)
    {
        InvalidParametersNames = invalidParametersNames.ToArray();
    }
}
