/*
 * Builds a TimeContainer from the device family's time container description. It finds the
 * description by a fixed id and loads that description's template file from the device bin folder.
 * It then reads the Modbus registers of four parameters, each looked up by a fixed id, and passes
 * them with three fixed numbers to the TimeContainer constructor.
 */
using System;
using System.Linq;

using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public class TimeContainerFactory
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private const int TimeContainerId = 30;
        private const string TimeReadParameterId = "223744";
        private const string TimeWriteParameterId = "222720";
        private const string TimeZoneParameterId = "222976";
        private const string TriggerParameterId = "223232";
        private readonly DeviceDescription _deviceDescription;
        private readonly FindDescriptorSectionService _searchService = new FindDescriptorSectionService();

        public TimeContainerFactory(DeviceDescription description, IDescriptionItemRepository descriptionItemRepository)
        {
            _deviceDescription = description;
            _descriptionItemRepository = descriptionItemRepository;
        }

        public TimeContainer CreateTimeContainer()
        {
            // A family of any type other than ContainersVer2System makes the cast yield null,
            // which ends in an InvalidOperationException whose message is only the property name.
            var family = _deviceDescription.DeviceFamily as Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System;
            if (family == null)
            {
                throw new InvalidOperationException($"{nameof(_deviceDescription.DeviceFamily)}");
            }

            var doesDescriptionExist =
                family.ContainerDescriptions.FirstOrDefault(item => item.Id.Equals(TimeContainerId));
            if (doesDescriptionExist == null)
            {
                throw new InvalidOperationException(Resources.TimeContainerDescriptionMissing);
            }

            var path = System.IO.Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, family.BaseDirectory,
                doesDescriptionExist.DetailDescriptorFileName);
            // The loaded items are materialised once, so the four lookups below search the same
            // list instead of enumerating the loaded items again.
            var items = _descriptionItemRepository.LoadFromTemplateIfExist(path).GetItemWithChildren().ToList();
            var readParameter = GetModbusRegisterById(items, TimeReadParameterId);
            var writeParameter = GetModbusRegisterById(items, TimeWriteParameterId);
            var zoneParameter = GetModbusRegisterById(items, TimeZoneParameterId);
            var triggerParameter = GetModbusRegisterById(items, TriggerParameterId);
            // The three numeric arguments are fixed values and do not depend on the loaded
            // description.
            return new TimeContainer(readParameter, writeParameter, zoneParameter, triggerParameter, 4, 4, 2);
        }

        private ushort GetModbusRegisterById(System.Collections.Generic.IEnumerable<DescriptionItem> items, string parameterId)
        {
            // Searches the items for the parameter id and converts its register with
            // Convert.ToUInt16, so a value outside the ushort range raises OverflowException
            // rather than wrapping.
            return Convert.ToUInt16(_searchService.FindByParameterId(parameterId, items)
                .GetModbusRegister());
        }
    }
}
