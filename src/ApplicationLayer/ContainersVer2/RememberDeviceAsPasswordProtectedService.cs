using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	/// Remember device as password protected service.
	/// </summary>
	/// <seealso cref="IRememberDeviceAsPasswordProtectedService" />
	public sealed class RememberDeviceAsPasswordProtectedService : IRememberDeviceAsPasswordProtectedService
	{
		readonly IDevicesPasswordRepository _devicesPasswordRepository;

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="devicesPasswordRepository">Хранилище устройств с паролем.</param>
		public RememberDeviceAsPasswordProtectedService(IDevicesPasswordRepository devicesPasswordRepository)
		{
			_devicesPasswordRepository = devicesPasswordRepository;
		}

		/// <summary>
		/// Проверяет, возможно ли наличие пароля у незагрузившегося устройства.
		/// </summary>
		/// <param name="device">Информация об устройстве.</param>
		/// <param name="connecteDeviceDescription">Описание устройства.</param>
		/// <returns>
		/// <see langword="true"/>, если возможно наличие пароля у незагрузившегося устройства; иначе — <see langword="false"/>.
		/// </returns>
		public bool IsKnownDeviceMayHavePassword(Device device, DeviceDescription connecteDeviceDescription)
		{
			return connecteDeviceDescription == null
				|| !(connecteDeviceDescription.DeviceFamily is ContainersVer2System)
				|| _devicesPasswordRepository.IsKnownToHavePassword(device.SerialNumber);
		}

		/// <summary>
		/// Запоминает подключенное устройство как имеющее пароль.
		/// </summary>
		/// <param name="connecteDeviceDescription">Описание устройства.</param>
		/// <param name="device">Информация об устройстве.</param>
		/// <param name="checkDevicePassword">Сервис проверки пароля.</param>
		/// <returns>
		/// <see langword="true"/>, если запомнили подключенное устройство как имеющее пароль; иначе — <see langword="false" />.
		/// </returns>
		public async Task<bool> Remember(DeviceDescription connecteDeviceDescription, Device device, ICheckDevicePasswordService checkDevicePassword)
		{
			// An empty password that is accepted means the device has no password, so nothing is
			// stored and false is returned.
			var result = await checkDevicePassword.CheckDevicePassword(string.Empty, device, CancellationToken.None);

			if (result)
			{
				return false;
			}

			// Any rejection of the empty password marks the serial number as protected.
			_devicesPasswordRepository.RememberAsPasswordProtected(device.SerialNumber);

			return true;
		}
	}
}
