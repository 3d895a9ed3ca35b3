/*
 * Builds the lists of checks a pasted variable must pass, one for an ordinary device document and
 * one for a macro. Each validator pairs a predicate with a message. Validate runs the predicate
 * and logs the message when it fails. Both lists start from a common set: no new empty variables,
 * plus float and retain bans when the device lacks them. Rules for network and service variables
 * specific to the target are then added.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
	using Properties = ProgramRelayFBD.Properties.Resources;

	internal sealed class CanSupportVariableValidator
	{
		private readonly Func<BaseVariableInfo, bool> _validationAction;
		private readonly string _errorMessage;

		public CanSupportVariableValidator(Func<BaseVariableInfo, bool> validationAction, string errorMessage)
		{
			_validationAction = validationAction ?? throw new ArgumentNullException(nameof(validationAction));
			_errorMessage = errorMessage ?? throw new ArgumentNullException(nameof(errorMessage));
		}

		public bool Validate(BaseVariableInfo variable, ICollection<string> log)
		{
			var validationResult = _validationAction.Invoke(variable);

			// The empty-message validator for EmptyVariableInfo still rejects but writes no log
			// line; a message of only whitespace is treated the same way.
			if (!validationResult && !string.IsNullOrWhiteSpace(_errorMessage))
				log.Add(_errorMessage);

			return validationResult;
		}

		public static IEnumerable<CanSupportVariableValidator> GetVariableValidatorsForDocument(DeviceDescription description, INetworkDevicesInfo networkDevices)
		{
			// A description whose Dev is macro, in any letter case, is refused here;
			// GetVariableValidatorsForMacro makes the opposite check, so each description fits
			// exactly one factory.
			if (string.Equals(description.Dev, "macro", StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException();
			
			var result = GetCommonVariableValidators(description);
			result.Add(new CanSupportVariableValidator(
				PasteValidationFunctions.DisallowRemoteNetworkVariables,
				Properties.PasteErrorCannotCreateNewMasterVariables));
			// A network variable passes only when the target has an RS-485 device on the same slot
			// whose mode is not None; the message placeholder is filled with the literal
			// DeviceSettings.
			result.Add(new CanSupportVariableValidator(
				info => PasteValidationFunctions.DisallowNetworkVariablesOnDifferentSlot(info, networkDevices),
				string.Format(Properties.PasteErrorSameSlotSlaveRequired, "DeviceSettings")));
			result.Add(new CanSupportVariableValidator(
				info => PasteValidationFunctions.DisallowServiceVariablesIfNotSupportedInNewDocument(info, description),
				string.Format(Properties.PasteServiceVariablesNotSupported, "DeviceSettings")));
			return result;
		}
		
		public static IEnumerable<CanSupportVariableValidator> GetVariableValidatorsForMacro(DeviceDescription description)
		{
			if (!string.Equals(description.Dev, "macro", StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException();

			var result = GetCommonVariableValidators(description);
			// In a macro every network variable, remote network variable and service variable is
			// rejected; the first two checks log the same message.
			result.Add(new CanSupportVariableValidator(
				PasteValidationFunctions.DisallowNetworkVariables,
				Properties.PasteNetworkVariablesNotSupportedInMacro));
			result.Add(new CanSupportVariableValidator(
				PasteValidationFunctions.DisallowRemoteNetworkVariables,
				Properties.PasteNetworkVariablesNotSupportedInMacro));
			result.Add(new CanSupportVariableValidator(
				PasteValidationFunctions.DisallowServiceVariables,
				Properties.PasteServiceVariablesNotSupported));
			return result;
		}

		private static List<CanSupportVariableValidator> GetCommonVariableValidators(DeviceDescription description)
		{
			var result = new List<CanSupportVariableValidator>
			{
				new CanSupportVariableValidator(PasteValidationFunctions.DissalowNewEmpty, string.Empty)
			};

			if (!description.CanFloat)
				result.Add(new CanSupportVariableValidator(PasteValidationFunctions.DisallowFloat, Properties.PasteFloatNotSupported));

			// Retain is banned when the device has no architecture or none of its storage
			// descriptions is of Retain type; an empty storage list also bans it, as All is true
			// on an empty sequence.
			if (description.Architecture == null || description.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Retain))
				result.Add(new CanSupportVariableValidator(PasteValidationFunctions.DisallowRetain, Properties.PasteRetainNotSupported));

			return result;
		}
	}
}
