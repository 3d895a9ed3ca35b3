/*
 * Shows a view for an FbValueViewModel over a parent window, returning its DialogResult.
 */
namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IChangeFbValueService
{
    DialogResult ShowView(FbValueViewModel currentValue, IWin32Window parent);
}
