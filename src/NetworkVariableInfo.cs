/*
 * Adapts an RS-485 device variable model to the scheme's variable abstraction. Name, type,
 * comment, register and bit are read from and written straight through to the wrapped model, so
 * edits land in that model. An instance rebuilt from a snapshot starts with a placeholder model
 * and raises an event with the model id and a handle to the model field. GetRealVariable places
 * the register in the device's Modbus input or holding storage and fetches or creates the matching
 * program variable, choosing by how the variable is referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Domain;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.Validators;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
	[Serializable]
	public sealed class NetworkVariableInfo :
		BaseVariableInfo,
		INetworkVariableInfo,
		IVariableValueRange,
		IVariableStyleName
	{
		public string GroupName
		{
			get { return _variableModel.DeviceModelInfo.GetGroupName(); }
		}

		public IRs485VariableInfo VariableModel
		{
			get { return _variableModel; }
		}

		public override bool IsVirtual
		{
			get { return false; }
		}

		public uint AddressBit
		{
			get { return _variableModel.Bit; }
			set { _variableModel.Bit = value; }
		}

		public uint AddressRegister
		{
			get { return _variableModel.Register; }
			set { _variableModel.Register = value; }
		}

		/// <summary>
		/// Network variables always report as retained, and the setter discards whatever is
		/// assigned.
		/// </summary>
		public override bool IsRetain
		{
			get { return true; }
			set { }
		}

		public override string Comment
		{
			get { return _variableModel.Comment; }
			set
			{
				// Equal comments return early, so OnCommentChanged fires only on a real change;
				// the comparison uses the current culture.
				if (string.Equals(_variableModel.Comment, value, StringComparison.CurrentCulture)) return;
				_variableModel.Comment = value;
				OnCommentChanged();
			}
		}

		private readonly IRs485VariableInfo _variableModel;

		public NetworkVariableInfo(
			IRs485VariableInfo variableModel, Guid ownerDocumentUniqueId)
			: base(Guid.NewGuid())
		{
			_variableModel = variableModel;
			// The default value takes the model's type from the start so it matches the register's
			// data type.
			_defaultValue.ConvertToNewType(_variableModel.Type);
			_ownerUniqueId = ownerDocumentUniqueId;
		}

		public NetworkVariableInfo(NetworkVariableSnapshot snapshot)
			: base(snapshot.VariableSnapshot)
		{
			if (!Equals(Guid.Empty, snapshot.VariableModelUId))//Если переменная из устройства (есть ссылка)
			{
				// Until the event is handled the field holds the shared
				// NotResolvedRs485VariableInfo.Instance; the event carries the id, a handle naming
				// the readonly _variableModel field and this instance. With an empty id no event
				// is raised and the field stays null.
				_variableModel = NotResolvedRs485VariableInfo.Instance;

				DomainEvents.Raise(new ReferenceToRs485VariableDiscoveredEvent(
					snapshot.VariableModelUId, ExtensionMethods.GetFieldHandle(typeof(NetworkVariableInfo), "_variableModel"), this));
			}

			_defaultValue.ConvertToNewType(snapshot.DataType);
		}

		public NetworkVariableSnapshot CreateSnapshot()
		{
			return new NetworkVariableSnapshot(
				CreateVariableSnapshot(),
				_variableModel.VariableId,
				_variableModel.Type);
		}

		public NetworkVariableValuePointer GetValuePointer()
		{
			return new NetworkVariableValuePointer(
				(int) _variableModel.Register,
				(int) _variableModel.Bit,
				_variableModel.GetRegisterCount());
		}

		protected override VariableType GetVariableType()
		{
			return _variableModel.Type;
		}

		/// <summary>
		/// Renames and retypes produce no event object here, since both factories return null.
		/// </summary>
		protected override VariableNameChangedEvent CreateNameChangedEvent()
		{
			return null;
		}

		protected override VariableTypeChangedEvent CreateTypeChangedEvent(VariableType newValue)
		{
			return null;
		}

		protected override void SetVariableType(VariableType variableType)
		{
			_variableModel.Type = variableType;
		}

		protected override void UpdateDefaultValueByVariableType(VariableType variableType)
		{
			DefaultValue.ConvertToNewType(
				variableType,
				type =>
				{
					if (type == VariableType.Dword)
					{
						// A Dword spread over two registers gets 0xFFFFFFFF from this callback,
						// any other register count gets 0xFFFF, and every other type gets null.
						return (uint) (_variableModel.GetRegisterCount() == 2 ? 0xFFFFFFFF : 0xFFFF);
					}
					return null;
				});
		}

		protected override void SetNameVariable(string value)
		{
			_variableModel.Name = value;
		}

		protected override string GetNameVariable()
		{
			return _variableModel.Name;
		}

		public override BaseVariableInfo CloneWithNewId()
		{
			// The new info wraps a clone of the model, then the model's VariableId is set to the
			// new UniqueId so the two refer to each other; the default value is replaced by a
			// clone.
			var variableInfo = new NetworkVariableInfo(_variableModel.Clone(), _ownerUniqueId);
			variableInfo.VariableModel.VariableId = variableInfo.UniqueId;
			variableInfo.DefaultValue = (ValuePropertyEx) DefaultValue.Clone();
			return variableInfo;
		}

		public override BaseVariable GetRealVariable(ProgramCode program)
		{
			var storageDescriptions = program.Generator.DeviceDescription.Architecture.StorageDescriptions;
			var determineVariableTypeService = new DetermineVariableTypeService();
			var variableType = determineVariableTypeService.DetermineByNetworkVariable(this);

			var input = (int) _variableModel.Register;
			// outputIndex receives the offset within the Modbus input storage and inputIndex the
			// offset within the Modbus holding storage.
			var containInput = ContainsRegister(input,
				storageDescriptions.FirstOrDefault(item => item.StorageType == StorageType.ModbusInput), out var outputIndex);
			var containOutput = ContainsRegister(input,
				storageDescriptions.FirstOrDefault(item => item.StorageType == StorageType.ModbusHolding), out var inputIndex);

			// A register inside both storages is settled by its references: with none, no variable
			// is produced; if all are internal writes, the holding variable is used; otherwise the
			// input variable, created with the default value.
			if (containInput && containOutput)
			{
				var references = GetReferences().ToList();
				if (references.Count == 0) return null;

				if (!HasInternalReferencesWriteOnly(references))
				{
					var networkVariable = program.GetInputNetworkVariable(outputIndex);
					if (networkVariable == null)
					{
						return program.CreateInputNetworkVariable(outputIndex, variableType, _defaultValue.Value);
					}
					return networkVariable;
				}
				else
				{
					return program.GetOutputNetworkVariable(inputIndex) ??
					       program.CreateOutputNetworkVariable(inputIndex, variableType, null);
				}
			}

			if (containInput)
			{
				return program.GetInputNetworkVariable(outputIndex) ??
				       program.CreateInputNetworkVariable(outputIndex, variableType, null);
			}

			if (containOutput)
			{
				return program.GetOutputNetworkVariable(inputIndex) ??
				       program.CreateOutputNetworkVariable(inputIndex, variableType, null);
			}

			// A register in neither storage is an error.
			throw new ProgrammableRelayException(Resources.NetworkVariableRegisterIsWrong);
		}

		/// <summary>
		/// Dword maximum follows the register count: two registers give uint.MaxValue (4294967295),
		/// otherwise ushort.MaxValue (65535). Float gives float.MaxValue, and other types throw
		/// NotSupportedException.
		/// </summary>
		public TResult GetMaximumValue<TResult>()
		{
			switch (_variableModel.Type)
			{
				case VariableType.Dword:
					return (TResult) Convert.ChangeType(
						_variableModel.GetRegisterCount() == 2 ? uint.MaxValue : ushort.MaxValue, typeof(TResult));
				case VariableType.Float:
					return (TResult) Convert.ChangeType(float.MaxValue, typeof(TResult));
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Only the first entry of modbusValues is consulted, and int.Parse throws if its
		/// AddressRegister is not an integer. The offset is twice the distance from the first
		/// register, e.g. first 512 and register 515 give 6, and is set even when validation then
		/// fails; a null or empty storage gives -1.
		/// </summary>
		private bool ContainsRegister(int register, StorageDescription storage, out int offset)
		{
			if ((storage == null) || (storage.modbusValues.Count == 0))
			{
				offset = -1;
				return false;
			}

			var addressOutside = storage.modbusValues[0];
			var firstRegister = int.Parse(addressOutside.AddressRegister);
			offset = (register - firstRegister) * 2;
			return new ModbusRegisterRangeValidator(firstRegister, addressOutside.Count)
				.IsValid(register, _variableModel, new Rs485Request(Rs485ValidatingParameter.Address));
		}

		public string GetVariableStyle()
		{
			return "WHITE";
		}

		public override string ToString()
		{
			return string.Format(Resources.String549, _variableModel.Name, _variableModel.Register);
		}

		private static bool HasInternalReferencesWriteOnly(IEnumerable<BaseReferenceToVariableDescriptor> references)
		{
			var total = references.ToList();
			var internalReferences = total
				.Where(item => item.IsInternal())
				.ToList();
			// True only when there are no external references, at least one internal one, and
			// every internal one is a Write.
			if (!total.Any(item => item.IsExternal()) && internalReferences.Count > 0)
				return internalReferences.All(item => item.ReferenceAction == ReferenceAction.Write);

			return false;
		}

		private static bool HasExternalWritingReference(IEnumerable<BaseReferenceToVariableDescriptor> references)
		{
			// True when any external reference writes or reads and writes.
			return references.Any(item => item.IsExternal() &&
			                              (item.ReferenceAction == ReferenceAction.Write ||
			                               item.ReferenceAction == ReferenceAction.ReadWrite));
		}
	}
}
