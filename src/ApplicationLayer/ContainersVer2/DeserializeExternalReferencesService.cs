/*
 * Restores variable references from deserialized snapshots. Snapshots are grouped by runtime type
 * and dispatched on the simple type name. Container references are queued as one command per group
 * on the serialization presenter, while master Modbus references are attached at once to
 * descriptors found in the variable manager. Any other snapshot type throws NotSupportedException.
 */
using System;
using System.Linq;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class DeserializeExternalReferencesService
    {
        private readonly ISerializationPresenter _serializationPresenter;
        private readonly DomainLayer.IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;

        internal DeserializeExternalReferencesService(
            ISerializationPresenter serializationPresenter,
            DomainLayer.IProjectSettingsModelRepository projectSettingsModelRepository,
            IContainerTemplateRepository containerTemplateRepository)
        {
            _serializationPresenter = serializationPresenter ?? throw new ArgumentNullException(nameof(serializationPresenter));
            _projectSettingsModelRepo = projectSettingsModelRepository;
            _containerTemplateRepository = containerTemplateRepository;
        }

        public void DeserializeBySnapshots(
            object[] snapshots,
            IVariableManager variableManager,
            IRemoteVariableModelRepository remoteVariableModelRepo,
            DomainLayer.ContainersVer2.IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            // Only these two arguments are checked; the device description repository is passed on
            // unchecked.
            if (variableManager == null)
            {
                throw new ArgumentNullException(nameof(variableManager));
            }

            if (remoteVariableModelRepo == null)
            {
                throw new ArgumentNullException(nameof(remoteVariableModelRepo));
            }

            // Groups are visited in the order their type first appears in the array, so an
            // unsupported type throws only after earlier groups were handled.
            foreach (var group in snapshots.GroupBy(item => item.GetType()))
            {
                var typeName = group.Key.Name;

                switch (typeName)
                {
                    case "VariableReferenceFromContainerSnapshot":
                        // Container references are not restored here: the command, with the
                        // repositories it needs, is only queued through AddDeserializationCommand.
                        _serializationPresenter.AddDeserializationCommand(
                            new RestoreReferencesFromContainerCommand(group.Cast<VariableReferenceFromContainerSnapshot>(), variableManager,
                            _projectSettingsModelRepo, _containerTemplateRepository, deviceDescriptionRepository));
                        break;
                    case "VariableReferenceFromMasterModbusSnapshot":
                        {
                            foreach (VariableReferenceFromMasterModbusSnapshot item in group.Cast<VariableReferenceFromMasterModbusSnapshot>())
                            {
                                // Each master reference needs its binding variable in the manager;
                                // a missing one throws InvalidOperationException and stops the
                                // remaining items.
                                var masterVariable = variableManager.GetVariableDescriptor(item.BindingVariableUId) ?? throw new InvalidOperationException();

                                masterVariable.AddVariableReference(VariableReferenceFromMasterModbus.FromSnapshot(item, remoteVariableModelRepo));
                            }

                            break;
                        }
                    default:
                        throw new NotSupportedException();
                }
            }
        }
    }
}
