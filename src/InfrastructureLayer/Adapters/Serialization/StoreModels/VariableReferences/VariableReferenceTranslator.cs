/*
 * Converts between external variable reference store models and domain reference descriptors for
 * both kinds it supports: references from a container and references from a Modbus master.
 * Loading, through From, needs the project settings repository to name container instances and
 * build parameter paths, and the remote variable repository to resolve Modbus master variables.
 * Saving, through To, needs no state and is static. Any other subtype throws NotSupportedException
 * naming the type.
 */
using System;
using ProgramRelayFBD.DomainLayer;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.VariableReferences
{
    internal sealed class VariableReferenceTranslator
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IRemoteVariableModelRepository _remoteVariableModelRepo;

        public VariableReferenceTranslator(
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IRemoteVariableModelRepository remoteVariableModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _remoteVariableModelRepo = remoteVariableModelRepo;
        }

        /// <summary>
        /// New naming and path services are made on every call and share the same settings
        /// repository, so they see its current contents when the reference is resolved.
        /// </summary>
        public BaseReferenceToVariableDescriptor From(BaseExternalVariableReferenceStoreModel storeModel)
        {
            return storeModel switch
            {
                VariableReferenceFromContainerStoreModel item => VariableReferenceFromContainer.FromSnapshot(
                    snapshot: item.CreateVariableReferenceFromContainerSnapshot(),
                    instanceNameService: new GenerateContainerInstanceNameService(_projectSettingsModelRepo),
                    containerVariablePathService: new GenerateContainerParameterPathService(_projectSettingsModelRepo)
                ),
                VariableReferenceFromMasterModbusStoreModel item => VariableReferenceFromMasterModbus.FromSnapshot(
                    snapshot: item.CreateReferenceFromMasterModbusSnapshot(),
                    remoteVariableModelRepository: _remoteVariableModelRepo
                ),
                _ => throw new NotSupportedException(storeModel.GetType().FullName)
            };
        }

        /// <summary>
        /// Container references are saved through CreateSnapshotVer2, while Modbus master
        /// references are saved through CreateSnapshot cast to the Modbus snapshot type; the cast
        /// throws InvalidCastException if CreateSnapshot returns any other snapshot type.
        /// </summary>
        public static BaseExternalVariableReferenceStoreModel To(BaseReferenceToVariableDescriptor reference)
        {
            return reference switch
            {
                VariableReferenceFromContainer item => VariableReferenceFromContainerStoreModel.From(item.CreateSnapshotVer2()),
                VariableReferenceFromMasterModbus item => VariableReferenceFromMasterModbusStoreModel.From((VariableReferenceFromMasterModbusSnapshot)item.CreateSnapshot()),
                _ => throw new NotSupportedException(reference.GetType().FullName)
            };
        }
    }
}
