/*
 * Scheme analysis rule that rejects network variables whose registers overlap on the same RS-485
 * device. For each device it keeps a list of variables and their value pointers, one map for
 * writing and one for reading. These lists grow across ExecuteRule calls, so one instance
 * accumulates state over a whole scheme check. Each element selects the writing list, the reading
 * list or both. The new pointer is checked against entries already in each list, and on a clash a
 * CompilerException is thrown with a command that selects the variable in the table.
 */
using Nevron.Dom;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Domain;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

internal sealed class RegisterNetworkVariableRule : BaseRule
{
    /// <summary>
    /// Per-device variables from writing elements; keys are matched by the device info type's own
    /// equality.
    /// </summary>
    private readonly Dictionary<IRs485DeviceInfo, ICollection<(INetworkVariableInfo NetworkVariableInfo, NetworkVariableValuePointer ValuePointer)>>
            _writingElementValuePointers;

    /// <summary>
    /// Same for reading elements, so reads are checked only against reads and writes only against
    /// writes.
    /// </summary>
    private readonly Dictionary<IRs485DeviceInfo, ICollection<(INetworkVariableInfo NetworkVariableInfo, NetworkVariableValuePointer ValuePointer)>>
            _readingElementValuePointers;

    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    public RegisterNetworkVariableRule(IProjectSettingsModelRepository projectSettingsModelRepo, BaseRule nextRule = null)
            : base(nextRule)
    {
        _projectSettingsModelRepo = projectSettingsModelRepo ??
                                    throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        _writingElementValuePointers = new Dictionary<IRs485DeviceInfo, ICollection<(INetworkVariableInfo, NetworkVariableValuePointer)>>();
        _readingElementValuePointers = new Dictionary<IRs485DeviceInfo, ICollection<(INetworkVariableInfo, NetworkVariableValuePointer)>>();
    }

    internal override void ExecuteRule(Element element)
    {
        // Elements that hold no variable descriptors are ignored by this rule.
        if (!(element is IVariableDescriptorContainer networkVariablesOwner))
        {
            return;
        }

        // Only the first descriptor is checked; missing, empty or non-network descriptors are
        // skipped below.
        IVariableDescriptor networkVariableInfo = networkVariablesOwner.GetVariableDescriptors().FirstOrDefault();

        if (networkVariableInfo is null || networkVariableInfo.IsEmpty)
        {
            return;
        }

        if (!(networkVariableInfo is INetworkVariableInfo currentNetworkVariableInfo))
        {
            return;
        }

        // A network variable without a device model is treated as an invalid state.
        var deviceInfo = currentNetworkVariableInfo.VariableModel.DeviceModelInfo ?? throw new InvalidOperationException();

        var valuePointer = currentNetworkVariableInfo.GetValuePointer();

        // For a read/write element this loop runs twice, so the variable is checked and registered
        // in both lists.
        foreach (ICollection<(INetworkVariableInfo NetworkVariableInfo, NetworkVariableValuePointer ValuePointer)> valuePointerCollection in GetValuePointerCollection(
                         element, deviceInfo))
        {
            // The variable's own earlier entries are excluded, so the same info does not clash
            // with itself. Overlap is tolerated when one side is Bit and the other Float, in
            // either order: a Bit pointer inside a Float's registers passes, while two overlapping
            // Float variables throw.
            if (valuePointerCollection
                    .Where(item => item.NetworkVariableInfo != currentNetworkVariableInfo)
                    .Any(tuple => tuple.ValuePointer.Intersects(valuePointer) &&
                                  !CanReadBitFromLongVariable(
                                          currentNetworkVariableInfo.VariableModel.Type,
                                          tuple.NetworkVariableInfo.VariableModel.Type) &&
                                  !CanReadBitFromLongVariable(
                                          tuple.NetworkVariableInfo.VariableModel.Type,
                                          currentNetworkVariableInfo.VariableModel.Type)))
            {
                // The command is passed with the exception, and its hash code is also formatted
                // into the message text.
                var selectVariableDescriptorInTableCommand = new SelectVariableDescriptorInTableCommand(element, _projectSettingsModelRepo);

                throw new CompilerException(string.Format(Resources.NetworkVariableHaveSameRegisters,
                                selectVariableDescriptorInTableCommand.GetHashCode()),
                        new[] { element }, ClassError.Ok, selectVariableDescriptorInTableCommand);
            }

            // Added only after the check passes, so later elements are compared against it.
            valuePointerCollection.Add((currentNetworkVariableInfo, valuePointer));
        }
    }

