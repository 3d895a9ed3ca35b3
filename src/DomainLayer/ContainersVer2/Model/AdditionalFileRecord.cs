using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
	/// <summary>
	/// Файл, который записывается в устройство вместе с программой (системный файл устройства или ресурс
	/// визуализации): его адрес Modbus, имя и содержимое.
	/// </summary>
	public sealed class AdditionalFileRecord
	{
		public ushort ModbusAddress { get; }

		public string Name { get; }

		/// <summary>
		/// The bytes are copied, so later changes to the source do not alter the record.
		/// </summary>
		public byte[] Data { get; }

		public AdditionalFileRecord(ushort modbusAddress, string name, IEnumerable<byte> data)
		{
			ModbusAddress = modbusAddress;
			Name = name ?? throw new ArgumentNullException(nameof(name));
			Data = (data ?? throw new ArgumentNullException(nameof(data))).ToArray();
		}

		public override string ToString() => $@"{nameof(AdditionalFileRecord)} [{nameof(Name)}={Name}, {nameof(ModbusAddress)}={ModbusAddress}]";
	}
}
