/*
 * Exception for a request to show execution order with no order chosen; it carries a message, an
 * optional inner exception and supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    [Serializable]
    public class OrderExecutionNotSelectedException : Exception
    {
        public OrderExecutionNotSelectedException(string message)
            : base(message)
        {

        }

        public OrderExecutionNotSelectedException(string message, Exception inner)
            : base(message, inner)
        {

        }

        protected OrderExecutionNotSelectedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {

        }
    }
}
