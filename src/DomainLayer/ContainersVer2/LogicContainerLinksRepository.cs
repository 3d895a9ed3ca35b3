using System;
using System.Collections.Generic;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Накапливает и выдает связи между переменными
	/// </summary>
	public sealed class LogicContainerLinksRepository
	{
		/// <summary>
		/// Keeps insertion order and duplicates. Nothing is deduplicated or removed.
		/// </summary>
		private readonly List<(Guid variableInfoGuid, BaseVariable modelVariable, LinkPoint linkPoint)> _buildingLinks;

		/// <summary>
		/// Создает новый репозиторий связей
		/// </summary>
		public LogicContainerLinksRepository()
		{
			_buildingLinks = new List<(Guid, BaseVariable, LinkPoint)>();
		}

		/// <summary>
		/// Добавляет связь между переменными
		/// </summary>
		/// <param name="variableInfoGuid">Описатель податчика</param>
		/// <param name="variable">Переменная получатель</param>
		/// <param name="linkPointer">Связь</param>
		public void AddLinkFromVariable(Guid variableInfoGuid, BaseVariable variable, LinkPoint linkPointer)
		{
			this._buildingLinks.Add(new (variableInfoGuid, variable, linkPointer));
		}

		/// <summary>
		/// Возвращает все прогрузенные связи
		/// </summary>
		/// <returns> Последовательность связей</returns>
		public IEnumerable<(Guid variableInfoGuid, BaseVariable modelVariable, LinkPoint linkPoint)> GetAllLinks()
		{
			// Returns the live list, not a copy, so later additions show up to callers still
			// enumerating.
			return _buildingLinks;
		}
	}
}
