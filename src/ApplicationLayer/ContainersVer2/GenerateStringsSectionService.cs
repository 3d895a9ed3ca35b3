/*
 * Appends the enum value texts of mapping parameters to the strings section for the current
 * language and records, per parameter, the index where its strings start. The section is the first
 * whose opening attributes contain the current language value; if none exists, one is created and
 * added to the container. Strings are written in the same order as the indices are assigned, so
 * each stored index lines up with that parameter's first value.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Services;
using System;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class GenerateStringsSectionService : IGenerateStringsSectionService
    {
        public void Generate(ContainerDescriptor logicContainerDescriptor, IMappingParameterRepository parameterRepository, IStringIndexRepository stringIndexRepository)
        {
            var parametersWithEnumMappingTypes = parameterRepository.LoadParametersWithEnumMappingType().ToList();

            // Returning early avoids creating an empty strings section.
            if (!parametersWithEnumMappingTypes.Any()) return;

            var stringSection = logicContainerDescriptor.GetStringsSection()
                .FirstOrDefault(section => section.OpeningAttributes
                .Contains(CurrentLanguageService.Instance.GetCurrentLanguageValue()));

            if (stringSection is null)
            {
                stringSection = CreateStringsSection();

                logicContainerDescriptor.AddSection(stringSection);
            }

            // New strings follow the existing ones: with 3 existing strings, a parameter with 2
            // values gets index 3 and the next parameter gets 5.
            int strIndex = logicContainerDescriptor.GetStringsByCurrentCulture().Count;

            foreach (MappingParameterSnapshot paramRepItem in parametersWithEnumMappingTypes)
            {
                stringIndexRepository.Store(paramRepItem.VariableInfoUniqueId, strIndex);

                strIndex += paramRepItem.EnumValues.Count;

                foreach (string val in paramRepItem.EnumValues)
                {
                    // Each value is written quoted, followed by a comma and a line break.
                    stringSection.Value += "\"" + val + "\"," + Environment.NewLine;
                }
            }
        }

        private static DescriptionItem CreateStringsSection()
        {
            return new DescriptionItem("STRINGS")
            {
                OpeningAttributes = CurrentLanguageService.Instance.GetCurrentLanguageValue()
            };
        }
    }
}
