/*
 * Holds the factory-settings values computed for one named container as a value list that no
 * method here changes after construction. Instances compare by value, in order. Changes produce
 * new instances: ConcatenateNodeValues either copies the list or replaces the value with the same
 * parameter id and property name, appending the new one. State round-trips through
 * ContainerChangesSnapshot. Restoring from a snapshot raises a ContainerParameterChangedEvent,
 * while the public constructor does not. The container-model members that would build nodes,
 * children or device parameters throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    /// <summary>
    /// Класс контейнера для изменения заводских настроек.
    /// </summary>
    public sealed class ContainerChanges : IModelInfo, IContainerModel
    {
        #region Fields

        private readonly List<DescriptionNodeValue> _descriptionItemValues;
        private readonly string _containerName;

        #endregion Fields

        #region Properties

        public string ContainerName
        {
            get { return _containerName; }
        }

        #endregion Properties

        #region Constructor

        public ContainerChanges(string containerName, IEnumerable<DescriptionNodeValue> nodeValues)
        {
            _containerName = containerName ?? throw new ArgumentNullException("containerName");

            // Duplicates by DescriptionNodeValue equality are dropped, keeping the order of first
            // occurrence. A null nodeValues throws from Distinct.
            _descriptionItemValues = nodeValues.Distinct().ToList();
        }
        private ContainerChanges(ContainerChangesSnapshot snapshot)
        {
            _containerName = snapshot.ContainerName;
            // Each snapshot entry is turned back into a DescriptionNodeValue. Unlike the public
            // constructor, this path removes no duplicates.
            _descriptionItemValues = snapshot.NodeValues.Select(item =>
            {
                return new DescriptionNodeValue(item);
            }).ToList();
        }

        #endregion Constructor

        public static ContainerChanges FromSnapshot(ContainerChangesSnapshot snapshot)
        {
            var model = new ContainerChanges(snapshot);
            // The event is handed over as a factory for DomainEvents to create. Only this path
            // raises it; neither constructor does.
            DomainEvents.RaiseWithDeferredCreation(() => new ContainerParameterChangedEvent(model));
            return model;
        }

        public ContainerChangesSnapshot CreateSnapshot()
        {
            return new ContainerChangesSnapshot(_containerName, _descriptionItemValues);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ContainerChanges;
            if (ReferenceEquals(other, null))
                return false;
            return Equals(other);
        }

        private bool Equals(ContainerChanges other)
        {
            // Order matters: the same values in a different order are unequal, which matches
            // GetHashCode mixing them in order.
            return string.Equals(_containerName, other._containerName) && _descriptionItemValues.SequenceEqual(other._descriptionItemValues);
        }

        public override int GetHashCode()
        {
            IEnumerable<object> attributes = new object[] { _containerName }.Concat(_descriptionItemValues);
            // Starts at 17 and folds each item as hash * 31 + itemHash, with null counting as 0.
            // For example, a name hashing to 5 with no values gives 17 * 31 + 5 = 532.
            return attributes.Aggregate(17, (a, o) => a * 31 + (o == null ? 0 : o.GetHashCode()));
        }

        public static bool operator ==(ContainerChanges left, ContainerChanges right)
        {
            // Resolves to the static object.Equals. It compares references and nulls first and
            // then calls the override, so two nulls are equal and one null is unequal.
            return Equals(left, right);
        }

        public static bool operator !=(ContainerChanges left, ContainerChanges right)
        {
            return !Equals(left, right);
        }

        public IEnumerable<DescriptionNodeValue> GetValues()
        {
            return _descriptionItemValues;
        }

        public IContainerModel ConcatenateNodeValues(DescriptionNodeValue descriptionNodeValue)
        {
            // When an equal value is already present, a new instance over a copy of the same list
            // is returned, so the caller always gets a fresh object.
            var result = _descriptionItemValues.Any(item => item.Equals(descriptionNodeValue))
                ? new ContainerChanges(_containerName, _descriptionItemValues.ToList())
                : ConcatenateDiferentValues(descriptionNodeValue);

            return result;
        }

        private ContainerChanges ConcatenateDiferentValues(DescriptionNodeValue descriptionNodeValue)
        {
            var values = GetValues().ToList();
            // A value for the same parameter id and case-insensitive property name is replaced by
            // removing it and appending the new one. For example, [A(1,"x"), B(2,"y")] plus
            // A'(1,"X") gives [B, A'].
            DescriptionNodeValue containedValue = values.FirstOrDefault(item => item.ParameterId == descriptionNodeValue.ParameterId
                                                                                && String.Equals(item.PropertyName, descriptionNodeValue.PropertyName, StringComparison.OrdinalIgnoreCase));
            if (containedValue != null)
                values.Remove(containedValue);
            values.Add(descriptionNodeValue);

            return new ContainerChanges(_containerName, values);
        }

        /// <summary>
        /// The auto-property's backing field is skipped by serialization. IsModified is not part of
        /// equality, the hash or the snapshot.
        /// </summary>
        [field: NonSerialized]
        public bool IsModified { get; set; }


        public IModelInfo ParentModelInfo
        {
            get
            {
                // Has no parent model.
                return null;
            }
        }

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
