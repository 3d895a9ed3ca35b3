/*
 * Clears the selection in every view of a diagram document while an action runs, then restores it
 * afterwards. This works for both synchronous and asynchronous actions. The selections are
 * captured before the action and put back in a finally block, so they return even when the action
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class SuspendNViewSelectionService : ISuspendViewSelectionService
{
    public void SuspendAndResume(NDocument document, Action action)
    {
        var selectionPairs = SuspendDocumentSelections(document);
        try
        {
            action();
        }
        finally
        {
            ResumeDocumentSelections(selectionPairs);
        }
    }

    public async Task SuspendAndResume(NDocument document, Func<Task> action)
    {
        var pairs = SuspendDocumentSelections(document);
        try
        {
            await action().WithAggregatedExceptions();
        }
        finally
        {
            ResumeDocumentSelections(pairs);
        }
    }

    private static IEnumerable<KeyValuePair<NView, NNodeList>> SuspendDocumentSelections(NDocument document)
    {
        // A null document gives an empty set, so nothing is cleared and nothing is restored.
        if (document == null)
            return Enumerable.Empty<KeyValuePair<NView, NNodeList>>();

        // ToDictionary runs the capture and deselection right now. A lazy query would only
        // deselect when the resume step enumerated it.
        return document.Views.OfType<NView>().ToDictionary(key => key,
            element =>
            {
                var selectionNodeList = element.Selection.Nodes;
                element.Selection.DeselectAll();
                return selectionNodeList;
            });
    }

    private static void ResumeDocumentSelections(IEnumerable<KeyValuePair<NView, NNodeList>> sectionPairs)
    {
        // Each view gets its saved nodes back through SingleSelect.
        foreach (var pair in sectionPairs)
            pair.Key.Selection.SingleSelect(pair.Value);
    }
}
