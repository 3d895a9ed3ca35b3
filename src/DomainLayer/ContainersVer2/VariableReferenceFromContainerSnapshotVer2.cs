using System;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Ссылка на параметра из внешнего хранилища в устройстве и переменной МРПЛ
	/// </summary>
	public sealed class VariableReferenceFromContainerSnapshotVer2
	{
		/// <summary>
		/// Id устройства
		/// </summary>
		public Guid DeviceInstanceId { get; }

		/// <summary>
		/// Id переменной устройства
		/// </summary>
		public Guid BindingVariableUniqueId { get; }

		/// <summary>
		/// Прилинкованный параметр
		/// </summary>
		public ParameterThatLinkedWithVariableSnapshot ParameterSnapshot { get; }

		/// <summary>
		/// Размер типа параметра
		/// </summary>
		public int ParameterTypeSize { get; }

		/// <summary>
		/// Действие над ссылкой
		/// </summary>
		public ReferenceAction ReferenceAction { get; }

		/// <summary>
		/// Создает ссылку
		/// </summary>
		public VariableReferenceFromContainerSnapshotVer2(
			Guid deviceInstanceId,
			Guid bindingVariableUniqueId,
			int parameterTypeSize,
			ReferenceAction referenceAction,
			ParameterThatLinkedWithVariableSnapshot parameterSnapshot)
		{
			// Nothing is validated here, unlike the first snapshot form: a null parameter snapshot
			// or empty guids are accepted.
			DeviceInstanceId = deviceInstanceId;
			BindingVariableUniqueId = bindingVariableUniqueId;
			ParameterSnapshot = parameterSnapshot;
			ParameterTypeSize = parameterTypeSize;
			ReferenceAction = referenceAction;
			this.ParameterSnapshot = parameterSnapshot;
		}
	}
}
