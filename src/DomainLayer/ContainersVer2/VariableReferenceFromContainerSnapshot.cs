/*
 * Serializable record of one container parameter bound to a device variable. It holds the
 * parameter id, container name, bound variable id, device instance id and reference action in
 * read-only fields.
 */
using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	[Serializable]
	public sealed class VariableReferenceFromContainerSnapshot
	{
		private readonly int _parameterUniqueId;
		private readonly string _containerName;
		private readonly Guid _bindingVariableUniqueId;
		private readonly ReferenceAction _referenceAction;
		private readonly Guid _bindingModelId;


		public int ParameterUniqueId => _parameterUniqueId;

		public string ContainerName => _containerName;

		public Guid BindingVariableUniqueId => _bindingVariableUniqueId;

		public ReferenceAction ReferenceAction => _referenceAction;

		public VariableReferenceFromContainerSnapshot(int parameterUniqueId, string containerName, Guid bindingVariableUniqueId, Guid deviceInstanceId, ReferenceAction referenceAction)
		{
			// The parameter id must be positive, the bound variable id non-empty and containerName
			// not null. deviceInstanceId is stored without a check, so Guid.Empty is accepted.
			if (parameterUniqueId <= 0)
			{
				throw new ArgumentException(nameof(parameterUniqueId));
			}

			if (bindingVariableUniqueId == Guid.Empty)
			{
				throw new InvalidOperationException();
			}

			this._parameterUniqueId = parameterUniqueId;
			this._containerName = containerName ?? throw new ArgumentNullException(nameof(containerName));
			this._bindingVariableUniqueId = bindingVariableUniqueId;
			this._bindingModelId = deviceInstanceId;
			this._referenceAction = referenceAction;
		}

		public Guid DeviceInstanceId => _bindingModelId;
	}
}
