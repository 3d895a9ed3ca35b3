/*
 * Builds the caption text of a variable's tooltip as lines of bold-label markup, each ended by
 * <br/>. CreateByVariable picks a private builder by the variable's runtime type. The two network
 * builders share GetSlotNumberInfo, which adds a slot prefix to the interface line only for
 * containers versions below 2. The factory keeps no state, so one instance can serve every tooltip
 * request.
 */
using System;
using System.Text;
using Nevron.UI;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel
{
	internal sealed class TooltipFactory
	{
		/// <summary>
		/// Throws on null. The returned tooltip carries only caption text, and containersVersion
		/// matters only to the two network layouts.
		/// </summary>
		public NTooltipInfo CreateByVariable(BaseVariableInfo variableInfo, int containersVersion)
		{
			if (variableInfo == null)
			{
				throw new ArgumentNullException(nameof(variableInfo));
			}

			var ret = new NTooltipInfo();

			// Arms are tried top to bottom and the first match wins; a BaseVariableInfo of any
			// type not listed yields an empty caption rather than an error.
			ret.CaptionText =
				variableInfo switch
				{
					ServiceVariableInfo serviceVariableInfo => GetServiceVariableDescriptor(serviceVariableInfo),
					NetworkVariableInfo networkVariableInfo => GetNetworkVariableDescriptor(networkVariableInfo, containersVersion),
					RemoteNetworkVariableInfo remoteNetworkVariableInfo => GetRemoteNetworkVariableDescriptor(remoteNetworkVariableInfo, containersVersion),
					VariableInfo variableInfo2 => GetVariableDescriptor(variableInfo2),
					_ => string.Empty
				};
			return ret;
		}

		private static string GetVariableDescriptor(BaseVariableInfo variableInfo)
		{
			var sb = new StringBuilder();

			// The retain and used-in-project flags are turned into display strings by this
			// converter; the other values are written as they are.
			var booleanTypeConverter = new BooleanTypeConverter();

			sb.AppendLine($"<b>{Resources.String538}:</b> {variableInfo.NameVariable}<br/>");
			sb.AppendLine($"<b>{Resources.String195}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");
			sb.AppendLine($"<b>{Resources.String346}:</b> {booleanTypeConverter.ConvertTo(variableInfo.IsRetain, typeof(string))}<br/>");
			sb.AppendLine($"<b>{Resources.String260}:</b> {variableInfo.DefaultValue}<br/>");
			sb.AppendLine($"<b>{Resources.String544}:</b> {booleanTypeConverter.ConvertTo(variableInfo.IsUsedInProject, typeof(string))}<br/>");
			sb.AppendLine($"<b>{Resources.String46}:</b> {variableInfo.Comment}<br/>");
			return sb.ToString();
		}

		private static string GetServiceVariableDescriptor(ServiceVariableInfo variableInfo)
		{
			var sb = new StringBuilder();

			sb.AppendLine($"<b>{Resources.ServiceVariable}:</b> {variableInfo.NameVariable}<br/>");
			sb.AppendLine($"<b>{Resources.String195}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");

			return sb.ToString();
		}

		private static string GetNetworkVariableDescriptor(NetworkVariableInfo variableInfo, int containersVersion)
		{
			var raInfo = variableInfo.VariableModel.DeviceModelInfo;

			var sb = new StringBuilder();

			sb.AppendLine($"<b>{Resources.NetworkVariable}:</b> {variableInfo.NameVariable}<br/>");
			// The device's slot number feeds GetSlotNumberInfo; with a containers version of 2 or
			// more that part is empty, and the line runs from "RS - 485, " straight into the Slave
			// text.
			sb.AppendLine($"<b>{Resources.Interface}:</b> RS - 485, {GetSlotNumberInfo(containersVersion, raInfo.GetSlotNumber())}{Resources.Slave}<br/>");
			sb.AppendLine($"<b>{Resources.String195}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");
			sb.AppendLine($"<b>{Resources.String567}:</b> {variableInfo.AddressRegister}<br/>");
			// The bit line appears only for Boolean variables; other types show just the register.
			if (variableInfo.TypeVariable == Owen.ProgrammableRelay.VariableType.Boolean)
			{
				sb.AppendLine($"<b>{Resources.String568}:</b> {variableInfo.AddressBit}<br/>");
			}
			sb.AppendLine($"<b>{Resources.String46}:</b> {variableInfo.VariableModel.Comment}<br/>");
			return sb.ToString();
		}

		private static string GetRemoteNetworkVariableDescriptor(RemoteNetworkVariableInfo variableInfo, int  containersVersion)
		{
			var networkVariable = variableInfo.VariableModel;
			var remoteDevice = networkVariable.DeviceModelInfo;
			var sb = new StringBuilder();

			sb.AppendLine($"<b>{Resources.NetworkVariable}:</b> {variableInfo.NameVariable}<br/>");
			sb.AppendLine($"<b>{Resources.Interface}:</b> RS - 485, {GetSlotNumberInfo(containersVersion, remoteDevice.GetSlotNumber())}{Resources.Master}<br/>");
			sb.AppendLine($"<b>{Resources.DeviceName}:</b> {remoteDevice.Name}, {remoteDevice.Address}<br/>");
			sb.AppendLine($"<b>{Resources.String195}:</b> {variableInfo.TypeVariable.ToDisplayName()}<br/>");
			sb.AppendLine($"<b>{Resources.ReadFunction}:</b> {networkVariable.ReadFunction}<br/>");
			sb.AppendLine($"<b>{Resources.WriteFunction}:</b> {networkVariable.WriteFunction}<br/>");
			sb.AppendLine($"<b>{Resources.String567}:</b> {networkVariable.Register}<br/>");
			// Here the Boolean test uses the RS-485 type of the network model, not TypeVariable as
			// in the slave layout.
			if (networkVariable.Type == Owen.ExternalInterfaces.Interfaces.Rs485VariableType.Boolean)
			{
				sb.AppendLine($"<b>{Resources.String568}:</b> {networkVariable.Bit}<br/>");
			}
			sb.AppendLine($"<b>{Resources.String46}:</b> {networkVariable.Comment}<br/>");
			return sb.ToString();
		}

		/// <summary>
		/// Turns a zero-based slot index into the one-based number shown to the user. For
		/// containersVersion 1 and slotIndex 0, SlotWithNumber is formatted with 1 and followed by
		/// ", ". Version 2 or higher returns an empty string, so the slot is left out.
		/// </summary>
		private static string GetSlotNumberInfo(int  containersVersion, int slotIndex)
		{
			if (containersVersion < 2)
			{
				return string.Format($"{Resources.SlotWithNumber}, " , slotIndex + 1);
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
