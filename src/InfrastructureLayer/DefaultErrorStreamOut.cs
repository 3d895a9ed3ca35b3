/*
 * Shows error, warning and information messages as modal message boxes owned by the window given
 * to the constructor, so one object serves several message and error-logging interfaces. Every
 * overload ends in a MessageBoxEx call. Overloads without a title use Brand.Current.AppTitle,
 * warnings use the exclamation image and information messages use the information image.
 */
using System;
using System.Windows.Forms;
using CommandProcessor;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Details;

namespace ProgramRelayFBD.InfrastructureLayer
{
    /// <summary>
    /// Предоставляет конечный диалоговый вывод сообщений об ошибках.
    /// </summary>
    internal sealed class DefaultErrorStreamOut : IMessageAdapter, IMessageStreamOut, IEventHandlingErrorLogger, IMessageAdapterWithTitle
    {
        /// <summary>
        /// Window that owns each dialog so the boxes stay in front of it; it is stored as given,
        /// with no null check.
        /// </summary>
        private readonly IWin32Window _owner;

        public DefaultErrorStreamOut(IWin32Window owner)
        {
            _owner = owner;
        }
        
        /// <inheritdoc />
        public bool IsPrompt => true;

        /// <summary>
        /// Выводит диалоговое окно сообщения с указанным текстом.
        /// </summary>
        /// <param name="message">Выводимый текст</param>
        public void WriteMessage(string message)
        {
            MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, _owner);
        }

        /// <summary>
        /// Shows the exception, with an optional extra message, through the detailed error box.
        /// Write(Exception) routes here with a null message.
        /// </summary>
        public void WriteMessage(Exception exception, string message = null)
        {
            MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle,
                message, _owner, OwenSystemImages.Exclamation);
        }

        public void WriteInformationMessage(string message)
        {
            MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Information, 
                _owner);
        }

        public void Write(Exception ex)
        {
            WriteMessage(ex, null);
        }

        /// <summary>
        /// The title overloads replace the application title with the caller's text but keep the
        /// same image for each kind of message.
        /// </summary>
        public void WriteInformationMessage(string message, string title)
        {
            MessageBoxEx.Show(message, title, MessageBoxButtons.OK, OwenSystemImages.Information, _owner);
        }

        public void WriteMessage(string message, string title)
        {
            MessageBoxEx.Show(message, title, MessageBoxButtons.OK, OwenSystemImages.Exclamation, _owner);
        }
    }
}
