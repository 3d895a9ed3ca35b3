using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Ссылка на переменную устройства была сброшена
	/// </summary>
	public sealed class VariableReferenceWasReseted: DomainEvent
	{
		/// <summary>
		/// Ссылка на переменную устройства
		/// </summary>
		public BaseReferenceToVariableDescriptor Reference { get; }

		/// <summary>
		/// Создает событие
		/// </summary>
		public VariableReferenceWasReseted(BaseReferenceToVariableDescriptor reference)
		{
			// The reference is stored unchecked and may be null.
			Reference = reference;
		}
	}
}
