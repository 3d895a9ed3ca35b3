/*
 * Finds an element by its unique id.
 */
namespace ProgramRelayFBD.DomainLayer;

public interface IElementRepository
{
    Element FindByUniqueId(Guid elementId);
}
