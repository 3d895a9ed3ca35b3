/*
 * Declares a single member, IncrementVersion, for advancing a model's version.
 */
namespace ProgramRelayFBD.DomainLayer;

public interface IModelChanges
{
    void IncrementVersion();
}
