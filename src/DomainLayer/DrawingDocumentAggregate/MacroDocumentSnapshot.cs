/*
 * Wraps a drawing document snapshot together with a password string and a LastUpdatingId Guid, all
 * fixed at construction and exposed read-only.
 */
namespace ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;

public sealed class MacroDocumentSnapshot
{
    public DrawingDocumentSnapshot DocumentSnapshot { get; }
    public string Password { get; }
    public Guid LastUpdatingId { get; }
    public MacroDocumentSnapshot(DrawingDocumentSnapshot documentSnapshot,
                                 string password, Guid lastUpdatingId)
    {
        DocumentSnapshot = documentSnapshot;
        Password = password;
        LastUpdatingId = lastUpdatingId;
    }
}
