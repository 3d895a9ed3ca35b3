/*
 * Builds a list of readable information lines for a connected device. GetDeviceInformation first
 * reads three fixed string registers. It then walks the information containers listed in the
 * device family description. For each container it loads the template, indexes its parameters by
 * unique id, validates each requested parameter and reads its Modbus register. Values are
 * formatted by display type and may be combined with, or replaced by, entries from the container's
 * string table. A failed read yields a label without a value, while a missing container,
 * parameter, address, name or enum string index throws InvalidOperationException.
 */
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.MxProtocolCommon.DataConverters;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	using Parameter = Owen.DeviceContainersVer2.Entities.Parameter;

	sealed class ReadDeviceInformationService : IReadDeviceInformationService
	{
		readonly IDeviceTarget _deviceTarget;
		readonly IModbusParametersCommunicationService _communicationService;
		readonly IContainerTemplateRepository _containerTemplateRepository;
		readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

		/// <summary>
		/// Инициализирует экземпляр класса.
		/// </summary>
		/// <param name="deviceTarget">Устройство цели.</param>
		/// <param name="communicationService">Сервис взаимодействия с устройством.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="deviceTarget"/> или <paramref name="communicationService"/> равен <see langword="null"/>.</exception>
		public ReadDeviceInformationService(
			IDeviceTarget deviceTarget,
			IModbusParametersCommunicationService communicationService,
			IContainerTemplateRepository containerTemplateRepository,
			IDeviceDescriptionRepository deviceDescriptionRepository)
		{
			_deviceTarget = deviceTarget ?? throw new ArgumentNullException(nameof(deviceTarget));
			_communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
			// The two repositories are used only inside the container loop of
			// GetDeviceInformation, so they matter only when the device family lists information
			// containers.
			_containerTemplateRepository = containerTemplateRepository;
			_deviceDescriptionRepository = deviceDescriptionRepository;
		}

		/// <summary>Изображение устройства.</summary>
		public Image Image => _deviceTarget.Image;

		/// <summary>Разрешен ли экспорт в проект.</summary>
		public bool IsExportEnabled => false;

		/// <summary>
		/// Выполняет экспорт информации об устройстве в проект FBD.
		/// </summary>
		/// <exception cref="NotSupportedException">Метод вызван при <see cref="IsExportEnabled"/> равном <see langword="false"/>.</exception>
		public void ExportToProject()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Возвращает информацию об устройстве.
		/// </summary>
		/// <returns>Перечисление строк с информацией об устройстве.</returns>
		public async Task<IEnumerable<string>> GetDeviceInformation()
		{
			var deviceInformation = new List<string>();

			// A failed read still adds a line with just the label, so the result always starts
			// with these three entries in this order.
			deviceInformation.Add(await ReadRegisterString(61_440, Resources.DeviceInformationConnectedDeviceName));
			deviceInformation.Add(await ReadRegisterString(61_456, Resources.DeviceInformationConnectedDeviceVersion));
			deviceInformation.Add(await ReadRegisterString(61_572, Resources.DeviceInformationConnectedDeviceFactoryNumber));

			// The cast throws InvalidCastException when the device family is not a
			// ContainersVer2System.
			var devFamily = (ContainersVer2System)_deviceTarget.GetDeviceDescription().DeviceFamily;
			var containers = devFamily.DeviceInformationOptionalParameters?.Containers;

			// When the optional parameters block or its container list is absent, only the three
			// fixed lines are returned.
			foreach (var container in containers ?? Enumerable.Empty<DeviceInformationOptionalContainer>())
			{
				var containerId = container.Id;
				var containerRecord = devFamily
					.ContainerDescriptions
					.FirstOrDefault(c => c.Id == containerId);

				if (containerRecord == null)
				{
					throw new InvalidOperationException(string.Format(Resources.DeviceInformationContainerIsMissing, containerId));
				}

				var containerDescriptor = _containerTemplateRepository.LoadContainerByName(containerRecord.Name, _deviceDescriptionRepository);
				var containerStrings = containerDescriptor.GetStringsSection().GetStrings().ToList();
				// ToDictionary throws if two parameters in the container share a UniqueId.
				var parameters = SelectParametersFromContainer(containerDescriptor);

				foreach (var parameterRecord in container.DeviceInformationParameters)
				{
					var uid = parameterRecord.Uid;

					if (parameters.ContainsKey(uid) == false)
					{
						throw new InvalidOperationException(string.Format(Resources.DeviceInformationParameterWithUidIsMissing, uid));
					}

					var parameter = parameters[uid];
					// Validation runs outside the try below, so a description error aborts the
					// whole call instead of producing an empty entry.
					EnforceParameterInvariants(parameter);
					var parameterName = parameter.DisplayName.Trim('"');

					try
					{
						// The register text is parsed with hex recognition, and the ushort cast
						// keeps only its low 16 bits.
						var addr = (ushort)parameter.GetModbusRegister().ParseWithHexRecognitionAsUint();
						var value = await _communicationService.ReadParameter(addr, parameter.GetTypeSize(), parameter.ValueType.Type, CancellationToken.None);
						deviceInformation.Add($"<b>{parameterName}:</b> {ConvertParameterValueToUserFriendlyOutput(parameter, value, containerStrings)}");
					}
					catch (Exception)
					{
						// Any read or formatting failure keeps the parameter's line, with the name
						// but no value, so the output still lists every requested parameter.
						deviceInformation.Add($"<b>{parameterName}:</b>");
					}
				}
			}

			return deviceInformation;
		}

		private IDictionary<int, Parameter> SelectParametersFromContainer(ContainerDescriptor exp)
		{
			var catalogs = exp.GetPropertiesSections().SelectMany(p => p.Children);
			var descriptions = exp.GetDescriptorsSections().SelectMany(d => d.Children);
			var autoparam = new AutoParamSettings(0, 0);
			var nodeCatalogs = exp.GetNodeCatalogs();

			// The factory receives no extra description items, zero and null. The resulting
			// catalog tree is flattened recursively before indexing.
			return new ParametersCatalogFactory(
					catalogs,
					descriptions,
					Enumerable.Empty<DescriptionItem>(),
					0,
					null)
				.CreateCatalogWithParameters(nodeCatalogs, new CatalogStringConverter(), autoparam)
				.SelectMany(GetNestedParameters)
				.ToDictionary(p => p.UniqueId, p => p);
		}

		private static IEnumerable<Parameter> GetNestedParameters(ParametersCatalog catalog)
		{
			// The walk is depth-first, so a catalog's own parameters come before those of its
			// nested catalogs.
			return catalog.GetParameters().Concat(catalog.GetNestedCatalogs().SelectMany(GetNestedParameters));
		}

		private static void EnforceParameterInvariants(Parameter parameter)
		{
			if (parameter.GetModbusRegister() == null)
			{
				throw new InvalidOperationException(string.Format(Resources.DeviceInformationParameterAddressIsMissing, parameter.UniqueId));
			}

			if (string.IsNullOrWhiteSpace(parameter.DisplayName?.Trim('"')))
			{
				throw new InvalidOperationException(string.Format(Resources.DeviceInformationParameterNameIsMissing, parameter.UniqueId));
			}

			// Enum parameters must carry a string table offset, because their display text is
			// taken from the container strings.
			if (parameter.DisplayType.Type == typeof(EnumValuePointer) && parameter.StringNumber == -1)
			{
				throw new InvalidOperationException(string.Format(Resources.DeviceInformationEnumParameterMissingStrings, parameter.UniqueId));
			}
		}

		private static string ConvertParameterValueToUserFriendlyOutput(Parameter parameter, object value, IList<string> containerStrings)
		{
			string ConvertByDisplayType(MappingTypeEnum displayType, object d, int realLength)
			{
				switch (displayType)
				{
					case MappingTypeEnum.Hex when d is ulong u:
						return u.ToString("X");

					case MappingTypeEnum.Hex when d is long s:
						return s.ToString("X");
					
					// Example on a little-endian machine: u = 0xC0A80001 gives bytes 01 00 A8 C0.
					// Reversed, they become C0 A8 00 01, which prints as 192.168.0.1.
					case MappingTypeEnum.IpAddress when d is ulong u && realLength == 4:
						// Restoring an unsigned value into an IP address string:
						// First, we get the address as a uint bytes; then invert the bytes and create an IPAddress object out of the bytes.
						return new IPAddress(Enumerable.Reverse(BitConverter.GetBytes((uint) u)).ToArray()).ToString();

					case MappingTypeEnum.Binary when d is ulong u:
						return GetBinaryString(u, realLength);
					    
					default:
						return d.ToString();
				}
			}

			// Takes the first length bytes, which are the low-order bytes on little-endian, and
			// prints the most significant first. Example: i = 0x0102 and length 2 give "00000001
			// 00000010".
			string GetBinaryString(ulong i, int length)
			{
				return BitConverter.GetBytes(i).Take(length).Reverse().Select(v => Convert.ToString(v, 2).PadLeft(8, '0')).Aggregate((p, k) => p + " " + k);
			}

			var valueText = ConvertByDisplayType(parameter.DisplayType.MappingType, value, parameter.GetTypeSize());
			var paramStringIndex = parameter.StringNumber;

			// Without a string index, or with an index past the end of the table, only the
			// formatted value is shown.
			if (paramStringIndex == -1 || containerStrings.Count <= paramStringIndex)
			{
				return valueText;
			}

			if (parameter.DisplayType.Type == typeof(EnumValuePointer))
			{
				// Example: value 2 with StringNumber 10 selects containerStrings[12]. An index of
				// zero or below, or one past the end, falls back to the formatted value.
				var index = Convert.ToInt32(value) + paramStringIndex;

				if (index >= containerStrings.Count || index <= 0)
				{
					return valueText;
				}

				return containerStrings[index];
			}

			// For non-enum parameters, the string at StringNumber is appended after the value,
			// separated by a space.
			return valueText + " " + containerStrings[paramStringIndex];
		}

		private async Task<string> ReadRegisterString(ushort address, string userName)
		{
			try
			{
				// Reads 31 units at the address through a 31-character string converter. Any
				// exception is swallowed and only the label is returned.
				var value = await _communicationService.ReadParameter(address, 31, new Owen.MxProtocolCommon.DataConverters.StringConverter(31), CancellationToken.None);

				return $"<b>{userName}</b> {value}";
			}
			catch (Exception)
			{
				return $"<b>{userName}</b>";
			}
		}

		/// <summary>
		/// Accepts any source type and converts by calling ToString, so a null value throws
		/// NullReferenceException.
		/// </summary>
		class CatalogStringConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return true;
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				return value.ToString();
			}
		}
	}
}
