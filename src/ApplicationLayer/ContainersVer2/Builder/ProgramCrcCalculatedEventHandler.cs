/*
 * Handles a calculated program CRC by writing it, as text, into the default value of a logic
 * container parameter. The parameter is the one the main device family names as its program CRC
 * parameter. The container is then stored back. Nothing happens when that parameter id or its
 * descriptor section is missing.
 */
using System;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using Owen.ProgrammableRelay.ContainersVer2.Events;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder
{
    class ProgramCrcCalculatedEventHandler: IDomainEventHandler<ProgramCrcCalculatedEvent>
    {
        private readonly IContainerRepository _containerRepo;
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepo;

        public ProgramCrcCalculatedEventHandler(IContainerRepository containerRepo, IFindParameterDescriptorService findParameterDescriptorService,
             IDeviceDescriptionRepository deviceDescriptionRepo)
        {
            _containerRepo = containerRepo;
            _findParameterDescriptorService = findParameterDescriptorService;
            _deviceDescriptionRepo = deviceDescriptionRepo;
        }

        public void Handle(ProgramCrcCalculatedEvent ev)
        {
            // A missing logic container is treated as an invalid state and throws, unlike the two
            // silent exits below.
            var programContainer = _containerRepo.LoadLogicContainer() ?? throw new InvalidOperationException();
            var programCrcParameterId = _deviceDescriptionRepo.LoadMainDeviceFamily()?.ProgramCrcParameterId;

            if (programCrcParameterId == null)
            {
                return;
            }

            DescriptorSection descriptorSectionByParamId = _findParameterDescriptorService.FindByParameterId(programCrcParameterId,
                programContainer.GetDescriptorsSections(), default);

            if (descriptorSectionByParamId == null)
            {
                return;
            }

            descriptorSectionByParamId.SetDefaultValue(ev.Crc.ToString());
            // Storing is needed for the new default value to persist; it is reached only after a
            // section was found and changed.
            _containerRepo.StoreLogicContainer(programContainer);
        }
    }

}
