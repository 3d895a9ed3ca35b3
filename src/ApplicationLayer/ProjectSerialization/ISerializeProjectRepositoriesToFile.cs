/*
 * Asynchronously serializes the project repositories into the file with the given name.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface ISerializeProjectRepositoriesToFile
{
    Task Save(string fileName);
}
