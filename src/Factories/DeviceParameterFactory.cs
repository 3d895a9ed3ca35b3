/*
 * Creates IParameter instances as Parameter objects, passing name, type, index, description and
 * read-only flag straight through.
 */
using System;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Factories
{
    [Serializable]
    public sealed class DeviceParameterFactory : IDeviceParameterFactory
    {
        public IParameter Create(string name, Type type, int index, string description, bool readOnly)
        {
            return new Parameter(name, type, index, description, readOnly);
        }
    }
}
