/*
 * Keeps the variable manager in step with a master device's remote variable models. Adding a model
 * creates a remote network variable with an indexed default name, links the model to it by unique
 * id and publishes the name. Removing models resolves every model to its variable and checks
 * references before anything leaves the manager, so a missing or referenced variable aborts the
 * whole batch. Each removed model then has its variable-as-command reference cleared and a removal
 * event published.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFbd.Messages.Events;
using ProgramRelayFbd.Messages.Events.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
	internal sealed class SynchronizeWithVariableManagerService : ISynchronizeWithVariableManagerService
	{
		private readonly IVariableManager _variableManager;
		private readonly Guid _projectDocumentUniqueId;
		private readonly IEventAggregator _eventAggregator;

		public SynchronizeWithVariableManagerService(IVariableManager variableManager, Guid projectDocumentUniqueId, IEventAggregator eventAggregator)
		{
			_variableManager = variableManager;
			_projectDocumentUniqueId = projectDocumentUniqueId;
			_eventAggregator = eventAggregator;
		}

		public void AddNewVariable(RemoteVariableModel model)
		{
			// The name is computed from the variables already in the manager, before this one is
			// added.
			RemoteNetworkVariableInfo remoteNetworkVariableInfo = new RemoteNetworkVariableInfo(model, model.DeviceModelInfo.GetGroupName(), _projectDocumentUniqueId)
			{
				NameVariable = GetIndexedName(_variableManager)
			};
			// GetVariableInfoByModelId finds the variable later by matching this id, so removal
			// depends on it being set here.
			model.VariableId = remoteNetworkVariableInfo.UniqueId;
			_variableManager.Add(remoteNetworkVariableInfo);
			_eventAggregator.Publish(new RemoteVariableNameChangedEvent(remoteNetworkVariableInfo.NameVariable, remoteNetworkVariableInfo.UniqueId, model.UniqueId, model.DeviceModelInfo.UniqueId));
		}

		public void RemoveVariables(IEnumerable<RemoteVariableModel> models)
		{
			// Materialized once because the models are walked twice: first for lookup, then for
			// cleanup and events after removal.
			List<RemoteVariableModel> modelList = models.ToList();
			// A model whose VariableId matches no RemoteNetworkVariableInfo throws here, before
			// any variable has been removed.
			List<RemoteNetworkVariableInfo> list = (from model in modelList
													select GetVariableInfoByModelId(model)
													?? throw new InvalidOperationException()).ToList();
			// Only the first referenced variable is reported: its name and its numbered reference
			// list, joined by an HTML line break.
			RemoteNetworkVariableInfo remoteNetworkVariableInfo = list.FirstOrDefault((RemoteNetworkVariableInfo vi) => VariableWithAnyReferenceSpecification.Instance.IsSatisfied(vi));
			if (remoteNetworkVariableInfo != null)
			{
				throw new VariableHasReferencesException(string.Format(Resources.String577, remoteNetworkVariableInfo.NameVariable) + "<br/>" + remoteNetworkVariableInfo.GetNumericListReferences());
			}
			list.ForEach(delegate (RemoteNetworkVariableInfo item)
			{
				_variableManager.Remove(item);
			});
			// Cleanup and events run only after every variable in the batch has left the manager.
			foreach (RemoteVariableModel removedModel in modelList)
			{
				RemoveVariableAsCommandReferences(removedModel);
				_eventAggregator.Publish(new RemoteVariableModelRemovedEvent(removedModel.UniqueId));
			}
		}

		private RemoteNetworkVariableInfo GetVariableInfoByModelId(IRs485VariableInfo model)
		{
			// Each lookup scans the whole variable list, so removing n models costs n full scans.
			IEnumerable<BaseVariableInfo> variables = _variableManager.GetVariables(null);
			return (from item in variables.OfType<RemoteNetworkVariableInfo>()
					where object.Equals(model.VariableId, item.UniqueId)
					select item).FirstOrDefault();
		}

		private string GetIndexedName(IVariableManager variableManager)
		{
			string baseName = Resources.VariableDefaultName;
			// Only non-blank names that begin with the default base name are passed on to the
			// indexing service.
			IEnumerable<string> items = from bvi in variableManager.GetVariables(null)
										where !string.IsNullOrWhiteSpace(bvi.NameVariable) && bvi.NameVariable.StartsWith(baseName)
										select bvi.NameVariable;
			GetIndexedNameService getIndexedNameService = new GetIndexedNameService();
			return getIndexedNameService.Get(items, baseName);
		}

		private void RemoveVariableAsCommandReferences(RemoteVariableModel model)
		{
			// When VariableAsCommand resolves to no descriptor, the null-conditional call makes
			// this a no-op.
			_variableManager.GetVariableDescriptor(model.VariableAsCommand)?.RemoveExternalReference(new VariableAsCommandTarget(model));
		}
	}
}
