/*
 * Holds one container parameter as an id, a name and a settable value object. ParameterId is
 * returned as the unique attribute for the Entity base, so the name and value take no part in that
 * identity.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using System;
using EventHandler = System.EventHandler;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    internal class ContainerParameterModel : Entity<int>, IParameterModel
    {
        public ContainerParameterModel(int parameterId, object parameterValue, string name)
        {
            ParameterId = parameterId;
            ParameterValue = parameterValue;
            Name = name;
        }

        public string Name { get; }

        public object ParameterValue { get; set; }

        public int ParameterId { get; }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        protected override int GetUniqueAttribute()
        {
            return ParameterId;
        }
    }
}
