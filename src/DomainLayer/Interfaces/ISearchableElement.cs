/*
 * Uniquely identifiable element with handlers for being found and lost by a search.
 */
using Nevron.Dom;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface ISearchableElement : INUniquelyIdentifiable
    {
        void HandleFound();
        void HandleLost();
    }
}
