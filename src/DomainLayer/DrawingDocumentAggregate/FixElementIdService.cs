/*
 * Gives every element with a negative Id a new Id above the current maximum. For example, Ids -2,
 * -1, 5 give a maximum plus one of 6, so -2 becomes 6 and -1 becomes 7; zero and positive Ids stay
 * unchanged.
 */
using Nevron.Dom;

namespace ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;

public sealed class FixElementIdService
{
    public void Fix(IEnumerable<INIdentifiable> elements)
    {
        var elementsWithId = elements
            .OrderBy(item => item.Id)
            .ToList();

        var maxIdValue = elementsWithId.Select(item => item.Id)
            .DefaultIfEmpty(0)
            .LastOrDefault() + 1;

        foreach (var element in elementsWithId.TakeWhile(item => item.Id < 0))
        {
            element.Id = maxIdValue++;
        }
    }
}
