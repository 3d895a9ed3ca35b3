/*
 * Keeps every mapping parameter as a snapshot inside one MappingParameterStoreModel, which it
 * fetches from the project settings repository on each call. Reads tolerate a missing store model
 * and return null, false or an empty sequence. Store creates the model on first use and registers
 * it with the project settings repository. Lookups by real variable address first resolve the
 * variable info, so an additional variable maps to the parameter of the variable it is linked to.
 */
using Owen.ExternalInterfaces.DomainEvents;
using Owen.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public sealed class MappingParameterRepository: IMappingParameterRepository
	{
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

		public MappingParameterRepository(IProjectSettingsModelRepository deviceAdjustmentOptionsRepo)
		{
			_projectSettingsModelRepo = deviceAdjustmentOptionsRepo ?? throw new ArgumentNullException(nameof(deviceAdjustmentOptionsRepo));
		}

		/// <summary>
		/// Does nothing when no store model exists yet.
		/// </summary>
		public void RemoveByVariableUniqueId(Guid variableId)=>_projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()?.RemoveSnapshotByVariable(variableId);
		public MappingParameter? LoadByVariableUniqueId(Guid variableId)
		{
			var storeModel = _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>();
			// Takes the first snapshot whose variable id matches, so a later duplicate for the
			// same variable is never returned here.
			var snapshot = storeModel?.GetSnapshots().FirstOrDefault(item => object.Equals(item.VariableInfoUniqueId, variableId));
			return snapshot is null ? null: new MappingParameter(snapshot);
		}

		public MappingParameter? LoadByRealVariableAddress(VariableLocation variableLocation, DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepo, Owen.ProgrammableRelay.ProgramCode program)
		{
			var variableInfo = variableInfoRepo.GetByRealVariableLocation(variableLocation, program);
			if(variableInfo == null)
			{
				return null;
			}

			// An additional variable carries no parameter of its own; its lookup uses
			// LinkedVariableUId instead of its own UniqueId.
			return (variableInfo is ProgramRelayFBD.DomainLayer.ContainersVer2.Model.BaseAdditionalVariable additionalVariable)
			? LoadByVariableUniqueId(additionalVariable.LinkedVariableUId)
			: LoadByVariableUniqueId(variableInfo.UniqueId);
		}

		public IEnumerable<string> LoadParameterNames() => _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()?.GetSnapshots().Select(item => item.Name) ?? Enumerable.Empty<string>();

		public void Store(Guid variableId, MappingParameter parameter)
		{
			// An empty id is rejected before anything is created or added.
			if(variableId == Guid.Empty)
			{
				throw new InvalidOperationException();
			}

			MappingParameterStoreModel storeModel = _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>();
			MappingParameterSnapshot snapshot = parameter.CreateSnapshot(variableId);
			// The first stored parameter creates the store model holding only this snapshot; that
			// path returns before ProjectModifiedEvent is raised.
			if(storeModel is null)
			{
				storeModel = new MappingParameterStoreModel(new[] { snapshot });
				_projectSettingsModelRepo.Add(storeModel);
				return;
			}
			storeModel.AddSnapshot(snapshot);
			DomainEvents.Raise(new ProjectModifiedEvent());
		}
		public void Clear() => _projectSettingsModelRepo.RemoveMappingParameterModels();
		public bool ContainsByVariableUniqueId(Guid variableGuid)
			=> _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()?.GetSnapshots().FirstOrDefault(item => object.Equals(item.VariableInfoUniqueId, variableGuid)) != null;
		public IEnumerable<string> LoadUniqueParameterPaths()
		=> _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()?.GetSnapshots().Select(item => item.Path).Where(path => !string.IsNullOrWhiteSpace(path)).Distinct() ?? Enumerable.Empty<string>();

		public IEnumerable<MappingParameterSnapshot> LoadParametersWithEnumMappingType()
		=> _projectSettingsModelRepo.GetOnlyOneModel<MappingParameterStoreModel>()?.GetSnapshots().Where(parameter => parameter.MappingType == Owen.DeviceContainersVer2.ValueObjects.MappingTypeEnum.Enum) ?? Enumerable.Empty<MappingParameterSnapshot>();
	}
}
