using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Режим дискретного выхода, при котором свойство показывается.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DiscreteOutputAttribute : Attribute
    {
        public DiscreteOutputAttribute(ModeDiscreteOutput value)
        {
            Value = value;
        }

        public ModeDiscreteOutput Value { get; }
    }
}
