/*
 * Holds one variable-link change in a serializable form, built from a LinkerChange by splitting
 * its modifier and parameter location into plain strings and an integer. It also implements
 * IModelInfo with fixed answers: it reports itself as never modified, it has no parent, and it
 * builds no node container, children or parameters.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences
{
    /// <summary>
    /// Модель сериализованного изменения привязки переменных.
    /// </summary>
    [Serializable]
    public class LinkerStoreModel : BaseDeviceDifferencesStoreModel, IModelInfo
    {
        /// <inheritdoc/>
        public override int Discriminator => 2;

        /// <summary>
        /// Дейтсвие с привязкой переменных.
        /// </summary>
        public LinkerChangeAction Action { get; init; }

        /// <summary>
        /// Уточнитель регистра/бита.
        /// </summary>
        public string Modifier { get; init; }


        /// <summary>
        /// Значение регистра/бита
        /// </summary>
        public string Value { get; init; }

        /// <summary>
        /// Идентификатор параметра.
        /// </summary>
        public int ParameterId { get; init; }

        /// <summary>
        /// Имя контейнера.
        /// </summary>
        public string ContainerName { get; init; }

        /// <summary>
        /// The setter discards assignments, so IsModified still reads false after being set.
        /// </summary>
        public bool IsModified
        {
            get => false;
            set { }
        }

        public IModelInfo ParentModelInfo
        {
            get => null;
        }

        /// <summary>
        /// Создать модель на основании события <see cref="LinkerChange"/>
        /// </summary>
        /// <param name="linkerChange">Событие изменения привязки</param>
        public static LinkerStoreModel From(LinkerChange linkerChange)
        {
            // Copies Action as is, splits linkerChange.Modifier into the Modifier and Value
            // strings, and takes ParameterId and ContainerName from ParameterLocation.
            return new LinkerStoreModel
            {
                Action = linkerChange.Action,
                Modifier = linkerChange.Modifier.Modifier,
                Value = linkerChange.Modifier.Value,
                ParameterId = linkerChange.ParameterLocation.ParameterId,
                ContainerName = linkerChange.ParameterLocation.ContainerName
            };
        }

        /// <summary>
        /// This method and the two below end in NotSupportedException for any caller reaching them
        /// through IModelInfo.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            throw new NotSupportedException();
        }

        public IList<IModelInfo> GetModelChildren()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            throw new NotSupportedException();
        }
    }
}
