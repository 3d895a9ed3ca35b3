/*
 * When a group of variable references to container parameters is created, checks that each
 * referenced parameter still exists in its container template and still fits its variable. Events
 * are grouped by container name and the groups are validated concurrently, while the events within
 * one group are checked one after another. Each check loads the container and finds the
 * parameter's descriptor and property sections. It then tests access direction, then type and
 * size, and throws a specific exception on the first mismatch. Handle turns four known exception
 * types into a message on the open-project command's output stream and rethrows them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.Properties;
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

internal sealed class VariableReferenceGroupCreatedEventHandler : IDomainEventAsyncHandler<VariableReferenceGroupCreatedEvent>
{
    private readonly IContainerTemplateRepository _containerTemplateRepository;

    private readonly IDeviceDescriptionRepository _deviceDescriptionRepo;

    private readonly FindDescriptorSectionService _findDescriptorSectionService;

    private readonly IFindParameterPropertyService _findParameterPropertyService;

    private readonly DomainLayer.ContainersVer2.IVariableInfoRepository _variableInfoRepository;

    /// <summary>
    /// Supplies the file name and the message stream, which are used only for error reports.
    /// </summary>
    private readonly OpenProjectCommand _command;

    public VariableReferenceGroupCreatedEventHandler(IContainerTemplateRepository containerTemplateRepository,
        IDeviceDescriptionRepository deviceDescriptionRepo,
        FindDescriptorSectionService findDescriptorSectionService,
        IFindParameterPropertyService findParameterPropertyService,
        DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepository,
        OpenProjectCommand command)
    {
        _containerTemplateRepository = containerTemplateRepository;
        _deviceDescriptionRepo = deviceDescriptionRepo;
        _findDescriptorSectionService = findDescriptorSectionService;
        _findParameterPropertyService = findParameterPropertyService;
        _variableInfoRepository = variableInfoRepository;
        _command = command;
    }

    public async Task Handle(VariableReferenceGroupCreatedEvent ev)
    {
        try
        {
            // Awaiting Task.WhenAll rethrows only the first exception among the faulted groups, so
            // at most one message is written even if several containers fail.
            await Task.WhenAll(ev.Events
                .GroupBy(item => item.ContainerName)
                .Select(ValidateReferenceDiscoveredEvents));
        }
        catch (ContainerDescriptionNotFoundException exc)
        {
            // Each report names the project file and the device's Dev value. This one carries only
            // the exception message, while the reports below also add exc.ContainerName.
            _command.MessageStreamOut.WriteMessage(string.Format(Resources.ContainerDescriptionValidationError,
                _command.FileName, ev.DeviceDescription.Dev, exc.Message));
            // Every handler rethrows after reporting, so the caller still sees the failure.
            // Exception types not caught here propagate with no message written.
            throw;
        }
        catch (ParameterNotFoundException exc)
        {
            _command.MessageStreamOut.WriteMessage(string.Format(Resources.ParameterUniqueIdValidationError,
                _command.FileName, ev.DeviceDescription.Dev, exc.ContainerName, exc.Message));
            throw;
        }
        catch (ParameterAsInputOrOutputChangedException exc)
        {
            _command.MessageStreamOut.WriteMessage(string.Format(Resources.ParameterAsInputOrOutputValidationError,
                _command.FileName, ev.DeviceDescription.Dev, exc.ContainerName, exc.Message));
            throw;
        }
        catch (ParameterTypeOrSizeChangedException exc)
        {
            _command.MessageStreamOut.WriteMessage(string.Format(Resources.ParameterTypeOrSizeValidationError,
                _command.FileName, ev.DeviceDescription.Dev, exc.ContainerName, exc.Message));
            throw;
        }
    }

    private async Task ValidateReferenceDiscoveredEvents(IEnumerable<VariableReferenceFromContainerCreatedEvent> events)
    {
        foreach (var ev in events)
        {
            // The template is loaded once per event through the device description repository.
            var container = await _containerTemplateRepository.LoadContainerByNameAsync(ev.ContainerName, 
                _deviceDescriptionRepo);

            // The checks run in a fixed order, so an event fails on the first of these: missing
            // parameter, wrong access direction, or wrong type or size.
            var descriptorSection = _findDescriptorSectionService.FindByParameterId(ev.ParameterUniqueId.ToString(), 
                container.GetDescriptorsSections());

            if(descriptorSection == null)
                throw new ParameterNotFoundException(ev.ParameterUniqueId.ToString(), ev.ContainerName);

            // The property section supplies both the access flags and the type data used by the
            // two checks below.
            var propertySection = _findParameterPropertyService.FindByDescriptorSection(descriptorSection, container);

            if (!ValidateParameterAsInputOrOutput(ev.ReferenceAction, propertySection))
                throw new ParameterAsInputOrOutputChangedException(ev.ParameterUniqueId.ToString(), ev.ContainerName);

            // An unknown variable also fails this check, so it is reported as a type or size
            // change.
            if (!ValidateParameterTypeAndSize(ev.ReferenceAction, propertySection, ev.BindingVariableUniqueId))
            {
                throw new ParameterTypeOrSizeChangedException(ev.ParameterUniqueId.ToString(), ev.ContainerName);
            }
        }
    }

    /// <summary>
    /// Read and Both accept only a parameter that can be both read and written, while Write accepts
    /// only one that is readable but not writable. For example, a read-only parameter fails a Read
    /// reference and passes a Write one. Any other action throws NotSupportedException, which
    /// Handle does not report.
    /// </summary>
    private static bool ValidateParameterAsInputOrOutput(ReferenceAction referenceAction, 
        Owen.DeviceContainersVer2.Entities.PropertySection propertySection)
    {
        return referenceAction switch
        {
            ReferenceAction.Read => propertySection.CanRead() && propertySection.CanWrite(),
            ReferenceAction.Write => propertySection.CanRead() && !propertySection.CanWrite(),
            ReferenceAction.Both => propertySection.CanRead() && propertySection.CanWrite(),
            _ => throw new NotSupportedException(referenceAction.ToString())
        };
    }

    private bool ValidateParameterTypeAndSize(ReferenceAction referenceAction,
        Owen.DeviceContainersVer2.Entities.PropertySection propertySection,
        Guid uniqueId)
    {
        // An unknown variable id yields false instead of throwing.
        var variableInfo = _variableInfoRepository.GetByUniqueId(uniqueId);

        if(variableInfo == null)
            return false;

        var variableType = variableInfo.TypeVariable;
        var parameterType = propertySection.GetParameterType();
        // The size goes through the int TypeConverter, so a textual size such as "4" is parsed to
        // 4. A null conversion result throws InvalidOperationException.
        var parameterLength = (int)(TypeDescriptor.GetConverter(typeof(int))
                                                  .ConvertFrom(propertySection.GetParameterTypeSize())
                                    ?? throw new InvalidOperationException());

        // Type names compare case-insensitively, so "Enum" and "enum" are the same. For Read, a
        // Discrete variable accepts an enum of size up to 8, or a signed or unsigned of exactly 1.
        // An UnsignedInt accepts unsigned, signed, datetime, date or time up to 4, or an enum up
        // to 32, and a Float accepts only a float up to 4. For example, Discrete with an unsigned
        // of size 2 returns false. Any other variable type throws NotSupportedException.
        if (referenceAction == ReferenceAction.Read)
        {
            return variableType switch
            {
                VariableType.Discrete =>
                    (parameterType.Equals("Enum", StringComparison.InvariantCultureIgnoreCase)
                        && parameterLength <= 8) ||
                    (parameterType.Equals("unsigned", StringComparison.InvariantCultureIgnoreCase)
                        && parameterLength == 1) ||
                    (parameterType.Equals("signed", StringComparison.InvariantCultureIgnoreCase) 
                        && parameterLength == 1),
                VariableType.UnsignedInt =>
                    (parameterType.Equals("unsigned", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("signed", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("datetime", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("date", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("time", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("enum", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 32),
                VariableType.Float =>
                    (parameterType.Equals("float", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4),
                _ => throw new NotSupportedException(variableType.ToString())
            };
        }
        
        // Write differs from Read only for Discrete, which then accepts nothing but an enum of
        // exactly size 1, so a signed or unsigned of size 1 is rejected. The UnsignedInt and Float
        // rules match the Read rules.
        if (referenceAction == ReferenceAction.Write)
        {
            return variableType switch
            {
                VariableType.Discrete =>
                    parameterType.Equals("Enum", StringComparison.InvariantCultureIgnoreCase)
                        && parameterLength == 1,
                VariableType.UnsignedInt =>
                    (parameterType.Equals("unsigned", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("signed", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("datetime", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("date", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("time", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4) ||
                    (parameterType.Equals("enum", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 32),
                VariableType.Float =>
                    (parameterType.Equals("float", StringComparison.InvariantCultureIgnoreCase) &&
                        parameterLength <= 4),
                _ => throw new NotSupportedException(variableType.ToString())
            };
        }

        // ReferenceAction.Both passes the access check but reaches this throw, as does any other
        // action that is neither Read nor Write.
        throw new NotSupportedException(referenceAction.ToString());
    }
}
