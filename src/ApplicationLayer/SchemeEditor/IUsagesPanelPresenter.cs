/*
 * Usages panel with settable title and status text, shown with a title and a list of UsageData.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IUsagesPanelPresenter
{
    string PanelTitle { get; set; }
    string StatusLineText { get; set; }
    void ShowUsagesPanel(string title, IEnumerable<UsageData> functionUsages);
}
