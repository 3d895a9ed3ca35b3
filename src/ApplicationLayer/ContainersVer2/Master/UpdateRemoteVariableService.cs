/*
 * Applies editor changes to remote Modbus variable models, each loaded from the repository by
 * variable and device id. A missing model always throws InvalidOperationException. Simple fields
 * such as name, comment, period and by-changing are written directly. Changes to type, register,
 * register count, bit or function follow one pattern: save the old values, write the new ones onto
 * the model, validate through the shared validator, and restore the saved values before throwing
 * if a check fails. The final check covers every model the repository returns for the device, so
 * an edit is rejected when any of them fails address validation.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.Validators;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    internal sealed class UpdateRemoteVariableService : IUpdateRemoteVariableService
	{
		private readonly IRemoteVariableModelRepository _variableModelRepository;
		private readonly IVariableManager _variableManager;
		/// <summary>
		/// One validator answers several questions, selected by the Rs485Request parameter:
		/// supported read functions, supported write functions, address count and address.
		/// </summary>
		private readonly BaseValidator<IRs485VariableInfo> _variableValidator;
		private readonly IAdapterToMasterContext _adapterToMasterContext;

		public UpdateRemoteVariableService(IRemoteVariableModelRepository variableModelRepository, IVariableManager variableManager, BaseValidator<IRs485VariableInfo> variableValidator, IAdapterToMasterContext outputAdapter)
		{
			_variableModelRepository = (variableModelRepository ?? throw new ArgumentNullException("variableModelRepository"));
			_variableManager = (variableManager ?? throw new ArgumentNullException("variableManager"));
			_variableValidator = (variableValidator ?? throw new ArgumentNullException("variableValidator"));
			_adapterToMasterContext = outputAdapter;
		}

		public void UpdateType(VariableType variableType, uint register, int registerCount, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel model = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			// A type that is already set returns at once, so the register, bit and function
			// arguments are ignored in that case.
			if (model.Type == variableType)
			{
				return;
			}
			RemoteNetworkVariableInfo remoteNetworkVariableInfo = _variableManager.GetVariableDescriptor(model.VariableId) as RemoteNetworkVariableInfo ?? throw new InvalidOperationException();
			// A type change is refused only when the variable has document references and reports
			// that it cannot take the new type. A variable with no document references can change
			// type freely.
			if (remoteNetworkVariableInfo.GetReferences().OfType<VariableReferenceFromDocument>().Any() && !remoteNetworkVariableInfo.CanChangeVariableType(variableType))
			{
				throw new VariableHasReferencesException(Owen.ExternalInterfaces.Properties.Resources.ShouldRemoveAllReferences);
			}
			// These saved values are what gets restored if the device-wide address check fails.
			VariableType type = model.Type;
			uint register2 = model.Register;
			int registerCount2 = model.RegisterCount;
			uint bit2 = model.Bit;
			Rs485ReadFunction readFunction = model.ReadFunction;
			Rs485WriteFunction writeFunction = model.WriteFunction;
			// The new type is written to the variable info; the preferred-function fallbacks below
			// read model.Type.
			remoteNetworkVariableInfo.TypeVariable = variableType;
			model.Register = register;
			model.RegisterCount = registerCount;
			model.Bit = bit;
			model.ReadFunction = RemoteVariableData.GetRs485ReadFunction(function);
			// An unsupported read function is not an error here; it is replaced by the preferred
			// one, for example ReadCoils for a Coil.
			if (!ValidateReadFunction(model.ReadFunction, model))
			{
				model.ReadFunction = GetPreferReadFunction(model.Type);
			}
			model.WriteFunction = RemoteVariableData.GetRs485WriteFunction(function);
			if (!ValidateWriteFunction(model.WriteFunction, model))
			{
				// For example, Signed32Bit with RegisterCount 2 gives WriteMultipleRegisters.
				// Signed32Bit with any other count than 1 or 2 falls through to
				// NotSupportedException.
				model.WriteFunction = GetPreferWriteFunction(model.Type, model.RegisterCount);
			}
			if (!CheckVariablesAddress(deviceUniqueId, out var intersectedVariables))
			{
				model.Type = type;
				model.Register = register2;
				model.RegisterCount = registerCount2;
				model.Bit = bit2;
				model.ReadFunction = readFunction;
				model.WriteFunction = writeFunction;
				// The projection through FromModel is deferred, so it runs here, after the
				// restore. Materializing it keeps the message and the id array built from the same
				// items.
				intersectedVariables = intersectedVariables.ToList();
				string resultError = GenerateErrorMessage(model, intersectedVariables);
				throw new VariableAddressesIntersectedException(resultError, (from rvd in intersectedVariables
																			  select rvd.VariableUniqueId).ToArray());
			}
		}

		/// <summary>
		/// UpdateRegister, UpdateFunction, UpdateBit and UpdateRegisterCount differ only in
		/// parameter order and all forward the full parameter set to
		/// UpdateRelatedRequestParameters.
		/// </summary>
		public void UpdateRegister(VariableType variableType, uint register, int registerCount, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel model = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, model, deviceUniqueId);
		}

		public void UpdateFunction(VariableType variableType, RemoteVariableData.ModbusFunction function, uint register, int registerCount, uint bit, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel model = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, model, deviceUniqueId);
		}

		public void UpdateBit(VariableType variableType, uint bit, uint register, int registerCount, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel model = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, model, deviceUniqueId);
		}

		public void UpdateName(string name, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel remoteVariableModel = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			// Name is assigned only when it differs under a current-culture comparison.
			if (!string.Equals(remoteVariableModel.Name, name, StringComparison.CurrentCulture))
			{
				remoteVariableModel.Name = name;
			}
		}

		public void UpdateComment(string comment, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel remoteVariableModel = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			remoteVariableModel.Comment = comment;
		}

		public void UpdatePeriod(int period, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel remoteVariableModel = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			remoteVariableModel.Period = period;
		}

		public void UpdateByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel remoteVariableModel = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			remoteVariableModel.ByChanging = byChanging;
		}

		public void UpdateRegisterCount(VariableType variableType, int registerCount, uint register, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel model = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			UpdateRelatedRequestParameters(variableType, register, registerCount, bit, function, model, deviceUniqueId);
		}

		public void UpdateVariableAsCommand(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId)
		{
			RemoteVariableModel model = _variableModelRepository.Load(variableUniqueId, deviceUniqueId) ?? throw new InvalidOperationException();
			// The command id is set before the references move: the old descriptor drops its
			// external reference for this model and the new one gains a reference. An id that
			// resolves to no descriptor is skipped, which covers moving from or to no command.
			model.VariableAsCommand = newValue;
			_variableManager.GetVariableDescriptor(oldValue)?.RemoveExternalReference(new VariableAsCommandTarget(model));
			_variableManager.GetVariableDescriptor(newValue)?.AddVariableReference(new VariableReferenceFromMasterModbus(new VariableAsCommandTarget(model), newValue, ReferenceAction.AddReference));
		}

		private bool ValidateReadFunction(Rs485ReadFunction function, RemoteVariableModel model)
		{
			return _variableValidator.IsValid(function, model, new Rs485Request(Rs485ValidatingParameter.SupportedReadFunctions));
		}

		private bool ValidateWriteFunction(Rs485WriteFunction writeFunction, RemoteVariableModel model)
		{
			return _variableValidator.IsValid(writeFunction, model, new Rs485Request(Rs485ValidatingParameter.SupportedWriteFunctions));
		}

		/// <summary>
		/// Only Coil, Signed32Bit and Unsigned32Bit have a preferred function; any other type
		/// throws NotSupportedException.
		/// </summary>
		private static Rs485ReadFunction GetPreferReadFunction(VariableType variableType)
		{
			return variableType switch
			{
				VariableType.Coil => Rs485ReadFunction.ReadCoils,
				VariableType.Signed32Bit => Rs485ReadFunction.ReadHoldingRegisters,
				VariableType.Unsigned32Bit => Rs485ReadFunction.ReadHoldingRegisters,
				_ => throw new NotSupportedException(),
			};
		}

		private static Rs485WriteFunction GetPreferWriteFunction(VariableType variableType, int registerCount)
		{
			return variableType switch
			{
				VariableType.Coil => Rs485WriteFunction.WriteCoil,
				VariableType.Signed32Bit when registerCount == 1 => Rs485WriteFunction.WriteSingleRegister,
				VariableType.Signed32Bit when registerCount == 2 => Rs485WriteFunction.WriteMultipleRegisters,
				VariableType.Unsigned32Bit => Rs485WriteFunction.WriteMultipleRegisters,
				_ => throw new NotSupportedException(),
			};
		}

		/// <summary>
		/// Returns true when no model of the device fails either the address-count or the address
		/// validation, both of which are given the model's Register. The failing models come out as
		/// a lazy RemoteVariableData sequence.
		/// </summary>
		private bool CheckVariablesAddress(Guid deviceUniqueId, out IEnumerable<RemoteVariableData> intersectedVariables)
		{
			Rs485Request request = new Rs485Request(Rs485ValidatingParameter.VariableAddressCount);
			Rs485Request request2 = new Rs485Request(Rs485ValidatingParameter.VariableAddress);
			List<RemoteVariableModel> list = (from item in _variableModelRepository.LoadAll(deviceUniqueId)
											  where !_variableValidator.IsValid(item.Register, item, request) || !_variableValidator.IsValid(item.Register, item, request2)
											  select item).ToList();
			intersectedVariables = from item in list
								   select RemoteVariableData.FromModel(item);
			return list.Count <= 0;
		}

		private void UpdateRelatedRequestParameters(VariableType variableType, uint register, int registerCount, uint bit, RemoteVariableData.ModbusFunction function, RemoteVariableModel model, Guid deviceGuid)
		{
			// The early return compares only the request parameters, not variableType, so a change
			// of type alone is not applied here.
			if (model.Register == register && model.RegisterCount == registerCount && model.Bit == bit && model.ReadFunction == RemoteVariableData.GetRs485ReadFunction(function) && model.WriteFunction == RemoteVariableData.GetRs485WriteFunction(function))
			{
				return;
			}
			uint register2 = model.Register;
			int registerCount2 = model.RegisterCount;
			uint bit2 = model.Bit;
			Rs485ReadFunction readFunction = model.ReadFunction;
			Rs485WriteFunction writeFunction = model.WriteFunction;
			VariableType type = model.Type;
			// The new values go onto the model first because the validator checks functions
			// against the model as it will be.
			model.Type = variableType;
			model.Register = register;
			model.RegisterCount = registerCount;
			model.Bit = bit;
			Rs485ReadFunction rs485ReadFunction = RemoteVariableData.GetRs485ReadFunction(function);
			// The read function is validated only when it actually changes.
			if (model.ReadFunction != rs485ReadFunction)
			{
				Rs485Request validatingRequest = new Rs485Request(Rs485ValidatingParameter.SupportedReadFunctions);
				// An unsupported function throws at once, after the previous request parameters
				// are restored.
				if (!_variableValidator.IsValid(rs485ReadFunction, model, validatingRequest))
				{
					model.Type = type;
					model.Register = register2;
					model.RegisterCount = registerCount2;
					model.Bit = bit2;
					throw new InvalidOperationException(Resources.ModbusFunctionNotSupported);
				}
				// From here on, a later failure must also restore the read function.
				model.ReadFunction = rs485ReadFunction;
			}
			Rs485WriteFunction rs485WriteFunction = RemoteVariableData.GetRs485WriteFunction(function);
			if (model.WriteFunction != rs485WriteFunction)
			{
				Rs485Request validatingRequest2 = new Rs485Request(Rs485ValidatingParameter.SupportedWriteFunctions);
				// This failure path restores the read function too, because it may already have
				// been replaced.
				if (!_variableValidator.IsValid(rs485WriteFunction, model, validatingRequest2))
				{
					model.Type = type;
					model.Register = register2;
					model.RegisterCount = registerCount2;
					model.Bit = bit2;
					model.ReadFunction = readFunction;
					throw new InvalidOperationException(Resources.ModbusFunctionNotSupported);
				}
				model.WriteFunction = rs485WriteFunction;
			}
			// This runs last so the device-wide address check sees the model with all of its new
			// values.
			if (!CheckVariablesAddress(deviceGuid, out IEnumerable<RemoteVariableData> intersectedVariables))
			{
				model.Type = type;
				model.Register = register2;
				model.RegisterCount = registerCount2;
				model.Bit = bit2;
				model.ReadFunction = readFunction;
				model.WriteFunction = writeFunction;
				intersectedVariables = intersectedVariables.ToList();
				string resultError = GenerateErrorMessage(model, intersectedVariables);
				throw new VariableAddressesIntersectedException(resultError, (from rvd in intersectedVariables
																			  select rvd.VariableUniqueId).ToArray());
			}
		}

		private static string GenerateErrorMessage(IRs485VariableInfo model, IEnumerable<RemoteVariableData> intersectedVariables)
		{
			// Names the first flagged variable whose name differs from the edited model's. If
			// every flagged variable has that same name, First throws InvalidOperationException.
			return string.Format(Resources.AddressBitAndFuncBusyChangeRegisterOrFunc, (from rvd in intersectedVariables
																						where !string.Equals(rvd.Name, model.Name, StringComparison.CurrentCulture)
																						select rvd).First().Name);
		}
	}
}
