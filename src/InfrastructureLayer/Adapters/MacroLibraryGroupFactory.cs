/*
 * Builds the library browser group that shows macro elements. It creates the requested library
 * document type and fills it, inside a BeginInit/EndInit pair, with macros the presenter makes
 * from templates for the given drawing document. It then attaches the caller's removal handler,
 * opens the group in the browser, and sets its selection mode, move tool and icons.
 */
using Nevron.Diagram;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using System;
using Nevron.Dom;
using System.Reflection;
using System.Drawing;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public class MacroLibraryGroupFactory
{
    private readonly LibraryPresenter _libraryController;

    public MacroLibraryGroupFactory(LibraryPresenter libraryController)
    {
        // A null presenter is rejected here with InvalidOperationException, so later calls use it
        // without checks.
        _libraryController = libraryController ?? throw new InvalidOperationException(nameof(libraryController));
    }

    public NLibraryGroup OpenLibraryGroup(DrawingDocument document, NLibraryBrowser browser,
        Type typeLibraryDocument, ChildNodeCancelEventHandler removeMacroElementHandler)
    {
        // The type needs a public parameterless constructor and must derive from
        // LibraryDocumentBase; otherwise creation or the cast throws.
        var libraryDocument = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
        libraryDocument.Info.Title = Properties.Resources.String4;
        libraryDocument.BeginInit();
        foreach (var elementMacro in _libraryController.CreateElementMacroFromTemplates(document))
        {
            DrawingDocument.AddElementToLibrary(libraryDocument, elementMacro, elementMacro.Title, document);
        }
        libraryDocument.EndInit();
        libraryDocument.EventSinkService.NodeRemoving += removeMacroElementHandler;
        var group = browser.OpenLibraryGroup(libraryDocument);
        group.Name = "Macroes";
        group.View.Selection.Mode = DiagramSelectionMode.Single;
        group.View.ReplaceTool(NDWFR.ToolLibraryMove, new NMyLibraryMoveTool(), true);
        // The embedded icon is used at full size for Image and rescaled to 16x16 for SmallImage.
        // GetManifestResourceStream returns null when the resource is missing, and the Icon
        // constructor then fails.
        using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.Resources.macroes.ico"))
        {
            var ic = new Icon(stream);
            var newIc = new Icon(ic, 16, 16);
            group.SmallImage = newIc.ToBitmap();
            group.Image = ic.ToBitmap();
        }
        return group;
    }
}
