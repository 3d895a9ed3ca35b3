using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    /// <summary>
    /// Структура для снимка состояния объекта <see cref="ContainerChanges"/>.
    /// </summary>
    public sealed class ContainerChangesSnapshot
    {
        public string ContainerName { get; }
        public DescriptionNodeValueSnapshot[] NodeValues { get; }

        /// <param name="containerName">Имя контейнера с заводскими настройками.</param>
        /// <param name="nodeValues">Вычисленные значения для контейнера.</param>
        public ContainerChangesSnapshot(string containerName, IEnumerable<DescriptionNodeValue> nodeValues)
        {
            // No null check here; the name is copied as given.
            this.ContainerName = containerName;
            // Each value is converted to its own snapshot at once, so later changes to the source
            // list do not reach this snapshot.
            this.NodeValues = nodeValues.Select(item => item.CreateSnapshot()).ToArray();
        }
    }
}