    /// <summary>
    /// Yields the lists that the element's variable goes into and creates missing per-device lists
    /// along the way. Because it is an iterator, its exceptions surface only while the caller
    /// enumerates it.
    /// </summary>
    private IEnumerable<ICollection<(INetworkVariableInfo NetworkVariableInfo, NetworkVariableValuePointer ValuePointer)>> GetValuePointerCollection(
            Element element,
            IRs485DeviceInfo deviceInfo)
    {
        switch (element)
        {
            case ElementThatContainsUnusedVariables elementWithUnusedVariables:
            {
                // The element must have one descriptor (SingleOrDefault throws on several), and a
                // missing descriptor or missing reference set throws; each reference then yields
                // one or two lists.
                IEnumerable<BaseReferenceToVariableDescriptor> references =
                        elementWithUnusedVariables.GetVariableDescriptors().SingleOrDefault()?.GetReferences() ??
                        throw new InvalidOperationException();

                foreach (BaseReferenceToVariableDescriptor reference in references)
                {
                    switch (reference.ReferenceAction)
                    {
                        case ReferenceAction.Write:
                            yield return GetValuePointerCollection(_writingElementValuePointers, deviceInfo);
                            break;

                        case ReferenceAction.Read:
                            yield return GetValuePointerCollection(_readingElementValuePointers, deviceInfo);
                            break;

                        // The combined flag yields both lists, the writing list first.
                        case ReferenceAction.Read | ReferenceAction.Write:
                            yield return GetValuePointerCollection(_writingElementValuePointers, deviceInfo);
                            yield return GetValuePointerCollection(_readingElementValuePointers, deviceInfo);

                            break;

                        // A reference with no flags set is invalid; any other unlisted combination
                        // is unsupported.
                        case default(ReferenceAction):
                            throw new InvalidOperationException();

                        default:
                            throw new NotSupportedException();
                    }
                }
            }

                break;

            // Writing is matched before reading, so an element that matches both types goes only
            // to the writing list.
            case ElementNetWriting _:
                yield return GetValuePointerCollection(_writingElementValuePointers, deviceInfo);

                break;

            case ElementNetReading _:
                yield return GetValuePointerCollection(_readingElementValuePointers, deviceInfo);

                break;

            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns the device's list from the given map and adds an empty one on first use, so the
    /// caller's additions persist in the map.
    /// </summary>
    private static ICollection<(INetworkVariableInfo NetworkVariableInfo, NetworkVariableValuePointer ValuePointer)> GetValuePointerCollection(
            IDictionary<IRs485DeviceInfo, ICollection<(INetworkVariableInfo NetworkVariableInfo, NetworkVariableValuePointer ValuePointer)>> source,
            IRs485DeviceInfo deviceInfo)
    {
        if (!source.TryGetValue(deviceInfo, out var valuePointers))
        {
            valuePointers = new List<(INetworkVariableInfo, NetworkVariableValuePointer)>();
            source.Add(deviceInfo, valuePointers);
        }

        return valuePointers;
    }

    /// <summary>
    /// True only for a Bit read against a Float; the caller tries both argument orders, so the pair
    /// is accepted either way round.
    /// </summary>
    private static bool CanReadBitFromLongVariable(VariableType a, VariableType b)
    {
        return a == VariableType.Bit && b == VariableType.Float;
    }
}
