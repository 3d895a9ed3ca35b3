/*
 * Status bar contract: exclamation messages with or without related nodes, error text, status text
 * with severity and an image or taken from compiler error data, and a reset.
 */
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.Compilers;
using System.Collections.Generic;
using System.Drawing;

namespace ProgramRelayFBD
{
    public interface IStatusBarOwner
	{
		void SetExclamationMessage(string text);

		void SetExclamationMessage(string text, ICollection<INNode> nodes);

		void SetErrorMessage(string text);

        void SetStatusMessage(string text, ProgramErrorSeverityStatus status, Image image);

		void SetStatusMessage(string text);

        void SetStatusMessage(CompilerErrorData data);

        void ResetStatusMessage();
	}
}
