using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Тип датчика, при котором свойство показывается.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TypeSensorAttribute : Attribute
    {
        public TypeSensorAttribute(EnumTypeSensor value)
        {
            TypeSensor = value;
        }

        public EnumTypeSensor TypeSensor { get; }
    }
}
