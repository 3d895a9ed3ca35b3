/*
 * Supplies the current time, which can be reset or moved forward.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IDateTimeProvider
{
    DateTime GetCurrentDateTime();
    void ResetTo(DateTime dateTime);
    void Add(TimeSpan timeSpan);
}
