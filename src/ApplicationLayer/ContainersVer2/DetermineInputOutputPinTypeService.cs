using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Pin types of a device with containers: a pin with a mode parameter takes the type that its
    /// parameter map gives for the mode's current value; any other pin keeps the type of its
    /// description.
    /// </summary>
    public class DetermineInputOutputPinTypeService : IDetermineInputOutputPinTypeService
    {
        private readonly GetContainerInOutParameterDescriptionsService _getContainerInOutParameterDescriptions;
        private readonly ILinkerEntriesRepository _linkerEntriesRepository;
        private readonly IFindNodeIndexService _findNodeIndexService;
        private readonly IFindNodeValueService _findNodeValueService;

        public DetermineInputOutputPinTypeService(IContainerTemplateRepository containerTemplateRepository,
            ILinkerEntriesRepository linkerEntriesRepository,
            IFindParameterDescriptorService findParameterDescriptorService,
            IFindNodeIndexService findNodeIndexService,
            IFindNodeValueService findNodeValueService,
            IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _getContainerInOutParameterDescriptions = new GetContainerInOutParameterDescriptionsService(
                containerTemplateRepository, findParameterDescriptorService, deviceDescriptionRepository);
            _linkerEntriesRepository = linkerEntriesRepository ?? throw new ArgumentNullException(nameof(linkerEntriesRepository));
            _findNodeIndexService = findNodeIndexService ?? throw new ArgumentNullException(nameof(findNodeIndexService));
            _findNodeValueService = findNodeValueService ?? throw new ArgumentNullException(nameof(findNodeValueService));
        }

        /// <summary>
        /// The mode of a pin of the device itself is the value its linker entries give the mode
        /// parameter, or the parameter's default.
        /// </summary>
        public VariableType DetermineByInOutDescription(InOutDescription inOutDescription)
        {
            return Determine(inOutDescription, description => _getContainerInOutParameterDescriptions
                .GetByDeviceInputOutputDescription(description, _findNodeIndexService, _findNodeValueService, _linkerEntriesRepository));
        }

        /// <summary>
        /// The mode of a pin of an extension module is the default value of its mode parameter.
        /// </summary>
        public VariableType DetermineByExtensionModuleInOutDescription(InOutDescription inOutDescription)
        {
            return Determine(inOutDescription, _getContainerInOutParameterDescriptions.GetByExtensionModuleInputOutputDescription);
        }

        private static VariableType Determine(InOutDescription inOutDescription,
            Func<InputOutputDescription, IEnumerable<IContainerInputOutputParameterDescription>> getModeParameter)
        {
            if (inOutDescription is not InputOutputDescription description)
                return inOutDescription.PinType;

            var modeParameter = getModeParameter(description).SingleOrDefault();
            if (modeParameter == null)
                return inOutDescription.PinType;

            // As when the mode changes later, a mode value with no mapped type is refused.
            return description.ParameterMap.GetTypeByModeValue(modeParameter.DefaultValue)
                   ?? throw new InvalidOperationException();
        }
    }
}
