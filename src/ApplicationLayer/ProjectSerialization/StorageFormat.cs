/*
 * Project storage format choice: None, Json or Binary; None is the default enum value.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public enum StorageFormat
{
    None,
    Json,
    Binary
}
