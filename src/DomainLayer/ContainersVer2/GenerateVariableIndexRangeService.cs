using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Сервис отвечает за генерацию диапозона индексов переменных для ящиков логического контейнера
	/// </summary>
	public class GenerateVariableIndexRangeService
	{
		private readonly Dictionary<DevicePositionOnBus, DeviceDescription> _deviceDescriptions;

		public GenerateVariableIndexRangeService(Dictionary<DevicePositionOnBus, DeviceDescription> deviceDescriptions)
		{
			_deviceDescriptions = deviceDescriptions;
		}

				/// <summary>
		/// Формирует диапозон входных переменных для ящика логического контейнера у которого одинаковый
		/// ParameterLocation. Самый типичный случай когда во входной ящик логического контейнера включают
		/// несколько параметров архива. Часто это бывает когда промежуток из каких-то лучших соображений разбили
		/// на 2 части или когда во входной ящик включаются параметры из двоичного массива.
		/// Если выбрать одно переменную-репрезентор и упаковать ее в перменную POINTER, то адресация к остальным
		/// переменным из остальных ящиков теряется.
		/// inputVariableIndex сама не содержит описанный диапозон индексов, тала их лишь часть.
		/// </summary>
		/// <param name="parameterLocationService"></param>
		/// <param name="inputVariableIndex"></param>
		/// <returns></returns>
		public ValueRange<GlobalVariableIndex> GetInputIndexesRangeWithSameParameterLocation(
				FindContainerParameterLocationService parameterLocationService,
				GlobalVariableIndex inputVariableIndex)
		{
				// Every index on the same device whose container location equals this variable's
				// location is collected. The range spans min..max, so it may include indexes with
				// other locations in between.
				var devicePositionOnBus = (DevicePositionOnBus)inputVariableIndex.DevicePositionOnBus;

				var containerLocation = parameterLocationService
						.FindByInputVariableIndex(inputVariableIndex);

				var lookForLocationVariableIndexes =
						_deviceDescriptions[devicePositionOnBus].InputDescriptions
								.Select(inputDescription =>
										new GlobalVariableIndex(inputVariableIndex.DevicePositionOnBus,
												inputDescription.VariableIndex))
								.Where(item =>
										Equals(
												parameterLocationService.FindByInputVariableIndex(item),
												containerLocation))
								.ToList(); ;

				// Null means no input on this device resolves to the location, which includes the
				// case where this variable's own location was not found.
				if (lookForLocationVariableIndexes.Count == 0)
				{
						return null;
				}

				return new ValueRange<GlobalVariableIndex>(
						lookForLocationVariableIndexes.Min(),
						lookForLocationVariableIndexes.Max());
		}

    }
}
