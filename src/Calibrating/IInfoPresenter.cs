/*
 * Supplies title, image, message and finish message for an info page.
 */
using System.Drawing;

namespace ProgramRelayFBD.Calibrating;

public interface IInfoPresenter
{
    string GetTitle();
    Image GetImage();
    string GetFinishMessage();
    string GetMessage();
}
