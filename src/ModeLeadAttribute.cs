using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Режим входа или выхода, при котором свойство показывается.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ModeLeadAttribute : Attribute
    {
        public ModeLeadAttribute(TypeInputEnum value)
        {
            TypeLead = value;
        }

        public TypeInputEnum TypeLead { get; }
    }
}
