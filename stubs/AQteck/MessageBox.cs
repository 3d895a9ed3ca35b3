// Stand-in for the message box library's link handling (AQteck.MessageBox).
namespace AQteck.MessageBox
{
    /// <summary>
    /// Handles a click on a link shown in a message box.
    /// </summary>
    public interface IHyperLinkProcessor
    {
        void Handle(string uri);
    }
}
