/*
 * Contravariant asynchronous handler for domain events derived from DomainEventAsync.
 */
using System.Threading.Tasks;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer;

public interface IDomainEventAsyncHandler<in TEvent>
    where TEvent : DomainEventAsync
{
    Task Handle(TEvent @event);
}
