/*
 * Forwards error messages as text to a callback supplied by the caller instead of showing dialogs,
 * converting HTML with FromHtml before passing it on. Information messages are dropped and produce
 * no output.
 */
using System;
using CommandProcessor;
using Owen.ExternalInterfaces;
using static System.Environment;
using ProgramRelayFBD.ApplicationLayer;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer
{
    /// <summary>
    /// Предоставляет конечный вывод сообщений об ошибках через передачу во внешний процесс.
    /// </summary>
    internal sealed class PipeErrorStreamOut : IMessageAdapter, IMessageStreamOut
    {
        private readonly Action<string> _showMessage;
        
        public PipeErrorStreamOut(Action<string> showMessage)
        {
            _showMessage = showMessage;
        }

        /// <inheritdoc />
        public bool IsPrompt => false;

        #region Implementation of IMessageStreamOut

        /// <inheritdoc />
        public void WriteMessage(string message)
        {
            _showMessage(message.FromHtml());
        }

        /// <inheritdoc />
        public void WriteMessage(Exception exception, string message)
        {
            // Joins the converted message and the text of the innermost exception
            // (GetBaseException) with the environment newline, so the callback is called once per
            // error.
            _showMessage(message.FromHtml() + NewLine + exception.GetBaseException().ToString().FromHtml());
        }

        /// <inheritdoc />
        public void WriteInformationMessage(string message)
        {
            
        }
        #endregion
    }
}
