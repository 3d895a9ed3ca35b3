using System;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Raised when a macro contains itself, directly or through other macros.
    /// </summary>
    public class RecursionInfiniteException : Exception
    {
        public RecursionInfiniteException()
        { }

        public RecursionInfiniteException(string message, IDocument document) : base(message)
        {
            Document = document;
        }

        /// <summary>The macro document that is reached again.</summary>
        public IDocument Document { get; }
    }
}
