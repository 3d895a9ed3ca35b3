/*
 * Identifies one parameter of one device instance as a value object whose equality rests on the
 * device instance id and the parameter id. It is built either directly or from a container
 * variable reference. In both cases the constructor rejects an empty instance id and a negative
 * parameter id.
 */
using System;
using System.Collections.Generic;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    public sealed class DeviceInstanceParameter : ValueObject<DeviceInstanceParameter>
    {
        #region Properties

        public Guid DeviceInstanceUId { get; }
        public int ParameterId { get; }

        #endregion

        #region Constructor

        internal DeviceInstanceParameter(Guid deviceInstanceUId, int parameterId)
        {
            if (Guid.Empty.Equals(deviceInstanceUId))
                throw new ArgumentNullException("deviceInstanceUId");
            if (parameterId < 0)
                throw new ArgumentOutOfRangeException("parameterId");

            this.DeviceInstanceUId = deviceInstanceUId;
            this.ParameterId = parameterId;
        }

        #endregion

        #region Methods

        internal static DeviceInstanceParameter FromVariableReference(VariableReferenceFromContainer reference)
        {
            // Uses the referenced parameter's ParameterUniqueId as the id, so the same constructor
            // checks apply.
            return new DeviceInstanceParameter(reference.DeviceInstanceId, reference.Parameter.ParameterUniqueId);
        }

        #endregion

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return DeviceInstanceUId;
            yield return ParameterId;
        }

        public override string ToString()
        {
            return $"{nameof(DeviceInstanceUId)}={DeviceInstanceUId}, {nameof(ParameterId)}={ParameterId}";
        }
    }
}
