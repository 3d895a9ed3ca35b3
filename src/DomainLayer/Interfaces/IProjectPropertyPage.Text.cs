/*
 * Adds a read-only Text string to the partial IProjectPropertyPage interface.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public partial interface IProjectPropertyPage
    {
        string Text { get; }
    }
}
