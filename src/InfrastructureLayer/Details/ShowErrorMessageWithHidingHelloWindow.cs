/*
 * Wraps another message output so that each message is written while the main view's hello window
 * is paused: every write pauses that window, forwards the call unchanged to the wrapped output,
 * then resumes the window.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowErrorMessageWithHidingHelloWindow : IMessageStreamOut
{
    #region Data

    /// <summary>
    /// Receives every call after the hello window has been paused.
    /// </summary>
    private readonly IMessageStreamOut _messageStreamOut;
    private readonly ISerializationView _mainView;

    #endregion

    #region C-tor.

    public ShowErrorMessageWithHidingHelloWindow(IMessageStreamOut messageStreamOut, ISerializationView mainView)
    {
        _messageStreamOut = messageStreamOut;
        _mainView = mainView;
    }

    #endregion

    #region IMessageStreamOut Members

    /// <summary>
    /// Always true, whatever the wrapped output reports.
    /// </summary>
    public bool IsPrompt => true;

    public void WriteMessage(string message)
    {
        _mainView.PauseHelloWindow();
        _messageStreamOut.WriteMessage(message);
        _mainView.ResumeHelloWindow();
    }

    public void WriteMessage(Exception exception, string message = null)
    {
        _mainView.PauseHelloWindow();
        _messageStreamOut.WriteMessage(exception, message);
        _mainView.ResumeHelloWindow();
    }

    public void WriteInformationMessage(string message)
    {
        _mainView.PauseHelloWindow();
        _messageStreamOut.WriteInformationMessage(message);
        _mainView.ResumeHelloWindow();
    }

    #endregion
}
