/*
 * Reacts to each visualization resource record event by copying the event's address, name and data
 * into a new additional-file record. It then adds that record to the injected repository.
 */
using Owen.ExternalInterfaces.InternalVisualization.Messages.Events;
using ProgramRelayFBD.DomainLayer;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

internal class FilesAddedOnCompilationHandler : IDomainEventHandler<VisualizationResourceRecordCreatedEvent>
{
    private readonly IAdditionalFileRecordRepository _additionalProgramFilesRepository;

    public FilesAddedOnCompilationHandler(IAdditionalFileRecordRepository additionalProgramFilesRepository)
    {
        // A null repository is rejected at construction, so Handle can assume the repository is
        // present.
        _additionalProgramFilesRepository = additionalProgramFilesRepository ?? throw new ArgumentNullException(nameof(additionalProgramFilesRepository));
    }

    public void Handle(VisualizationResourceRecordCreatedEvent @event)
    {
        _additionalProgramFilesRepository.AddRecord(new ProgramRelayFBD.DomainLayer.ContainersVer2.Model.AdditionalFileRecord(@event.Address, @event.Name, @event.Data));
    }
}
