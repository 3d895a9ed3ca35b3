/*
 * Checks every variable reference in a drawing document against the object it points to, and
 * deletes each reference whose target no longer exists. Collect gathers all references from the
 * document's variable descriptors and runs up to three checks as parallel tasks: elements on the
 * active layer, the optional visualization module, and RS-485 master devices. Each check returns
 * the references it finds invalid. A final continuation removes each of them from its owning
 * descriptor, then faults with InvalidOperationException if any were removed. A fault in any check
 * cancels the shared token for the work still pending.
 */
using System.Runtime.Versioning;

using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.Properties;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD;

[SupportedOSPlatform("windows")]
internal sealed class ReferenceCollector
{
    private readonly FormPresenter _mainPresenter;

    public ReferenceCollector(
        FormPresenter mainPresenter) =>
        _mainPresenter = mainPresenter;

    /// <exception cref="InvalidOperationException"> Ссылки к переменным не удовлетворяют существующим переменным. </exception>
    internal Task Collect(DrawingDocument drawingDocument)
    {
        var variableList = drawingDocument.GetVariableDescriptors().ToList();

        // Содержит ссылки всех переменных, собранных в документе
        var references =
            variableList.SelectMany(item => item.GetReferences()).ToList();

        if (references.Count == 0) // если ссылок нет - выходим.
        {
            // With no references there is nothing to check, so an empty task is returned. Callers
            // can then await the result exactly as in the normal path.
            return Task.Factory.StartNew(() => { }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        var cancelSource = new CancellationTokenSource();

        // Every task made by this factory uses cancelSource's token. The Modbus and visualization
        // checks receive the same token, so one Cancel reaches all pending work.
        var taskFactory = new TaskFactory(cancelSource.Token, TaskCreationOptions.AttachedToParent,
            TaskContinuationOptions.None, TaskScheduler.Default);

        var tasks = new List<Task<IEnumerable<BaseReferenceToVariableDescriptor>>>();


        var elements = drawingDocument.ActiveLayer.Nodes.OfType<Element>().ToList();
        // Only references of type VariableReferenceFromDocument are checked here. One counts as
        // invalid when no Element on the active layer satisfies its EqualsTarget.
        tasks.Add(taskFactory.StartNew<IEnumerable<BaseReferenceToVariableDescriptor>>(
            () =>
                references.OfType<VariableReferenceFromDocument>()
                    .Where(reference => !elements.Any(reference.EqualsTarget)),
            cancelSource.Token));

        var visualization = _mainPresenter.VisualizationModule;
        if (visualization != null)
        {
            // The visualization module may return null instead of a task; its check is then left
            // out of the wait.
            var visualizationTask = visualization.CheckVariableReferences(references, cancelSource.Token);
            if (visualizationTask != null)
            {
                tasks.Add(visualizationTask);
            }
        }

        // Returns a completed empty-result task when no bus-master device exists; null is skipped
        // so ContinueWhenAll never gets a null entry.
        var task = GetReferenceFromMasterModbus(references, cancelSource.Token);
        if (task != null)
        {
            tasks.Add(task);
        }

        foreach (var task1 in tasks)
        {
            // This continuation runs only when a check faults. Cancelling the source then makes
            // the final step end as canceled instead of removing references, as long as it has not
            // started yet.
            task1.ContinueWith(t1 => cancelSource.Cancel(), TaskContinuationOptions.OnlyOnFaulted);
        }

        return taskFactory.ContinueWhenAll(tasks.ToArray(), incorrectReferences =>
        {
            Dictionary<BaseReferenceToVariableDescriptor, IVariableDescriptor>? dictionary = null;
            var count = 0;
            // The map from reference to owning descriptor is built lazily, only when the first
            // invalid reference appears. For example, if two checks report 2 and 1 references,
            // three removals happen and count ends at 3, which goes into the exception message.
            foreach (var reference in incorrectReferences.SelectMany(item => item.Result))
            {
                (dictionary ??= GetVariableDescriptorsAsDictionary(variableList))[reference].RemoveVariableReference(
                    reference);
                count++;
            }

            if (count > 0)
            {
                throw new InvalidOperationException(string.Format(Resources.String7, count));
            }
        }, cancelSource.Token);
    }

    /// <exception cref="ArgumentException">Дубликаты ссылок.</exception>
    private static Dictionary<BaseReferenceToVariableDescriptor, IVariableDescriptor>
        GetVariableDescriptorsAsDictionary(IEnumerable<IVariableDescriptor> variableDescriptors)
    {
        var result = new Dictionary<BaseReferenceToVariableDescriptor, IVariableDescriptor>();
        foreach (var item in variableDescriptors)
        {
            foreach (var reference in item.GetReferences().Where(item => item != null))
            {
                // Null references are skipped. A reference equal to one already stored under
                // another descriptor makes Add throw.
                result.Add(reference, item);
            }
        }

        return result;
    }

    /// <summary>
    /// References are grouped by runtime type so each type test runs once per group. Types
    /// equatable to IRs485DeviceInfo are matched against the master devices themselves, and types
    /// equatable to IRs485VariableInfo against the variables of every master device. Other types
    /// are not checked, and Union keeps each invalid reference once.
    /// </summary>
    private Task<IEnumerable<BaseReferenceToVariableDescriptor>?> GetReferenceFromMasterModbus(
        IEnumerable<BaseReferenceToVariableDescriptor> references, CancellationToken cancellationToken)
    {
        // Only devices in Master mode count as valid targets.
        var deviceInfos = _mainPresenter.GetDeviceOptions<IRs485DeviceInfo>()
            .Where(item => item.Mode == Rs485Mode.Master)
            .ToList();

        if (deviceInfos.Count == 0)
        {
            return Task.FromResult<IEnumerable<BaseReferenceToVariableDescriptor>?>(
                Array.Empty<BaseReferenceToVariableDescriptor>());
        }

        return Task.Factory.StartNew<IEnumerable<BaseReferenceToVariableDescriptor>?>(() =>
        {
            IEnumerable<BaseReferenceToVariableDescriptor> result = Array.Empty<BaseReferenceToVariableDescriptor>();
            foreach (var referencesByType in references.GroupBy(key => key.GetType()))
            {
                if (typeof(IEquatable<IRs485DeviceInfo>).IsAssignableFrom(referencesByType.Key))
                {
                    result = result.Union(
                        referencesByType.Where(item => !deviceInfos.Any(item.EqualsTarget)));
                    continue;
                }

                if (typeof(IEquatable<IRs485VariableInfo>).IsAssignableFrom(referencesByType.Key))
                {
                    result = result.Union(referencesByType.Where(item =>
                        !deviceInfos.SelectMany(deviceInfo => deviceInfo.GetDeviceVariables())
                            .Any(item.EqualsTarget)));
                }
            }

            return result;
        }, cancellationToken);
    }
}
