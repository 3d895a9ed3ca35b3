/*
 * Rebuilds variable references to container parameters from saved snapshots. For each snapshot it
 * finds the bound variable and loads the named container's descriptor. It then creates a
 * VariableReferenceFromContainer with instance-name, path and parameter-size helpers. The
 * reference is brought up to date from the device model's stored container differences and
 * attached to the variable. Network variables cannot hold such references and stop the run with an
 * exception.
 */
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using System.Linq;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands
{
    using Owen.ExternalInterfaces;
    using System.Collections.Generic;

    public sealed class RestoreReferencesFromContainerCommand: ICommand
    {
        private readonly IList<VariableReferenceFromContainerSnapshot> _snapshots;
        private readonly IVariableManager _variableManager;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly UpdateReferenceFromContainerService _updateReferenceFromContainer;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

        public RestoreReferencesFromContainerCommand(IEnumerable<VariableReferenceFromContainerSnapshot> snapshots,
            IVariableManager variableManager,
          IProjectSettingsModelRepository projectSettingsModelRepo,
            IContainerTemplateRepository containerTemplateRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository
        )
        {
            // The snapshots are copied to a list once, so Execute works on the sequence as it was
            // at construction.
            _snapshots = snapshots.ToList();
            _variableManager = variableManager;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _updateReferenceFromContainer = new UpdateReferenceFromContainerService();
            _containerTemplateRepository = containerTemplateRepository;
            _deviceDescriptionRepository = deviceDescriptionRepository;
        }
        public void Execute()
        {
            // GetOnlyOneModel fetches the single DeviceModel from project settings; its container
            // differences feed every reference below.
            var deviceMod = _projectSettingsModelRepo.GetOnlyOneModel<DomainLayer.ContainersVer2.Model.DeviceModel>();
            // Built once and reused for every snapshot to work out the parameter's type size
            // within its container.
            var determineParameterTypeSizeService = new DetermineParameterTypeSizeService(new FindDescriptorSectionService(), new FindParameterPropertyService(new FindPropertySectionService()));

            foreach (var snapshot in _snapshots)
            {
                IVariableDescriptor bindingVariable =
                    _variableManager.GetVariableDescriptor(snapshot.BindingVariableUniqueId);

                // Throws on the first network variable met; references added for earlier snapshots
                // stay attached.
                if (bindingVariable is NetworkVariableInfo)
                {
                    throw new System.Runtime.Serialization.SerializationException(
                       string.Format(Resources.NetworkVariableCanNotHaveReferenceFromContainer, bindingVariable.NameVariable));
                }

                var containerDescriptor = _containerTemplateRepository.LoadContainerByName(snapshot.ContainerName, _deviceDescriptionRepository);
                var referenceToVariableDescriptor = new VariableReferenceFromContainer(snapshot,
                    containerDescriptor, new GenerateContainerInstanceNameService(_projectSettingsModelRepo), new GenerateContainerParameterPathService(_projectSettingsModelRepo),
                    determineParameterTypeSizeService.DetermineByParameterId(snapshot.ParameterUniqueId, containerDescriptor));

                // Only the entries of ContainerDifferences that are IContainerModel are used to
                // update the new reference.
                _updateReferenceFromContainer.UpdateFromStoreModels(referenceToVariableDescriptor, deviceMod.ContainerDifferences.OfType<IContainerModel>());

                bindingVariable.AddVariableReference(referenceToVariableDescriptor);
            }
        }
    }
}
