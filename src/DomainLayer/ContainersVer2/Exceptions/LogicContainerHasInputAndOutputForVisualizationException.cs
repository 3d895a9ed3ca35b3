/*
 * Serializable exception type declared in a block-scoped namespace, with the standard message,
 * inner-exception and serialization constructors. It adds no fields, so any detail a handler needs
 * about the logic container must come from the message text or the inner exception.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение, сигнализирующее, что контейнер логики содержит логику с входами и выходами для визуализации
    /// </summary>
    [Serializable]
    public class LogicContainerHasInputAndOutputForVisualizationException : Exception
    {
        public LogicContainerHasInputAndOutputForVisualizationException()
        {
        }

        public LogicContainerHasInputAndOutputForVisualizationException(string message) : base(message)
        {
        }

        public LogicContainerHasInputAndOutputForVisualizationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected LogicContainerHasInputAndOutputForVisualizationException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
